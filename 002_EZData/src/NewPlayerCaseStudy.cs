using UnityEngine;

// only use this for a case study which will activate gameobject changes
// when the conditions are met.
// NOTE 1: this should only be tested once in a state (there are lots of "IsNewPlayer"
// calls around in the base code, dont abuse this!
public class NewPlayerCaseStudy : CaseStudy {

	/// <summary>
	/// Only true for a new player, so existing players without a stored case never get one.
	/// </summary>
	public override bool are_case_study_conditions_met () {
	    if (State.IsNewPlayer) {
	    	return true;
	    }
	    
	    return false;
	}
	
}
