// Stand-in for the Amazon in-app purchasing plug-in's catalogue item.
public class AmazonItem
{
	public string sku;
	public string price;
}
