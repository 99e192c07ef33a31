/// <summary>
/// The ad profiles an older version stored under "AdProfile", as ints.
/// </summary>
public enum caseStudyProfile
{
	NEW_PLAYER_LEVEL_1,
	NEW_PLAYER_LEVEL_2,
	UPDATING_PLAYER_LEVEL_SS,
	UPDATING_PLAYER_LEVEL_1,
	UPDATING_PLAYER_LEVEL_2,
	UPDATING_PLAYER_LEVEL_3,
}
