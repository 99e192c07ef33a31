/// <summary>
/// Bit flags for offer wall providers, combinable with OR; All sets the low sixteen bits.
/// </summary>
public enum OfferWallProviders
{
	None = 0 << 0,
	TapJoy = 1 << 0,
	NativeX = 1 << 1,
	Aarki = 1 << 2,
	All = 0xFFFF
}
