using System;
using System.Collections.Generic;
using UnityEngine;

// base case study class which should be attached to a gameobject
// to be able to contain ab-cases.
//
// example of a usable child class to this where
// events are NOT connected : NewPlayerCaseStudy
// 
public class CaseStudy : MonoBehaviour {
  // if the gameobject was a part of a machine we will
  // have to connect them in the inspector.
  [SerializeField] CoinDozerPlatform[] m_effected_platforms;
  
  // key to playerprefs. So dont copy/paste the same key twice in your code.
  // use the key from the object in the editor
  [SerializeField] string m_player_pref_key = string.Empty;

  // all the child cases will be fetched and added to this list in Awake()
  List<Case> m_all_cases = new List<Case>();

  // did we select a case for this profile with the current key in playerprefs?
  Case m_my_case = null;

  // to prevent us from fetching the case more than once
  bool m_loaded_profile_case = false;

  [SerializeField] string m_event_name = string.Empty;
  [SerializeField] KontagentData m_kontagent_data;
  
  /// <summary>
  /// Listeners get the event name and the chosen case's parameter value, only when a brand new case
  /// is picked for this player.
  /// </summary>
  static public event Action<string,string>       on_new_ab_case_event;
  static public event Action<KontagentData> on_kontagent_ab_case_event;

  void Awake() {
    // fetching the child cases
    Component[] components = GetComponentsInChildren(typeof(Case));

    if (components.Length == 0) {
      Debug.LogError(gameObject.name + ": no Case components found!", this);
    }

    foreach (Component component in components) {
      Case c = component as Case;
      m_all_cases.Add(c);
    }
  }
  
  // do we have a machine attached as a child. is it active?
  bool is_case_correct_platform() {
    // if no machine attached, always return true
    if (m_effected_platforms.Length == 0) {
      return true;
    }
    
    for (int i=0; i<m_effected_platforms.Length; ++i) {
      if (m_effected_platforms[i].is_correct_platform()) {
        return true;
      }
    }
    
    return false;
  }
  
  // call load_profile_case() !!!
  // this will return this profile's case, based on its PlayerPrefs.
  // note 1: can return null on errors.
  public Case get_selected_case() {
    if (is_case_correct_platform() == false) {
      return null;
    }
    
    if (!did_load_profile_case()) {
      Debug.LogWarning(gameObject.name + ": Trying to get profile without calling load first", this);
      load_profile_case();
    }
    
    return m_my_case;
  }
  
  bool did_load_profile_case() {
    return m_loaded_profile_case;
  }
  

  // broadcasts the selected case to the listeners
  void send_event() {
    if (is_case_correct_platform() == false) {
      return;
    }

    if (!did_load_profile_case()) {
      Debug.LogError("Trying to get profile without calling load first", this);
      return;
    }
    
    if (m_my_case) {
      // here we log the new ab case event. broadcasting it.
      if (on_new_ab_case_event != null) {
        on_new_ab_case_event(m_event_name, m_my_case.m_parameter_value);
      }

      if (on_kontagent_ab_case_event != null) {
        // Each field set on this study wins; an empty field falls back to the selected case's own
        // field, so one study can share a common event name over cases that supply the subtypes.
        KontagentData data = new KontagentData(m_kontagent_data.EventName == string.Empty ? m_my_case.m_kontagent_data.EventName : m_kontagent_data.EventName,
                                               m_kontagent_data.Subtype1 == string.Empty ? m_my_case.m_kontagent_data.Subtype1 : m_kontagent_data.Subtype1,
                                               m_kontagent_data.Subtype2 == string.Empty ? m_my_case.m_kontagent_data.Subtype2 : m_kontagent_data.Subtype2,
                                               m_kontagent_data.Subtype3 == string.Empty ? m_my_case.m_kontagent_data.Subtype3 : m_kontagent_data.Subtype3,
                                               m_kontagent_data.EventValue == string.Empty ? m_my_case.m_kontagent_data.EventValue : m_kontagent_data.EventValue,
                                               m_kontagent_data.Context == string.Empty ? m_my_case.m_kontagent_data.Context : m_kontagent_data.Context
                                               );
        // Nothing is reported when neither this study nor the case gives an event name.
        if (data.EventName != string.Empty) {
          on_kontagent_ab_case_event(data);
        }
      }
    }
	}
	
