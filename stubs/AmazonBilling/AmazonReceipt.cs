// Stand-in for the Amazon in-app purchasing plug-in's purchase receipt.
public class AmazonReceipt
{
	public string sku;
	public string type;
}
