/*
 * Shows a chain of shake tutorial prompts. The first prompt appears only once, tracked by a saved
 * player preference, and tapping a prompt hides it and shows the next one in the chain.
 */
using UnityEngine;

public class ShakePromptBinding : MonoBehaviour {
  private const string SHAKE_TUTORIAL_PLAYED_PLAYER_PREF = "shake_tutorial";
  private const int SHAKE_TUTORIAL_HAS_BEEN_DISPLAYED = 1;
  
  [SerializeField] private ShakePromptBinding m_next_shake_prompt;
  
  public void activate(bool first_prompt)
  {
    if (first_prompt == true)
    {
      // After the first display the flag is 1 and first prompts return early; the flag is set
      // before the prompt is shown.
      if (PlayerPrefs.GetInt(SHAKE_TUTORIAL_PLAYED_PLAYER_PREF, 0) == SHAKE_TUTORIAL_HAS_BEEN_DISPLAYED)
      {
        return;
      }
      PlayerPrefs.SetInt(SHAKE_TUTORIAL_PLAYED_PLAYER_PREF, SHAKE_TUTORIAL_HAS_BEEN_DISPLAYED);
    }
    
    gameObject.SetActive(true);
  }
  
  public void OnClick()
  {
    gameObject.SetActive(false);
    if (m_next_shake_prompt != null)
    {
      // Prompts further down the chain pass false, so they skip the once-only check and always
      // show.
      m_next_shake_prompt.activate(false);
    }
  }
}
