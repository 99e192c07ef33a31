/*
 * Meets its conditions for new players or when sGame.is_new_version reports true.
 */
using Zenmetor.Localization;

public class AllPlayersCaseStudy :  CaseStudy
{
  public override bool are_case_study_conditions_met()
  {
		if ( sGame.is_new_version () || State.IsNewPlayer)
		{
			return true;
		}
		
    return false;
  }
}
