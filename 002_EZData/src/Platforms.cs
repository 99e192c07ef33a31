/// <summary>
/// The platform and edition of this build: the Google Play Android phone build, free edition.
/// isAmazon tells the store an Android build is sold through (Amazon Appstore or Google Play).
/// </summary>
public static class Platforms
{
	public static readonly Platform platform = Platform.Android;
	public static readonly bool isPro = false;
	public static bool isAmazon = false;
}
