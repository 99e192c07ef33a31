/*
 * Hides the level-up prompt as soon as it is enabled. It shows the prompt once five seconds have
 * passed and the main screen is current, then deactivates it after a further wait.
 */
using UnityEngine;
using System.Collections;

public class LevelingUpPromptBinding : MonoBehaviour {
	
	private void OnEnable() 
	{
		NguiVisibilityBinding.SetVisible(this.gameObject,false);

		StartCoroutine(wait_around_coroutine());
	}

	IEnumerator wait_around_coroutine () 
	{
		yield return new WaitForSeconds(5.0f);		
		while (Menus.CurrentScreen != ScreenType.Main)
		{
			yield return new WaitForEndOfFrame();
		}
		NguiVisibilityBinding.SetVisible(this.gameObject,true);
		
		// Ouya and Amazon wait a fixed 5 seconds; elsewhere the wait scales with GameSpeed, so a
		// GameSpeed of 2 waits 8 seconds.
		if (Platforms.platform == Platform.Ouya || Platforms.platform == Platform.Amazon)
				{
					yield return new WaitForSeconds(5.0f);					
				}
				else
				{
					yield return new WaitForSeconds(4.0f * State.s_state_script.GameSpeed);	
				}
		
		this.gameObject.SetActive(false);
	}
}
