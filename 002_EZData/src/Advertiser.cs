/// <summary>
/// Lists the ad networks; NumCases is last, so its value, three, is the network count.
/// </summary>
public enum Advertiser
{
	TapJoy,
	Aarki,
	NativeX,
	NumCases,
}
