/// <summary>
/// The tabs of the social screen, in the order of the view's SocialScreenMode references.
/// </summary>
public enum SocialScreenModeOptions
{
	Inbox,
	Invite,
	Gifting,
	Leaderboard,
}
