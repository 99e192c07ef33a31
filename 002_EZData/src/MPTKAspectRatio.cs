/// <summary>
/// The screen sizes (longer side x shorter side) the layout has values for. Serialized fields
/// store the int, so the order stays.
/// </summary>
public enum MPTKAspectRatio
{
	AR_960_540,
	AR_800_480,
	AR_916_515,
	AR_1024_600,
	AR_1016_571,
	AR_1232_800,
	AR_320_240,
	AR_2560_1856,
	AR_2800_1856,
}
