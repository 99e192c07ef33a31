/*
 * Runs a more-games screen: tappable colliders that open per-platform store links, a site link,
 * and a back button that returns to whichever screen opened it. show_screen stores
 * Menus.CurrentScreen in a static field, activates this object through the instance that Awake
 * stores in State, and switches Menus to MoreGames. go_back_to_previous_screen reverses both
 * steps. Touches arrive through InputManager's event and are paired from press to release, so a
 * link opens only when the touch ends on the same collider it began on.
 */
using UnityEngine;

public class MoreGamesScreenBehavior : MonoBehaviour {

	/// <summary>
	/// These values index urls. SIZE is the count and sizes the array, so a new game must go before
	/// SIZE.
	/// </summary>
	private enum GameIndex {
		GAME01,
		GAME02,
		GAME03,
		GAME04,
		GAME05,
		GAME06,
		SIZE
	};

	[SerializeField] private Collider m_game_01;
	[SerializeField] private Collider m_game_02;
	[SerializeField] private Collider m_game_03;
	[SerializeField] private Collider m_game_04;
	[SerializeField] private Collider m_game_05;
	[SerializeField] private Collider m_game_06;

	[SerializeField] private Collider m_dalratec;
	[SerializeField] private Collider m_back_button;

	/// <summary>
	/// Filled once in Awake by set_up_urls. On any platform other than the three handled there,
	/// every entry stays null.
	/// </summary>
	private string[] urls = new string[(int)GameIndex.SIZE];
	/// <summary>
	/// Static so the static show_screen and go_back_to_previous_screen can share it. It holds Main
	/// if back is used before the screen was ever shown.
	/// </summary>
	private static ScreenType s_return_screen = ScreenType.Main;

	/// <summary>
	/// Set true once the touch leaves the pressed collider or ends. A later Moved or Stationary
	/// touch back over that collider sets it false again.
	/// </summary>
	private bool m_original_button_canceled;
	/// <summary>
	/// The object under the touch at TouchPhase.Began, compared with the object under the touch at
	/// release.
	/// </summary>
	private GameObject m_down_button = null;


	/// <summary>
	/// The object deactivates itself right after registering, so the screen starts hidden. The
	/// touch handler stays subscribed while the object is inactive, because it is removed only in
	/// OnDestroy.
	/// </summary>
	private void Awake() {
		State.s_more_games_screen_script = this;
		activate_screen(false);
		set_up_urls();

		InputManager.on_game_object_touched_event += on_touched_event;
	}


	private void OnDestroy() {
		InputManager.on_game_object_touched_event -= on_touched_event;
	}


	public static void show_screen() {
		// This must be read before Menus.set_screen runs. Afterwards the current screen would be
		// MoreGames, and back would return here.
		s_return_screen = Menus.CurrentScreen;
		State.s_more_games_screen_script.activate_screen(true);
		Menus.set_screen(ScreenType.MoreGames, false);
	}


	public static void go_back_to_previous_screen() {
		Menus.set_screen(s_return_screen, false);
		State.s_more_games_screen_script.activate_screen(false);
	}


	private void activate_screen(bool active) {
		this.gameObject.SetActive(active);
		special_case_button_adjustments();
	}


	/// <summary>
	/// Slots 5 and 6 hold the same link on each platform. Android hides slot 6 and other platforms
	/// hide slot 5, so only one of the pair is shown.
	/// </summary>
	private void special_case_button_adjustments() {
		if(Platforms.platform == Platform.ANDROID) {
			if(m_game_06) {
				m_game_06.gameObject.SetActive(false);
			}
		} else {
			if(m_game_05) {
				m_game_05.gameObject.SetActive(false);
			}
		}
	}


