/*
 * Backs a Unity social screen with inbox, invite, gifting and leaderboard tabs by exposing EZData
 * collections and properties that the UI binds to. Awake registers the instance and a
 * screen-change hook. start_social_screen must then run once to cache panel transforms, hook
 * Facebook, session and dialog callbacks, and read the friend list and clip bounds. The gift and
 * invite lists are fixed-size windows over m_all_friends that Update shifts one table row at a
 * time as the player scrolls. Selections are kept as id lists, apart from the components, so they
 * survive rebuilding. The leaderboard asks for installed friends' scores plus the player's, then
 * ranks them and keeps the player's rank in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenleRia.Errors;
using RenleRia.Leaderboards;
using UnityEngine;

/// <summary>
/// The UIPanel on this object is required because init_interface enables it through GetComponent.
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class SocialScreen : MonoBehaviour
{
	/// <summary>
	/// Raised with the number of selected friends just before invites are sent.
	/// </summary>
	public static event Action<int> on_invite_friends_event;
	/// <summary>
	/// Raised with the number of selected friends just before gifts are sent.
	/// </summary>
	public static event Action<int> on_send_gifts_event;
	/// <summary>
	/// Raised before the share post is made.
	/// </summary>
	public static event Action on_share_to_wall_event;
	
	/// <summary>
	/// Shown when the inbox holds gifts but fewer than GiftManager's maximum inbox size.
	/// </summary>
	private const string INBOX_SUBTITLE_LIMIT = "You can receive up to 5 gifts per day.";
	private const string INBOX_SUBTITLE_FULL = "Your inbox is full!";
	
	/// <summary>
	/// PlayerPrefs key for the player's last computed rank; whether the key exists decides if a
	/// rank-change arrow can be shown at all.
	/// </summary>
	private const string LEADERBOARD_CURRENT_USER_RANK_KEY = "leaderboard_current_user_rank";
	/// <summary>
	/// Fractional count of leaderboard rows visible at once. Its floor (4) is the highest rank that
	/// needs no scrolling, and it sets how far the list may scroll.
	/// </summary>
	private const float NUM_LEADERBOARD_COMPONENTS_THAT_CAN_FIT_ON_THE_SCREEN = 4.8f;
	/// <summary>
	/// In refresh_jump_buttons the panel offset is two row heights.
	/// </summary>
	private const float LEADERBOARD_AMOUNT_TO_OFFSET_PANEL_MULTIPLIER = 2.0f;
	/// <summary>
	/// In refresh_jump_buttons the player's row counts as centred within 2.4 row heights.
	/// </summary>
	private const float LEADERBOARD_NUMBER_OF_COMPONENTS_ABOVE_AND_BELOW_CENTER = 2.4f;
	/// <summary>
	/// Only lists with more than three rows get the brag and jump buttons; shorter lists show the
	/// invite button instead.
	/// </summary>
	private const int MINIMUM_NUM_LEADERBOARD_COMPONENTS_TO_SHOW_NORMAL_FOOTER_BUTTONS = 3;

	/// <summary>
	/// Caps the friends sent in one score request; with the player appended, a request holds at
	/// most 200 entries.
	/// </summary>
	private const int LEADERBOARD_REQUEST_MAX_NUM_FRIENDS = 199;
	private const string LEADERBOARD_RENLERIA_FACEBOOK_USER_TYPE = "fb";
	/// <summary>
	/// Rank used when none is stored. Since 999 is above 4, jumping to it always scrolls, and the
	/// scroll is clamped to the end of the list.
	/// </summary>
	private const int LEADERBOARD_DEFAULT_RANK = 999;
	public const int BOARD_ID_LEADERBOARD = 1;
	
	[SerializeField]
	private UIDraggablePanel m_gift_scroll_list_panel;
	[SerializeField]
	private UITable m_gift_scroll_list_table;

	[SerializeField]
	private UIDraggablePanel m_invite_scroll_list_panel;
	[SerializeField]
	private UITable m_invite_scroll_list_table;

	[SerializeField]
	private UIDraggablePanel m_leaderboard_scroll_list_panel;
	[SerializeField]
	private UITable m_leaderboard_scroll_list_table;
	
	/// <summary>
	/// Number of gift or invite components kept at once. Each scroll step removes and adds one row
	/// of table columns.
	/// </summary>
	[SerializeField]
	private int m_num_list_components = 12;

	[SerializeField]
	private GameObject m_input_blocker;
	
	/// <summary>
	/// Cached in start_social_screen only when the panel is assigned, and read every frame in
	/// Update.
	/// </summary>
	private Transform m_gift_scroll_list_panel_transform;
	private Transform m_invite_scroll_list_panel_transform;
	
	/// <summary>
	/// Shared source for all three lists. The gift and invite windows index into it through their
	/// start indices.
	/// </summary>
	private List<GCFacebook.FacebookFriend> m_all_friends = new List<GCFacebook.FacebookFriend>();
	/// <summary>
	/// Reused offset for MoveRelative; only y is ever set.
	/// </summary>
	private Vector3 m_list_spacing = Vector3.zero;
	
	/// <summary>
	/// Index in m_all_friends of the first gift component. It moves in steps of the table's column
	/// count and is reset to 0 on each repopulate.
	/// </summary>
	private int m_gift_start_index;
	/// <summary>
	/// Local y thresholds of the gift panel that trigger recycling; set from the clip range in
	/// init_interface.
	/// </summary>
	private float m_gift_list_min;
	private float m_gift_list_max;
	/// <summary>
	/// Height of one gift row including padding. It stays 0 until Update can measure the laid-out
	/// list, and recycling toward the tail needs it.
	/// </summary>
	private float m_gift_list_spacing;
	
	/// <summary>
	/// Same window state as the gift fields above, for the invite list.
	/// </summary>
	private int m_invite_start_index;
	private float m_invite_list_min;
	private float m_invite_list_max;
	private float m_invite_list_spacing;

	// Leaderboard
	private int m_leaderboard_current_user_rank = LEADERBOARD_DEFAULT_RANK;

	[SerializeField]
	private GameObject m_first_tab_to_activate;
	/// <summary>
	/// Screen that exit_button_on_click returns to, chosen when the social screen opens.
	/// </summary>
	private ScreenType m_return_screen;

	/// <summary>
	/// Friend ids chosen for inviting. They live apart from the components, so a selection persists
	/// when rows are rebuilt while scrolling.
	/// </summary>
	private readonly List<string> m_inviting_selected_friend_ids = new List<string>();
	/// <summary>
	/// Friend ids chosen for gifting; refresh_gifting_panel drops ids of friends who can no longer
	/// receive a gift.
	/// </summary>
	private readonly List<string> m_gifting_selected_friend_ids = new List<string>();
	
	/// <summary>
	/// Bound collection rebuilt from GiftManager's inbox by refresh_inbox_panel.
	/// </summary>
	private readonly EZData.Collection<InboxComponent> _privateInboxComponents = new EZData.Collection<InboxComponent>(false);
	public EZData.Collection<InboxComponent> InboxComponents
	{
		get
		{
			return this._privateInboxComponents;
		}
	}
	private readonly EZData.Collection<GiftComponent> _privateGiftComponents = new EZData.Collection<GiftComponent>(false);
	public EZData.Collection<GiftComponent> GiftComponents
	{
		get
		{
			return this._privateGiftComponents;
		}
	}
	private readonly EZData.Collection<InviteComponent> _privateInviteComponents = new EZData.Collection<InviteComponent>(false);
	public EZData.Collection<InviteComponent> InviteComponents
	{
		get
		{
			return this._privateInviteComponents;
		}
	}
	private readonly EZData.Collection<LeaderboardComponent> _privateLeaderboardComponents = new EZData.Collection<LeaderboardComponent>(false);
	public EZData.Collection<LeaderboardComponent> LeaderboardComponents
	{
		get
		{
			return this._privateLeaderboardComponents;
		}
	}
	/// <summary>
	/// Each bound value below pairs a private EZData.Property with a plain wrapper property that
	/// reads and writes through it.
	/// </summary>
	private readonly EZData.Property<bool> _privateFacebookLoggedInProperty = new EZData.Property<bool>();
	public EZData.Property<bool> FacebookLoggedInProperty
	{
		get
		{
			return this._privateFacebookLoggedInProperty;
		}
	}
	public bool FacebookLoggedIn
	{
		get
		{
			return this.FacebookLoggedInProperty.GetValue();
		}
		set
		{
			this.FacebookLoggedInProperty.SetValue(value);
		}
	}
	private readonly EZData.Property<bool> _privateSocialScreenVisibleProperty = new EZData.Property<bool>();
	public EZData.Property<bool> SocialScreenVisibleProperty
	{
		get
		{
			return this._privateSocialScreenVisibleProperty;
		}
	}
	public bool SocialScreenVisible
	{
		get
		{
			return this.SocialScreenVisibleProperty.GetValue();
		}
		set
		{
			this.SocialScreenVisibleProperty.SetValue(value);
		}
	}
	/// <summary>
	/// Holds a SocialScreenModeOptions value cast to int, which selects the visible tab.
	/// </summary>
	private readonly EZData.Property<int> _privateSocialScreenModeProperty = new EZData.Property<int>();
	public EZData.Property<int> SocialScreenModeProperty
	{
		get
		{
			return this._privateSocialScreenModeProperty;
		}
	}
	public int SocialScreenMode
	{
		get
		{
			return this.SocialScreenModeProperty.GetValue();
		}
		set
		{
			this.SocialScreenModeProperty.SetValue(value);
		}
	}
	private readonly EZData.Property<string> _privateInboxSubtitleProperty = new EZData.Property<string>();
	public EZData.Property<string> InboxSubtitleProperty
	{
		get
		{
			return this._privateInboxSubtitleProperty;
		}
	}
	public string InboxSubtitle
	{
		get
		{
			return this.InboxSubtitleProperty.GetValue();
		}
		set
		{
			this.InboxSubtitleProperty.SetValue(value);
		}
	}
	private readonly EZData.Property<bool> _privateInboxHasGiftsProperty = new EZData.Property<bool>();
	public EZData.Property<bool> InboxHasGiftsProperty
	{
		get
		{
			return this._privateInboxHasGiftsProperty;
		}
	}
	public bool InboxHasGifts
	{
		get
		{
			return this.InboxHasGiftsProperty.GetValue();
		}
		set
		{
			this.InboxHasGiftsProperty.SetValue(value);
		}
	}
	private readonly EZData.Property<bool> _privateInviteAllSelectedProperty = new EZData.Property<bool>();
	public EZData.Property<bool> InviteAllSelectedProperty
	{
		get
		{
			return this._privateInviteAllSelectedProperty;
		}
	}
	public bool InviteAllSelected
	{
		get
		{
			return this.InviteAllSelectedProperty.GetValue();
		}
		set
		{
			this.InviteAllSelectedProperty.SetValue(value);
		}
	}
	private readonly EZData.Property<bool> _privateGiftingAllSelectedProperty = new EZData.Property<bool>();
	public EZData.Property<bool> GiftingAllSelectedProperty
	{
		get
		{
			return this._privateGiftingAllSelectedProperty;
		}
	}
	public bool GiftingAllSelected
	{
		get
		{
			return this.GiftingAllSelectedProperty.GetValue();
		}
		set
		{
			this.GiftingAllSelectedProperty.SetValue(value);
		}
	}
	private readonly EZData.Property<bool> _privateLeaderboardShowInviteFriendsButtonProperty = new EZData.Property<bool>();
	public EZData.Property<bool> LeaderboardShowInviteFriendsButtonProperty
	{
		get
		{
			return this._privateLeaderboardShowInviteFriendsButtonProperty;
		}
	}
	public bool LeaderboardShowInviteFriendsButton
	{
		get
		{
			return this.LeaderboardShowInviteFriendsButtonProperty.GetValue();
		}
		set
		{
			this.LeaderboardShowInviteFriendsButtonProperty.SetValue(value);
		}
	}
	private readonly EZData.Property<bool> _privateLeaderboardShowBragButtonProperty = new EZData.Property<bool>();
	public EZData.Property<bool> LeaderboardShowBragButtonProperty
	{
		get
		{
			return this._privateLeaderboardShowBragButtonProperty;
		}
	}
	public bool LeaderboardShowBragButton
	{
		get
		{
			return this.LeaderboardShowBragButtonProperty.GetValue();
		}
		set
		{
			this.LeaderboardShowBragButtonProperty.SetValue(value);
		}
	}
	private readonly EZData.Property<bool> _privateLeaderboardShowJumpToCurrentButtonProperty = new EZData.Property<bool>();
	public EZData.Property<bool> LeaderboardShowJumpToCurrentButtonProperty
	{
		get
		{
			return this._privateLeaderboardShowJumpToCurrentButtonProperty;
		}
	}
	public bool LeaderboardShowJumpToCurrentButton
	{
		get
		{
			return this.LeaderboardShowJumpToCurrentButtonProperty.GetValue();
		}
		set
		{
			this.LeaderboardShowJumpToCurrentButtonProperty.SetValue(value);
		}
	}
	private readonly EZData.Property<bool> _privateLeaderboardShowJumpToTopButtonProperty = new EZData.Property<bool>();
	public EZData.Property<bool> LeaderboardShowJumpToTopButtonProperty
	{
		get
		{
			return this._privateLeaderboardShowJumpToTopButtonProperty;
		}
	}
	public bool LeaderboardShowJumpToTopButton
	{
		get
		{
			return this.LeaderboardShowJumpToTopButtonProperty.GetValue();
		}
		set
		{
			this.LeaderboardShowJumpToTopButtonProperty.SetValue(value);
		}
	}

	private void Awake()
	{
		// Publishes this instance globally and listens for screen changes so show_panel and
		// hide_panel follow navigation.
		State.s_social_screen = this;
		Menus.on_before_screen_change_event += on_before_screen_change;
	}
	
	public  void start_social_screen()
	{
		// Starts hidden on the inbox tab.
		SocialScreenVisible = false;
		SocialScreenMode = (int)SocialScreenModeOptions.Inbox;
		
		// When the panel is unassigned the cached transform stays null.
		if (null != this.m_gift_scroll_list_panel)
		{
			this.m_gift_scroll_list_panel_transform = this.m_gift_scroll_list_panel.transform;
		}
		
		if (null != this.m_invite_scroll_list_panel)
		{
			this.m_invite_scroll_list_panel_transform = this.m_invite_scroll_list_panel.transform;
		}
		
		// Order matters: init_callbacks may immediately call login_successful_event or
		// logout_event, and init_interface then reads the friend list and clip ranges.
		init_leaderboard_subsystem();
		init_callbacks();
		init_interface();
	}

	private void init_leaderboard_subsystem()
	{
		// The jump buttons depend on scroll position, so the footer is recomputed after every
		// drag.
		this.m_leaderboard_scroll_list_panel.onDragFinished += new UIDraggablePanel.OnDragFinished(this.leaderboard_on_drag_finished_callback);
		// Restores the rank saved in an earlier session so the up or down arrow can compare
		// against it.
		this.m_leaderboard_current_user_rank = PlayerPrefs.GetInt(LEADERBOARD_CURRENT_USER_RANK_KEY, LEADERBOARD_DEFAULT_RANK);
	}
	
	private void init_callbacks()
	{
		GCFacebook.add_picture_loaded_event(picture_loaded);
		
		GCFacebook.add_login_succeeded_event(login_successful_event);
		GCFacebook.add_current_user_updated_event(on_current_user_updated);
		GCFacebook.add_logout_event(logout_event);
		SessionManager.on_application_resume_event += on_application_resume;

		// Gift eligibility can change once a Facebook dialog completes, so the gifting rows are
		// re-evaluated.
		FacebookManager.dialogCompletedWithUrlEvent += on_dialog_completed_with_url;
		
		// Sets the initial login state from the current session; the logout path also empties the
		// leaderboard and both selection lists.
		if (GCFacebook.is_session_valid())
		{
			login_successful_event();
		}
		else
		{
			logout_event();
		}
	}
	
	private void init_interface()
	{
		// Initial friend list; refresh_social_panels replaces it later.
		this.m_all_friends = GCFacebook.get_friend_list();
		this.GetComponent<UIPanel>().enabled = true;
		
		// In NGUI, clipRange stores the clip centre in x and y and its size in z and w, so these
		// thresholds are half the clip height.
		this.m_gift_list_min = this.m_gift_scroll_list_panel.GetComponent<UIPanel>().clipRange.w/2;
		this.m_gift_list_max = this.m_gift_scroll_list_panel.GetComponent<UIPanel>().clipRange.w/2;
		
		this.m_invite_list_min = this.m_invite_scroll_list_panel.GetComponent<UIPanel>().clipRange.w/2;
		this.m_invite_list_max = this.m_invite_scroll_list_panel.GetComponent<UIPanel>().clipRange.w/2;
	}
	
	/// <summary>
	/// Linear search by id over the materialised components only; returns the first match, or null
	/// when the friend is outside the current window.
	/// </summary>
	private GiftComponent get_gift_component(string id)
	{
		for (int i = 0; i < this.GiftComponents.Count; ++i)
		{
			if (this.GiftComponents.GetItem(i).get_id() == id)
			{
				return this.GiftComponents.GetItem(i);
			}
		}
		return null;
	}
	
	private InviteComponent get_invite_component(string id)
	{
		for (int i = 0; i < this.InviteComponents.Count; ++i)
		{
			if (this.InviteComponents.GetItem(i).get_id() == id)
			{
				return this.InviteComponents.GetItem(i);
			}
		}
		return null;
	}

	private LeaderboardComponent get_leaderboard_component(string id)
	{
		for (int i = 0; i < this.LeaderboardComponents.Count; ++i)
		{
			if (this.LeaderboardComponents.GetItem(i).get_id() == id)
			{
				return this.LeaderboardComponents.GetItem(i);
			}
		}
		return null;
	}
	
	private void populate_gift_scroll_list()
	{
		GiftManager gift_manager = GiftManager.get_instance();
		
		// Rebuilds the window from the top of the friend list. With 30 friends and a window of 12,
		// friends 0 to 11 are created.
		this.m_gift_start_index = 0;
		this.GiftComponents.Clear();
		for (int i = 0; i < Mathf.Min(m_all_friends.Count, m_num_list_components); ++i)
		{
			GiftComponent gift_component = new GiftComponent();
			// Selection comes from the id list, and the gifted flag is true when GiftManager will
			// not allow another gift to this friend.
			gift_component.init(m_all_friends[i], m_gifting_selected_friend_ids.Contains(m_all_friends[i].id), !gift_manager.can_send_user_gift(m_all_friends[i].id), select_friend_gifting_callback);
			this.GiftComponents.Add(gift_component);
		}
	}
	
	private void populate_invite_scroll_list()
	{
		// Same rebuild for the invite list, without gift eligibility.
		this.m_invite_start_index = 0;
		this.InviteComponents.Clear();
		for (int i = 0; i < Mathf.Min(m_all_friends.Count, m_num_list_components); ++i)
		{
			InviteComponent invite_component = new InviteComponent();
			invite_component.init(m_all_friends[i], m_inviting_selected_friend_ids.Contains(m_all_friends[i].id), select_friend_inviting_callback);
			this.InviteComponents.Add(invite_component);
		}
	}

	
/******************************************************
* Leaderboard
******************************************************/

	private void populate_leaderboard_scroll_list()
	{
		// With no login or no current user id there is nothing to rank, so the list is emptied and
		// no request is sent.
		if (!FacebookLoggedIn)
		{
			LeaderboardComponents.Clear();
			return;
		}

		if (String.IsNullOrEmpty(GCFacebook.get_current_user_id()))
		{
			LeaderboardComponents.Clear();
			return;
		}

		// Only friends flagged as having installed the app are asked for scores.
		var installed_friends = m_all_friends.Where(friend => friend.installed == true).ToArray();
		// Example: 250 installed friends gives 199 requested, so the array holds 200 entries.
		int num_friends_to_request = installed_friends.Length >= LEADERBOARD_REQUEST_MAX_NUM_FRIENDS ? LEADERBOARD_REQUEST_MAX_NUM_FRIENDS : installed_friends.Length;
		UserScore[] user_score_list = new UserScore[num_friends_to_request + 1];
		
		// Add installed friends to user score request.
		for (int i = 0; i < user_score_list.Length - 1; i++)
		{
			// Fills every slot but the last, which is reserved for the player.
			user_score_list[i].user_id = installed_friends[i].id;
			user_score_list[i].user_type = LEADERBOARD_RENLERIA_FACEBOOK_USER_TYPE;
		}

		// Always add the current user to the request
		user_score_list[user_score_list.Length - 1].user_id = GCFacebook.get_current_user_id();
		// The player is always appended, so even with no installed friends the request has one
		// entry.
		user_score_list[user_score_list.Length - 1].user_type = LEADERBOARD_RENLERIA_FACEBOOK_USER_TYPE;

		// The request is asynchronous; the scores come back in
		// leaderboard_get_installed_friends_coincount_callback.
		Leaderboards.Instance.get_score(leaderboard_get_installed_friends_coincount_callback, BOARD_ID_LEADERBOARD, user_score_list, false);
	}
	
	public void leaderboard_get_installed_friends_coincount_callback(UserScore[] friends, GCErrorCodes error_codes)
	{
		// On a server error or a null result the existing rows are left untouched.
		if (error_codes != GCErrorCodes.NoErr)
		{
			Debug.LogError("Error returned from leaderboard server: "+error_codes, this);
			return;
		}
		
		if (friends == null)
		{
			Debug.LogError("Friend list returned from leaderboard server is null.", this);
			return;
		}
		
		// Building the components may update m_leaderboard_current_user_rank, so the jump below
		// uses the new rank.
		var sorted_friends_list = create_leaderboard_components(friends);
		LeaderboardComponents.Clear();
		leaderboard_copy_components_to_binding(sorted_friends_list);
		leaderboard_jump_to_position(m_leaderboard_current_user_rank);
	}

	private void leaderboard_copy_components_to_binding(List<LeaderboardComponent> sorted_components)
	{
		// Added in sorted order so the bound list shows rank 1 first.
		for (int i = 0; i < sorted_components.Count; ++i)
		{
			LeaderboardComponents.Add(sorted_components[i]);
		}
	}

	private void leaderboard_set_secondary_icon_state(LeaderboardComponent c)
	{
		// Only the player's own row can show an arrow; every other row gets NoIcon.
		LeaderboardComponent.RankDeltaSecondaryIconState secondary_icon_state = LeaderboardComponent.RankDeltaSecondaryIconState.NoIcon;
		if (GCFacebook.get_current_user_id() == c.get_id())
		{
			// This compares against the rank from before this refresh, so it must run before
			// create_leaderboard_components overwrites that rank. Example: stored rank 3 and new
			// rank 2 gives UpArrow. With no saved key, no arrow is shown.
			if (!PlayerPrefs.HasKey(LEADERBOARD_CURRENT_USER_RANK_KEY) || c.Rank == m_leaderboard_current_user_rank)
			{
				secondary_icon_state = LeaderboardComponent.RankDeltaSecondaryIconState.NoIcon;
			}
			else if (c.Rank < m_leaderboard_current_user_rank)
			{
				secondary_icon_state = LeaderboardComponent.RankDeltaSecondaryIconState.UpArrow;
			}
			else if (c.Rank > m_leaderboard_current_user_rank)
			{
				secondary_icon_state = LeaderboardComponent.RankDeltaSecondaryIconState.DownArrow;
			}
		}
		c.SecondaryIconState = (int)secondary_icon_state;
	}

	private List<LeaderboardComponent> create_leaderboard_components(UserScore[] friends)
	{
		List<LeaderboardComponent> components_list = new List<LeaderboardComponent>();
		if (components_list == null)
		{
			Debug.LogError("null parameter.", this);
			return components_list;
		}

		if (friends == null)
		{
			Debug.LogError("null parameter.", this);
			return components_list;
		}

		for (int i = 0; i < friends.Length; i++)
		{
			// Scores for ids not in the local friend list are dropped.
			GCFacebook.FacebookFriend friend = GCFacebook.get_friend_from_list(friends[i].user_id);
			if (friend == null)
			{
				continue;
			}

			if (friends[i].score == -1)
			{
				continue; // Do not include friends with no data.
			}

			// The player's own row is kept even with 0 coins, so the player always appears once
			// the score is known.
			if (friends[i].score == 0 && friends[i].user_id != GCFacebook.get_current_user_id())
			{
				continue; // Don't show friends with zero coins.  Since we always append the user's page to the request, we also have to check for the current user to be safe.
			}

			LeaderboardComponent friend_component = new LeaderboardComponent();
			friend_component.init(friend, friends[i].score, friends[i].user_id == GCFacebook.get_current_user_id());
			components_list.Add(friend_component);
		}
		// Ordering comes from LeaderboardComponent's own comparison. Ranks are then assigned by
		// position from 1, so tied scores still get distinct ranks.
		components_list.Sort();
		for (int i = 0; i < components_list.Count; i++)
		{
			int current_rank = i + 1;
			components_list[i].Rank = current_rank;
			// The icon is set before the stored rank is replaced just below.
			leaderboard_set_secondary_icon_state(components_list[i]);

			// Update current user rank
			if (GCFacebook.get_current_user_id() == components_list[i].get_id())
			{
				m_leaderboard_current_user_rank = current_rank;
				// Persisted so the next session can compute the rank change.
				PlayerPrefs.SetInt(LEADERBOARD_CURRENT_USER_RANK_KEY, m_leaderboard_current_user_rank);
			}
		}
		return components_list;
	}

	private void leaderboard_refresh_footer_buttons()
	{
		// Example: 3 rows shows only the invite button; 4 rows hides it and shows brag (for rank
		// 1) and the jump buttons.
		bool can_scroll = LeaderboardComponents.Count > MINIMUM_NUM_LEADERBOARD_COMPONENTS_TO_SHOW_NORMAL_FOOTER_BUTTONS;
		if (!can_scroll)
		{
			this.LeaderboardShowBragButton = false;
			this.LeaderboardShowJumpToTopButton = false;
			this.LeaderboardShowJumpToCurrentButton = false;
			this.LeaderboardShowBragButton = false;
			this.LeaderboardShowInviteFriendsButton = true;
		}
		else
		{
			this.LeaderboardShowInviteFriendsButton = false;
			
			// Brag is offered only when the player is first.
			this.LeaderboardShowBragButton = m_leaderboard_current_user_rank == 1;
			refresh_jump_buttons();
		}
	}

	private void refresh_jump_buttons()
	{
		// With no rows the buttons keep their previous state.
		if (m_leaderboard_scroll_list_table.children.Count <= 0)
		{
			// We do not have any components.
			return;
		}

		// Row height is estimated as the content height divided by the row count. Example: content
		// 500 tall with 5 rows gives 100 per row, so the centred band is 240 and the offset is
		// 200.
		float component_position = leaderboard_get_position_of_friend_on_leaderboard(m_leaderboard_current_user_rank);
		float panel_height = NGUIMath.CalculateRelativeWidgetBounds(m_leaderboard_scroll_list_panel.transform).size.y;
		float component_height = panel_height / m_leaderboard_scroll_list_table.children.Count;
		float acceptable_bounds = component_height * LEADERBOARD_NUMBER_OF_COMPONENTS_ABOVE_AND_BELOW_CENTER;
		float panel_offset = component_height * LEADERBOARD_AMOUNT_TO_OFFSET_PANEL_MULTIPLIER;
		
		// The player counts as centred when the panel's y, less the row position plus two rows,
		// lies within 2.4 rows.
		if (Mathf.Abs((m_leaderboard_scroll_list_panel.transform.localPosition.y - component_position + panel_offset)) < acceptable_bounds)
		{
			// Player is centered.
			this.LeaderboardShowJumpToCurrentButton = false;
			// Jump-to-top appears only once the list has scrolled past the first row.
			this.LeaderboardShowJumpToTopButton = m_leaderboard_scroll_list_panel.transform.localPosition.y > component_height;
		}
		else
		{
			// When the player's row is off centre, only jump-to-current is offered.
			this.LeaderboardShowJumpToTopButton = false;
			this.LeaderboardShowJumpToCurrentButton = true;
		}
	}

	private void leaderboard_on_drag_finished_callback()
	{
		leaderboard_refresh_footer_buttons();
	}

	public void leaderboard_invite_friends_button_on_click()
	{
		invite_tab_on_click();
	}

	public void leaderboard_brag_button_on_click()
	{
		GCFacebook.post_leaderboard_brag();
	}

	public void leaderboard_jump_to_current_user_on_click()
	{
		leaderboard_jump_to_position(m_leaderboard_current_user_rank);
	}

	private void leaderboard_jump_to_position(int rank)
	{
		// Resets the scroll to its start before moving, so the move below is measured from the
		// top.
		m_leaderboard_scroll_list_panel.SetDragAmount(m_leaderboard_scroll_list_panel.relativePositionOnReset.x, m_leaderboard_scroll_list_panel.relativePositionOnReset.y, false);

		// Ranks 1 to 4 are already visible at the top, so no move is needed.
		if (rank > Mathf.FloorToInt(NUM_LEADERBOARD_COMPONENTS_THAT_CAN_FIT_ON_THE_SCREEN))
		{
			float position = leaderboard_get_position_of_friend_on_leaderboard(rank);
			m_leaderboard_scroll_list_panel.MoveRelative(new Vector3(MathHelper.ZERO, position, MathHelper.ZERO));
		}

		// The footer is refreshed for the new position in both cases.
		leaderboard_refresh_footer_buttons();
	}

	private float leaderboard_get_position_of_friend_on_leaderboard(int rank)
	{
		float panel_height = NGUIMath.CalculateRelativeWidgetBounds(m_leaderboard_scroll_list_panel.transform).size.y;
		// With no rows the position is 0; the check comes before the division below.
		if (m_leaderboard_scroll_list_table.children.Count <= 0)
		{
			return MathHelper.ZERO;
		}

		float bounds_height_per_friend = panel_height / m_leaderboard_scroll_list_table.children.Count;
		// Row offset of the given rank: (rank - 1) rows from the top.
		float friend_position = bounds_height_per_friend * rank - bounds_height_per_friend;
		// Lists of four rows or fewer fit on screen and return the unclamped offset.
		if (m_leaderboard_scroll_list_table.children.Count <= NUM_LEADERBOARD_COMPONENTS_THAT_CAN_FIT_ON_THE_SCREEN)
		{
			return friend_position;
		}

		// Clamps to the last full screen. Example: 10 rows in 1000 units gives 100 per row. Rank 9
		// is 800, the limit is 1000 - 480 = 520, so 520 is returned.
		float position_at_end_of_drag = panel_height - (NUM_LEADERBOARD_COMPONENTS_THAT_CAN_FIT_ON_THE_SCREEN * bounds_height_per_friend);
		return Mathf.Min(friend_position, position_at_end_of_drag);
	}

	public void leaderboard_jump_to_top_button_on_click()
	{
		// Returns to the reset position and then updates the footer, so jump-to-top hides itself.
		m_leaderboard_scroll_list_panel.SetDragAmount(m_leaderboard_scroll_list_panel.relativePositionOnReset.x, m_leaderboard_scroll_list_panel.relativePositionOnReset.y, false);	// Scrolled right to the first one.
		leaderboard_refresh_footer_buttons();
	}

