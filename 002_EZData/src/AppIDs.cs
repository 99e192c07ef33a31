/// <summary>
/// The build's identifiers for the services it uses. These are placeholders: no service key ships
/// with the sources, and the billing public key is left empty.
/// </summary>
public static class AppIDs
{
	public const int CrossPromoID = 1;

	public const string AdMobID = "placeholder-admob-id";
	public const string ChartBoostID = "placeholder-chartboost-id";
	public const string ChartBoostSignature = "placeholder-chartboost-signature";
	public const string FlurryApiKey = "placeholder-flurry-key";
	public const string GooglePublicKey = "";
	public const string KontagentQaId = "placeholder-kontagent-qa-key";
	public const string KontagentProductionID = "placeholder-kontagent-key";
	public const string TapJoyActionID = "placeholder-tapjoy-action";

	// ValneRo content (placement) names
	public const string ValneRoInterstitialContentID01 = "interstitial_01";
	public const string ValneRoInterstitialContentID02 = "interstitial_02";
	public const string ValneRoInterstitialContentID03 = "interstitial_03";
	public const string ValneRoGameLaunchA = "game_launch_a";
	public const string ValneRoGameLaunchB = "game_launch_b";
	public const string ValneRoMoreGamesContentID01 = "more_games_01";
	public const string ValneRoMoreGamesContentID02 = "more_games_02";
	public const string ValneRoMoreGamesContentID03 = "more_games_03";
	public const string ValneRoQuitInterstitialContentID = "quit_interstitial";
	public const string ValneRoEntersMenu = "enters_menu";
	public const string ValneRoExitsShopWithoutPurchase = "exits_shop_without_purchase";
	public const string ValneRoPlusOneRegen = "plus_one_regen";
}