	private void set_up_urls() {
		if(Platforms.platform == Platform.IOS) {
			urls[(int)GameIndex.GAME01] = "http://itunes.apple.com/us/app/coin-dozer-world-tour/id412840230?mt=8";
			urls[(int)GameIndex.GAME02] = "http://itunes.apple.com/us/app/cookie-dozer/id377624008?mt=8";
			urls[(int)GameIndex.GAME03] = "http://itunes.apple.com/us/app/prize-claw/id434800417?mt=8";
			urls[(int)GameIndex.GAME04] = "http://itunes.apple.com/us/app/horse-frenzy/id395317832?mt=8";
			urls[(int)GameIndex.GAME05] = "http://itunes.apple.com/us/app/frog-toss!/id418202202?mt=8";
			urls[(int)GameIndex.GAME06] = "http://itunes.apple.com/us/app/frog-toss!/id418202202?mt=8";
		} else if(Platforms.platform == Platform.IPAD) {
			urls[(int)GameIndex.GAME01] = "http://itunes.apple.com/az/app/coin-dozer-world-tour-hd/id458642688?mt=8";
			urls[(int)GameIndex.GAME02] = "http://itunes.apple.com/us/app/cookie-dozer-for-ipad/id429974502?mt=8";
			urls[(int)GameIndex.GAME03] = "http://itunes.apple.com/us/app/prize-claw-hd/id454233285?mt=8";
			urls[(int)GameIndex.GAME04] = "http://itunes.apple.com/us/app/horse-frenzy-for-ipad/id413594876?mt=8";
			urls[(int)GameIndex.GAME05] = "http://itunes.apple.com/us/app/frog-toss!/id418202202?mt=8";
			urls[(int)GameIndex.GAME06] = "http://itunes.apple.com/us/app/frog-toss!/id418202202?mt=8";
		} else if(Platforms.platform == Platform.ANDROID) {
			urls[(int)GameIndex.GAME01] = "market://details?id=com.dalratec.CoinDozerWorld";
			urls[(int)GameIndex.GAME02] = "market://details?id=com.leftover.CookieDozer";
			urls[(int)GameIndex.GAME03] = "market://details?id=com.dalratec.PrizeClaw";
			urls[(int)GameIndex.GAME04] = "market://details?id=com.dalratec.HorseFrenzy";
			urls[(int)GameIndex.GAME05] = "market://details?id=com.dalratec.Paplinko";
			urls[(int)GameIndex.GAME06] = "market://details?id=com.dalratec.Paplinko";
		}
	}


	private void button_up(GameObject touched_object) {
		if(touched_object == null) {
			return;
		}

		// The pressed state is cleared before acting, so the next touch starts fresh.
		button_cancel(touched_object);

		// Each collider is null-checked first because any of them may be left unassigned in the
		// inspector. The first match wins.
		if(m_game_01 && touched_object == m_game_01.gameObject) {
			Application.OpenURL(urls[(int)GameIndex.GAME01]);
		} else if(m_game_02 && touched_object == m_game_02.gameObject) {
			Application.OpenURL(urls[(int)GameIndex.GAME02]);
		} else if(m_game_03 && touched_object == m_game_03.gameObject) {
			Application.OpenURL(urls[(int)GameIndex.GAME03]);
		} else if(m_game_04 && touched_object == m_game_04.gameObject) {
			Application.OpenURL(urls[(int)GameIndex.GAME04]);
		} else if(m_game_05 && touched_object == m_game_05.gameObject) {
			Application.OpenURL(urls[(int)GameIndex.GAME05]);
		} else if(m_game_06 && touched_object == m_game_06.gameObject) {
			Application.OpenURL(urls[(int)GameIndex.GAME06]);
		} else if(m_dalratec && touched_object == m_dalratec.gameObject) {
			Application.OpenURL("http://www.dalratec.com");
		} else if(m_back_button && touched_object == m_back_button.gameObject) {
			go_back_to_previous_screen();
		}
	}


	/// <summary>
	/// Example: press on game 2, which arms it. Drag off, which cancels it. Drag back, and
	/// button_down re-arms it. Release on it, and button_up opens game 2's link. Releasing anywhere
	/// else only cancels.
	/// </summary>
	private void on_touched_event(GameObject touched_object, Vector3 intersection_point, Vector2 touch_position, TouchPhase touch_phase) {
		if(touch_phase == TouchPhase.Began)	 {
			m_down_button = touched_object;
			button_down(touched_object);
		} else if(touch_phase == TouchPhase.Ended) {
			if(touched_object == m_down_button) {
				button_up(touched_object);
			} else {
				button_cancel(m_down_button);
			}
		} else {
			// Every phase other than Began and Ended, such as Moved or Stationary, lands here.
			if(touched_object != m_down_button) {
				if(m_original_button_canceled == false) {
					button_cancel(m_down_button);
				}
			} else if(m_original_button_canceled) {
				button_down(touched_object);
			}
		}
	}


	private void button_down(GameObject touched_object) {
		if(touched_object == null) {
			return;
		}

		m_original_button_canceled = false;
	}


	private void button_cancel(GameObject touched_object) {
		if(touched_object == null) {
			return;
		}

		m_original_button_canceled = true;
	}

}
