// Constants shared by the SDK classes.
namespace RenleRia
{
	public static class GCConstants
	{
		public const int ZERO = 0;
		public const double ZERO_DOUBLE = 0.0;
	}
}
