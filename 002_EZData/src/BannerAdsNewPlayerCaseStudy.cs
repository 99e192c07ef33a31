/*
 * Applies only to new players; patch_code moves a saved AdProfile value into one of two
 * banner-specific PlayerPrefs keys, chosen by which caseStudyProfile group the value belongs to.
 */
using Zenmetor.Localization;
using UnityEngine;

public class BannerAdsNewPlayerCaseStudy : CaseStudy
{
	public override bool are_case_study_conditions_met()
  {
    if (State.IsNewPlayer)
    {
      return true;
    }
    
    return false;
  }
  
  public override void patch_code()
  {
		if ( PlayerPrefs.HasKey("AdProfile"))
		{
			int adProfile = PlayerPrefs.GetInt("AdProfile");
			
			switch ( adProfile )
			{
				// Both new-player levels go to BannerAdProfileNewPlayer, and the updating-player
				// levels below go to BannerAdProfileUpdatingPlayer.
				case ( int )(caseStudyProfile.NEW_PLAYER_LEVEL_1):
				case ( int )(caseStudyProfile.NEW_PLAYER_LEVEL_2):
					PlayerPrefs.SetInt ("BannerAdProfileNewPlayer",adProfile );
					break;
				
				case ( int )(caseStudyProfile.UPDATING_PLAYER_LEVEL_SS):
				case ( int )(caseStudyProfile.UPDATING_PLAYER_LEVEL_1):
				case ( int )(caseStudyProfile.UPDATING_PLAYER_LEVEL_2):
				case ( int )(caseStudyProfile.UPDATING_PLAYER_LEVEL_3):
					PlayerPrefs.SetInt("BannerAdProfileUpdatingPlayer",adProfile);
					break;
				default:
					Debug.LogError("no match found for AdProfile--->"+adProfile, this);
					break;   
			}
			// The key is deleted even when no case matched, so a later call finds no key and does
			// nothing.
			PlayerPrefs.DeleteKey("AdProfile");
		}		 
	}
}