	public void register_ab_test_for_kontagent_json_data() {
		if (m_my_case == null) {
			return;
		}
		// Falls back to the plain event name and parameter value unless both the study's Subtype2
		// and the case's event name are filled in.
		if ((m_kontagent_data.Subtype2 == string.Empty) || (m_my_case.m_kontagent_data.EventName == string.Empty)) {
			MetricsManager.add_AB_test(m_event_name, m_my_case.m_parameter_value);
			
		} else {
			MetricsManager.add_AB_test(m_kontagent_data.Subtype2, m_my_case.m_kontagent_data.EventName);
		}
	}
  
  bool save_profile_case() {
    if (is_case_correct_platform() == false) {
      return false;
    }

    if (!did_load_profile_case()) {
      Debug.LogError("Trying to save profile without calling load first", this);
      return false;
    }

    if (!m_my_case) {
      Debug.LogError("m_my_case is null", this);
      return false;
    }
    if (m_player_pref_key.Length == 0) {
      Debug.LogError("m_player_pref_key is empty", this);
      return false;
    }

    PlayerPrefs.SetInt(m_player_pref_key, m_my_case.m_playerpref_id);
    return true;
  }
  
  // this will either find the case set in playerprefs, or create a new one
  // note 1: changes conditions, profile cant be loaded twice!
  public bool load_profile_case() {
    if (is_case_correct_platform() == false) {
      return false;
    }

    if (did_load_profile_case()) {
      Debug.LogError(gameObject.name + ": Trying to load profile more than once", this);
      // Returns whether a case is held rather than true, so a second call still tells the caller
      // if a case exists.
      return m_my_case != null;      
    }
    
    // we wont load it more than once
    m_loaded_profile_case = true;

    // if its already saved, just update our pointer and return true
    if (PlayerPrefs.HasKey(m_player_pref_key)) {
      // A stored id that matches no child case leaves m_my_case null and returns false, without
      // picking a new case.
      Case c = get_case(PlayerPrefs.GetInt(m_player_pref_key, -1));
      if (c != null) {
        m_my_case = c;
        return true;
      }
    }
    // else we need to select a new case for this player
    else {
      // we dont allow replacing the case if it's already saved!
      if (are_case_study_conditions_met()) {
        generate_new_profile_case();
        return true;
      }
    }
    
    
    return false;
  }

  // will fetch the case from the m_all_cases which
  // has a playerpref_id of 'id'
  Case get_case(int id) {
    for (int i=0; i<m_all_cases.Count; ++i) {
      if (id == m_all_cases[i].m_playerpref_id) {
        return m_all_cases[i];
      }
    }
    
    return null;
  }
  
  public virtual bool are_case_study_conditions_met() {
    return true;
  }

  void generate_new_profile_case() {
    Case c = create_profile_case();
    if (!c) {
      return;
    }

    m_my_case = c;
    // Saved before the event is sent, so the choice persists even if a listener throws.
    save_profile_case();
    send_event();
  }
  

  Case create_profile_case() {
    // Picks 1..100 inclusive and subtracts each case's chance in child order. With chances 30 and
    // 70, a roll of 30 gives the first case and 31 gives the second.
    int random = UnityEngine.Random.Range(1, 101);

    for (int i=0; i<m_all_cases.Count; ++i) {
      random -= m_all_cases[i].m_proc_chance;
      if (random <= 0) {
        return m_all_cases[i];
      }
    }

    // Reached when the chances sum to less than the roll, e.g. chances totalling 90 and a roll of
    // 95.
    Debug.LogError("Random generation failed", this);

    return null;
  }
  
  // this can be overwritten by some users. it's used in older clients when the new code
  // needs to communicate with the old clients. it's also used to store the outcome in
  // VariableStore or a similar system, to keep the cases from changing.
  public virtual void patch_code() {}
}