/******************************************************
* Invite & Gifting List Logic
******************************************************/
	public bool gift_list_add_friends_head()
	{
		// Shifts the gift window up by one row. This needs at least one full row above the window;
		// returns false at the top.
		if (this.m_gift_start_index < this.m_gift_scroll_list_table.columns)
		{
			return false;
		}
		
		// Trims the tail so the window has room for the row added at the head.
		int invisible_item_count = this.m_num_list_components-this.m_gift_scroll_list_table.columns;
		while (this.GiftComponents.Count > invisible_item_count)
		{
			this.GiftComponents.Remove(this.GiftComponents.Count-1);
		}
		
		this.m_gift_start_index -= this.m_gift_scroll_list_table.columns;
		
		GiftManager gift_manager = GiftManager.get_instance();
		
		// Counting down while inserting at index 0 keeps ascending order. Example: 3 columns,
		// start 6 becomes 3, and friends 5, 4, 3 are inserted in turn, leaving 3, 4, 5 first.
		for (int i = this.m_gift_scroll_list_table.columns; i > 0; --i)
		{
			GiftComponent gift_component = new GiftComponent();
			gift_component.init(m_all_friends[this.m_gift_start_index+i-1], m_gifting_selected_friend_ids.Contains(m_all_friends[this.m_gift_start_index+i-1].id), !gift_manager.can_send_user_gift(m_all_friends[this.m_gift_start_index+i-1].id), select_friend_gifting_callback);
			this.GiftComponents.Insert(0, gift_component);
		}
		
		return true;
	}
	
	public bool gift_list_add_friends_tail()
	{
		// tail_end = start + window size, the first friend past the window. Returns false when no
		// friend lies beyond it.
		int invisible_item_count = this.m_num_list_components-this.m_gift_scroll_list_table.columns;
		int tail_start = this.m_gift_start_index+this.m_gift_scroll_list_table.columns;
		int tail_end = tail_start + invisible_item_count;
		if (tail_end >= this.m_all_friends.Count)
		{
			return false;
		}
		
		GiftManager gift_manager = GiftManager.get_instance();
		
		// Drops the top row before appending, so the window size stays constant.
		for (int i = 0; i < this.m_gift_scroll_list_table.columns; ++i)
		{
			this.GiftComponents.Remove(0);
		}
		
		this.m_gift_start_index = tail_start;
		for (int i = 0; i < this.m_gift_scroll_list_table.columns; ++i)
		{
			int index = tail_end+i;
			// The last row may be partial. Example: 20 friends, 3 columns, window 12, start 6
			// gives tail_end 18, so only friends 18 and 19 are added.
			if (index < this.m_all_friends.Count)
			{
				GiftComponent gift_component = new GiftComponent();
				gift_component.init(m_all_friends[index], m_gifting_selected_friend_ids.Contains(m_all_friends[index].id), !gift_manager.can_send_user_gift(m_all_friends[index].id), select_friend_gifting_callback);
				this.GiftComponents.Add(gift_component);
			}
		}
		
		return true;
	}
	
	public bool invite_list_add_friends_head()
	{
		// Invite counterpart of gift_list_add_friends_head, with the same index arithmetic.
		if (this.m_invite_start_index < this.m_invite_scroll_list_table.columns)
		{
			return false;
		}
		
		int invisible_item_count = this.m_num_list_components-this.m_invite_scroll_list_table.columns;
		while (this.InviteComponents.Count > invisible_item_count)
		{
			this.InviteComponents.Remove(this.InviteComponents.Count-1);
		}
		
		this.m_invite_start_index -= this.m_invite_scroll_list_table.columns;
		for (int i = this.m_invite_scroll_list_table.columns; i > 0; --i)
		{
			InviteComponent invite_component = new InviteComponent();
			invite_component.init(m_all_friends[this.m_invite_start_index+i-1], m_inviting_selected_friend_ids.Contains(m_all_friends[this.m_invite_start_index+i-1].id), select_friend_inviting_callback);
			this.InviteComponents.Insert(0, invite_component);
		}
		
		return true;
	}
	
	public bool invite_list_add_friends_tail()
	{
		// Invite counterpart of gift_list_add_friends_tail.
		int invisible_item_count = this.m_num_list_components-this.m_invite_scroll_list_table.columns;
		int tail_start = this.m_invite_start_index+this.m_invite_scroll_list_table.columns;
		int tail_end = tail_start + invisible_item_count;
		if (tail_end >= this.m_all_friends.Count)
		{
			return false;
		}
		
		for (int i = 0; i < this.m_invite_scroll_list_table.columns; ++i)
		{
			this.InviteComponents.Remove(0);
		}
		
		this.m_invite_start_index = tail_start;
		for (int i = 0; i < this.m_invite_scroll_list_table.columns; ++i)
		{
			int index = tail_end+i;
			if (index < this.m_all_friends.Count)
			{
				InviteComponent invite_component = new InviteComponent();
				invite_component.init(m_all_friends[index], m_inviting_selected_friend_ids.Contains(m_all_friends[index].id), select_friend_inviting_callback);
				this.InviteComponents.Add(invite_component);
			}
		}
		
		return true;
	}

	public void share_button()
	{
		// Listeners are notified before the share is posted, and the idle interstitial counter is
		// then paused.
		if (on_share_to_wall_event != null)
		{
			on_share_to_wall_event();
		}
		
		GCFacebook.post_share();
		AdSystem.set_idle_interstitial_counter_active(false);
		}
		
		private void picture_loaded(string user_id)
		{
		// A loaded picture refreshes that user's row in each list where it is currently
		// materialised.
		GiftComponent gift_component = get_gift_component(user_id);
		if (gift_component != null)
		{
			gift_component.refresh_in_game_picture_object();
		}

		InviteComponent invite_component = get_invite_component(user_id);
		if (invite_component != null)
		{
			invite_component.refresh_in_game_picture_object();
		}

		LeaderboardComponent leaderboard_component = get_leaderboard_component(user_id);
		if (leaderboard_component != null)
		{
			leaderboard_component.refresh_in_game_picture_object();
		}
	}

	private void Update()
	{
		// Recycling is needed only when the friend list is longer than the window.
		if (this.m_all_friends.Count <= this.m_num_list_components)
		{
			return;
		}
		
		if (this.m_gift_list_spacing <= 0)
		{
			if (this.GiftComponents.Count > 0)
			{
				// Rows are the component count rounded up to whole rows. Spacing is (height +
				// padding) / rows - padding. Example: height 590, padding 10 and 4 rows gives 600
				// / 4 - 10 = 140.
				int num_rows = (this.GiftComponents.Count+this.m_gift_scroll_list_table.columns-1) / this.m_gift_scroll_list_table.columns;
				float panel_height = NGUIMath.CalculateRelativeWidgetBounds(this.m_gift_scroll_list_panel_transform).size.y;
				// Heights of 1 or less mean the rows are not laid out yet, so measuring is retried
				// on a later frame.
				if (panel_height > 1.0f)
				{
					this.m_gift_list_spacing = (panel_height+this.m_gift_scroll_list_table.padding.y) / num_rows - this.m_gift_scroll_list_table.padding.y;
				}
			}
		}
		
		if (this.m_invite_list_spacing <= 0)
		{
			if (this.InviteComponents.Count > 0)
			{
				int num_rows = (this.InviteComponents.Count+this.m_invite_scroll_list_table.columns-1) / this.m_invite_scroll_list_table.columns;
				float panel_height = NGUIMath.CalculateRelativeWidgetBounds(this.m_invite_scroll_list_panel_transform).size.y;
				if (panel_height > 1.0f)
				{
					this.m_invite_list_spacing = (panel_height+this.m_invite_scroll_list_table.padding.y) / num_rows - this.m_invite_scroll_list_table.padding.y;
				}
			}
		}
		
		// Past the lower edge by one row, the next row is loaded and the panel moves back by the
		// same spacing so the visible rows do not jump.
		if (this.m_gift_scroll_list_panel_transform.localPosition.y > this.m_gift_list_max+this.m_gift_list_spacing)
		{
			if (gift_list_add_friends_tail())
			{
				this.m_list_spacing.y = -this.m_gift_list_spacing;
				this.m_gift_scroll_list_panel.MoveRelative(this.m_list_spacing);
			}
		}
		else if (this.m_gift_scroll_list_panel_transform.localPosition.y < this.m_gift_list_min)
		{
			// Above the top threshold, a row is restored at the head and the panel shifts forward
			// by one row.
			if (gift_list_add_friends_head())
			{
				this.m_list_spacing.y = this.m_gift_list_spacing;
				this.m_gift_scroll_list_panel.MoveRelative(this.m_list_spacing);
			}
		}			
		
		// Same recycling for the invite panel.
		if (this.m_invite_scroll_list_panel_transform.localPosition.y > this.m_invite_list_max+this.m_invite_list_spacing)
		{
			if (invite_list_add_friends_tail())
			{
				this.m_list_spacing.y = -this.m_invite_list_spacing;
				this.m_invite_scroll_list_panel.MoveRelative(this.m_list_spacing);
			}
		}
		else if (this.m_invite_scroll_list_panel_transform.localPosition.y < this.m_invite_list_min)
		{
			if (invite_list_add_friends_head())
			{
				this.m_list_spacing.y = this.m_invite_list_spacing;
				this.m_invite_scroll_list_panel.MoveRelative(this.m_list_spacing);
			}
		}
	}
	
	public void login_successful_event()
	{
		// Only sets the flag; the lists fill later through on_current_user_updated or show_panel.
		FacebookLoggedIn = true;
	}
	
	public void logout_event()
	{
		// Gift and invite components are kept, but selections and leaderboard rows are discarded.
		FacebookLoggedIn = false;
		LeaderboardComponents.Clear();
		m_inviting_selected_friend_ids.Clear();
		m_gifting_selected_friend_ids.Clear();
	}

	private void on_application_resume(bool start_new_session)
	{
		// Going offline while the social screen is open forces a return to the menu when a new
		// session starts.
		bool not_connected_to_network = Application.internetReachability == NetworkReachability.NotReachable;
		if (start_new_session && SocialScreenVisible && not_connected_to_network)
		{
			StatusMessage.show_message("Internet Connection Required", 3f, false, false);
			Menus.set_screen(ScreenType.Menu, true);
		}

		// Reload the stored leaderboard rank.
		m_leaderboard_current_user_rank = PlayerPrefs.GetInt(LEADERBOARD_CURRENT_USER_RANK_KEY, LEADERBOARD_DEFAULT_RANK);
	}

		
	public void login()
	{
		// Starts a Facebook login and pauses the idle interstitial counter.
		GCFacebook.login();
		AdSystem.set_idle_interstitial_counter_active(false);
	}
	
	public void show_panel()
	{
		// Blocks other NGUI input and listens for friend updates only while the screen is shown;
		// hide_panel undoes both.
		NGUIInputBlocker.set_ngui_blocker_status(true);
		GCFacebook.add_friends_updated_event(refresh_social_panels);
		SocialScreenVisible = true;
		if (GCFacebook.is_session_valid())
		{
			// With a session but no user id yet, a reload is requested and the gift and inbox
			// lists are filled from the cached friends; the leaderboard waits for
			// on_current_user_updated.
			if (String.IsNullOrEmpty(GCFacebook.get_current_user_id()))
			{
				GCFacebook.reload_user_and_friends();
				populate_gift_scroll_list();
				refresh_inbox_panel();
			}
			else
			{
				refresh_social_panels();
			}
		}
		else
		{
			logout_event();
		}
	}

	public void refresh_social_panels()
	{
		// The friend list is fetched first because every populate call reads m_all_friends;
		// refresh_gifting_panel runs last to sync gifted flags on the new rows.
		m_all_friends = GCFacebook.get_friend_list();
		populate_gift_scroll_list();
		populate_invite_scroll_list();
		populate_leaderboard_scroll_list();
		refresh_inbox_panel();
		refresh_gifting_panel();
	}

	public void on_current_user_updated()
	{
		// Without a user id the leaderboard user cannot be set, so the update is ignored.
		if (String.IsNullOrEmpty(GCFacebook.get_current_user_id()))
		{
			Debug.LogError("Race condition: Current user id is null or empty. This is bad.", this);
			return;
		}

		// Registers the player with the leaderboard service and posts a score of 0 to board 1
		// before the panels are refreshed.
		Leaderboards.Instance.set_active_user(GCFacebook.get_current_user_id(), LEADERBOARD_RENLERIA_FACEBOOK_USER_TYPE);
		Leaderboards.Instance.post_score(0, BOARD_ID_LEADERBOARD);
		refresh_social_panels();
	}
	
	public void hide_panel()
	{
		// Reverses show_panel and resumes the idle interstitial counter.
		GCFacebook.remove_friends_updated_event(refresh_social_panels);
		SocialScreenVisible = false;
		NGUIInputBlocker.set_ngui_blocker_status(false);
		AdSystem.set_idle_interstitial_counter_active(true);
	}
	
	public void refresh_inbox_panel()
	{
		// Rebuilds the inbox rows from GiftManager. When the inbox is empty, the subtitle keeps
		// its previous text.
		List<GiftManager.InboxGift> inbox = GiftManager.get_inbox();

		InboxHasGifts = inbox.Count != 0;

		this.InboxComponents.Clear();
		// Need to check this as there could be no gifts, we still clear but don't need to add any more.
		if (InboxHasGifts)
		{
			// The inbox counts as full only when its count equals the maximum exactly.
			if (inbox.Count == GiftManager.get_max_inbox_size())
			{
				InboxSubtitle = INBOX_SUBTITLE_FULL;
			}
			else
			{
				InboxSubtitle = INBOX_SUBTITLE_LIMIT;
			}

			foreach(GiftManager.InboxGift current in inbox)
			{
			GCFacebook.FacebookFriend friend = GCFacebook.get_friend_from_list(current.from_user);

				if (current != null)
				{
				InboxComponent inbox_component = new InboxComponent();
				// Each row gets refresh_inbox_panel as its callback so it can rebuild the list
				// after acting on a gift.
				inbox_component.init(friend, current, refresh_inbox_panel);

				this.InboxComponents.Add(inbox_component);
			}
		}
	}
	}
		
	public void open_all_gifts()
	{
		// Redeems every gift, then rebuilds the inbox, which now reflects what GiftManager still
		// holds.
		if (InboxHasGifts)
		{
			GiftManager gift_manager = GiftManager.get_instance();
			if (gift_manager != null)
		{
				gift_manager.redeem_all_gifts();
		}
			
			refresh_inbox_panel();
		}
	}
	
	private void on_dialog_completed_with_url(string url)
	{
		refresh_gifting_panel();
	}
	/// <summary>
	/// Re-checks gift eligibility for each materialised row; a friend who can no longer receive a
	/// gift is deselected and removed from the selection.
	/// </summary>
	public void refresh_gifting_panel()
	{
		GiftManager gift_manager = GiftManager.get_instance();
		
		for (int i = 0; i < this.GiftComponents.Count; ++i)
		{
			GiftComponent gift_component = this.GiftComponents.GetItem(i);
			if (gift_component == null)
			{
				continue;
			}
			
			gift_component.Gifted = !gift_manager.can_send_user_gift(gift_component.get_id());
			
			if (gift_component.Gifted == true)
			{
				this.m_gifting_selected_friend_ids.Remove(gift_component.get_id());
				gift_component.Selected = false;
			}
		}
		
		this.GiftingAllSelected = are_all_selected_gifting();
	}
	
	private bool are_all_selected_inviting()
	{
		// Reads the friend list fresh from GCFacebook. True when every friend except the player is
		// selected, and also true for an empty list.
		List<GCFacebook.FacebookFriend> all_friends = GCFacebook.get_friend_list();
		int num = all_friends.Count;
		for (int i = 0; i < num; ++i)
		{
			string id = all_friends[i].id;
			if (!this.m_inviting_selected_friend_ids.Contains(id) && GCFacebook.get_current_user_id() != id)
			{
				return false;
			}
		}
		return true;
	}

	public void select_all_toggle_inviting()
	{
		List<GCFacebook.FacebookFriend> all_friends = GCFacebook.get_friend_list();
		int num = all_friends.Count;
		bool all_selected = are_all_selected_inviting();
		
		// Acts as a toggle: if everyone is selected the selection is cleared, otherwise every
		// friend except the player is selected.
		all_selected = !all_selected;
		this.InviteAllSelected = all_selected;
		
		this.m_inviting_selected_friend_ids.Clear();
		if (all_selected == true)
		{
			for (int i = 0; i < num; ++i)
			{
				string all_friends_id = all_friends[i].id;
				if (GCFacebook.get_current_user_id() != all_friends_id)
				{
					this.m_inviting_selected_friend_ids.Add(all_friends_id);
				}
			}
		}
		// Pushes the new selection onto the visible rows.
		refresh_invite_friends_selection();
	}
	
	private bool are_all_selected_gifting()
	{
		GiftManager gift_manager = GiftManager.get_instance();
		
		List<GCFacebook.FacebookFriend> all_friends = GCFacebook.get_friend_list();
		int num = all_friends.Count;
		for (int i = 0; i < num; ++i)
		{
			string id = all_friends[i].id;
			// Friends who cannot receive a gift are ignored. Example: 5 friends, 2 already gifted
			// and the other 3 selected gives true.
			if (!this.m_gifting_selected_friend_ids.Contains(id)
				&& GCFacebook.get_current_user_id() != id
				&& gift_manager.can_send_user_gift(id))
			{
				return false;
			}
		}
		return true;
	}

	public void select_all_toggle_gifting()
	{
		GiftManager gift_manager = GiftManager.get_instance();
		
		List<GCFacebook.FacebookFriend> all_friends = GCFacebook.get_friend_list();
		int num = all_friends.Count;
		bool all_selected = are_all_selected_gifting();

		all_selected = !all_selected;
		this.GiftingAllSelected = all_selected;
		
		this.m_gifting_selected_friend_ids.Clear();
		if (all_selected == true)
		{
			for (int i = 0; i < num; ++i)
			{
				string all_friends_id = all_friends[i].id;
				// Select-all skips the player and anyone who cannot receive a gift, matching
				// are_all_selected_gifting.
				if (GCFacebook.get_current_user_id() != all_friends_id
					&& gift_manager.can_send_user_gift(all_friends_id))
				{
					this.m_gifting_selected_friend_ids.Add(all_friends_id);
				}
			}
		}
		refresh_gifting_friends_selected();
	}
	
	private void refresh_invite_friends_selection()
	{
		// Recomputes the select-all flag and sets each row's Selected from the id list.
		this.InviteAllSelected = are_all_selected_inviting();
		for (int i = 0; i < this.InviteComponents.Count; ++i)
		{
			this.InviteComponents.GetItem(i).Selected = this.m_inviting_selected_friend_ids.Contains(this.InviteComponents.GetItem(i).get_id());
		}
	}
	
	private void refresh_gifting_friends_selected()
	{
		this.GiftingAllSelected = are_all_selected_gifting();
		for (int i = 0; i < this.GiftComponents.Count; ++i)
		{
			this.GiftComponents.GetItem(i).Selected = this.m_gifting_selected_friend_ids.Contains(this.GiftComponents.GetItem(i).get_id());
		}
	}
	
	public void invite_selected_friends()
	{
		// Does nothing with an empty selection. Otherwise it notifies listeners with the count,
		// sends the invites, pauses the interstitial counter and clears the selection.
		if (this.m_inviting_selected_friend_ids.Count > 0)
		{
			if (on_invite_friends_event != null)
			{
				on_invite_friends_event(this.m_inviting_selected_friend_ids.Count);
		}
		
			GCFacebook.send_invite_to_users(m_inviting_selected_friend_ids);
		AdSystem.set_idle_interstitial_counter_active(false);
			this.m_inviting_selected_friend_ids.Clear();
			refresh_invite_friends_selection();
		}
	}
	
	public void send_gift_to_selected_friends()
	{
		if (this.m_gifting_selected_friend_ids.Count > 0)
		{
			if (on_send_gifts_event != null)
			{
				// Notifies listeners with the count, then sends GiftType.FriendCoin gifts to every
				// selected id with an argument of 1, and clears the selection.
				on_send_gifts_event(this.m_gifting_selected_friend_ids.Count);
		}
		
			GiftManager gift_manager = GiftManager.get_instance();
			gift_manager.send_gift_to_facebook_users(this.m_gifting_selected_friend_ids, GiftManager.GiftType.FriendCoin, 1);
		AdSystem.set_idle_interstitial_counter_active(false);
			this.m_gifting_selected_friend_ids.Clear();
			refresh_gifting_friends_selected();
		}
	}
	
	public void select_friend_inviting_callback(string friend_id, bool selected)
	{
		// Row callback for invites. The player's own id is never selected. Deselecting clears the
		// select-all flag directly, while selecting recomputes it.
		if (GCFacebook.get_current_user_id() == friend_id)
		{
			return;
		}
		
		if (this.m_inviting_selected_friend_ids.Contains(friend_id))
		{
			if (selected == false)
			{
				this.m_inviting_selected_friend_ids.Remove(friend_id);
				this.InviteAllSelected = false;
			}
		}
		else
		{
			if (selected == true)
			{
				this.m_inviting_selected_friend_ids.Add(friend_id);
				this.InviteAllSelected = are_all_selected_inviting();
			}
		}
	}
	
	public void select_friend_gifting_callback(string friend_id, bool selected)
	{
		if (GCFacebook.get_current_user_id() == friend_id)
		{
			return;
		}
		
		GiftManager gift_manager = GiftManager.get_instance();
		
		if (this.m_gifting_selected_friend_ids.Contains(friend_id))
		{
			if (selected == false)
			{
				this.m_gifting_selected_friend_ids.Remove(friend_id);
				this.GiftingAllSelected = false;
			}
		}
		else
		{
			// A gift row is added to the selection only when GiftManager still allows a gift to
			// that friend.
			if (selected == true && gift_manager.can_send_user_gift(friend_id))
			{
				this.m_gifting_selected_friend_ids.Add(friend_id);
				this.GiftingAllSelected = are_all_selected_gifting();
			}
		}
	}
	
	public void hardware_back_button_up()
	{
		// Both hardware buttons return to the main menu.
		Menus.set_screen(ScreenType.Menu, false);
	}
	
	public void hardware_menu_button_up()
	{
		Menus.set_screen(ScreenType.Menu, false);
	}

	public void inbox_tab_on_click()
	{
		SocialScreenMode = (int)SocialScreenModeOptions.Inbox;
	}

	public void invite_tab_on_click()
	{
		SocialScreenMode = (int)SocialScreenModeOptions.Invite;
	}
	
	public void gifting_tab_on_click()
	{
		SocialScreenMode = (int)SocialScreenModeOptions.Gifting;
	}
	
	public void leaderboard_tab_on_click()
	{
		SocialScreenMode = (int)SocialScreenModeOptions.Leaderboard;
		// Refreshes the footer buttons and scrolls to the player's stored rank whenever the
		// leaderboard tab opens.
		leaderboard_refresh_footer_buttons();
		leaderboard_jump_to_position(m_leaderboard_current_user_rank);
	}

	public void exit_button_on_click()
	{
		// Goes back to whichever screen opened the social screen.
		Menus.set_screen(m_return_screen, false);
	}
	
	/************************************
	* Transition Screen Callbacks
	************************************/
	
	private void on_before_screen_change(ScreenType screen_before_change, ScreenType screen_after_change, bool forced_transition)
	{
		// Entering the social screen shows the panel and records the return screen; leaving it
		// hides the panel. Changes between other screens are ignored.
		if (screen_after_change == ScreenType.Social)
		{
			show_panel();
			// Any screen other than the main menu returns to the Main screen when the player exits.
			m_return_screen = screen_before_change == ScreenType.Menu ? ScreenType.Menu : ScreenType.Main;
		}
		else if (screen_before_change == ScreenType.Social)
		{
			hide_panel();
		}
	}
}
