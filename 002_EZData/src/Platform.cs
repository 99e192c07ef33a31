/// <summary>
/// The platform a build is made for. The scripts spell each platform several ways: those spellings
/// are aliases of one value, so they compare equal. Serialized fields store the int, so the values
/// stay. Each group is declared in value order, canonical name first, which is the name ToString
/// gives.
/// </summary>
public enum Platform
{
	// iPhone (iOS phone)
	IPhone = 0,
	iOS = IPhone,
	IOS = IPhone,
	ios = IPhone,
	kIOS = IPhone,
	Iphone = IPhone,
	IPHONE = IPhone,
	APPLE_IPHONE = IPhone,
	iOS_Apple = IPhone,

	// iPad (iOS tablet)
	IPad = 1,
	IPAD = IPad,
	ipad = IPad,
	APPLE_IPAD = IPad,
	IOS_TABLET = IPad,

	// Android; Platforms.isAmazon tells which store the Android build is sold through
	Android = 2,
	ANDROID = Android,
	Google = Android,
	GooglePlay = Android,
	Android_Market = Android,
	Android_Google = Android,

	// Amazon (the Kindle build)
	Amazon = 3,
	AMAZON = Amazon,
	kAmazon = Amazon,
	AmazonOld = Amazon,
	AMAZON_NEW = Amazon,
	Android_Amazon = Amazon,

	// iOS_Apple_Jailbroken is always tested beside iOS_Apple, so it is a distribution of its own
	iOS_Apple_Jailbroken = 4,
	kBlackberry = 5,
	Ouya = 6,
	WP8 = 7,
	WindowsCL = 8,
	WindowsDemo = 9,
}
