/// <summary>
/// Shared key strings for saved player values: coin and dozer dollar totals and an unlock flag.
/// </summary>
public static class PlayerPrefKeys
{
	public const string PLAYER_COINS = "total_coins";
	public const string PLAYER_DOZER_DOLLARS = "total_dozer_dollars";
	public const string DOZER_DOLLARS_UNLOCKED = "dozer_dollars_unlocked";
}
