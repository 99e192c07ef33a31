// Stand-in for the ValneRo ad SDK's data types (Purchase, PurchaseResolution, DismissType, Error, Reward).
namespace ValneRo
{
	public class Purchase
	{
		public string productIdentifier;
		public int quantity;
	}

	public enum PurchaseResolution
	{
		Buy,
		Cancel,
		Error
	}

	public enum DismissType
	{
		CloseButton
	}

	public class Error
	{
		public string description;
	}

	public class Reward
	{
		public string name;
		public int quantity;
	}
}
