/*
 * Represents one received gift in the inbox as an EZData context. init stores the sender, the gift
 * and a refresh callback, and sets a bindable Name. activate redeems the gift through the
 * GiftManager singleton and then calls the refresh callback so the list can rebuild. A missing
 * sender falls back to a generic name, while a missing manager or callback is logged in debug
 * builds and otherwise skipped.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;

using EZData;


public class InboxComponent : EZData.Context
{
    private const string UNKNOWN_FRIEND_NAME = "a friend";

    private GCFacebook.FacebookFriend m_friend = null;
    public GCFacebook.FacebookFriend Friend { get { return m_friend; } }

    private GiftManager.InboxGift m_gift = null;
    public GiftManager.InboxGift Gift { get { return m_gift; } }

    /// <summary>
    /// This is called after each activate, even when redemption was skipped because no GiftManager
    /// instance exists.
    /// </summary>
    private Action m_refresh_inbox = null;

    private readonly Property<string> _privateNameProperty = new Property<string>();
    public Property<string> NameProperty { get { return _privateNameProperty; } }
    public string Name
    {
        get { return NameProperty.GetValue(); }
        set { NameProperty.SetValue(value); }
    }

    public void init(GCFacebook.FacebookFriend friend, GiftManager.InboxGift gift, Action refresh_inbox)
    {
        if (refresh_inbox == null && UnityEngine.Debug.isDebugBuild)
        {
            UnityEngine.Debug.LogError("InboxComponent::init() refresh_inbox is null.");
        }

        m_friend = friend;
        m_gift = gift;
        m_refresh_inbox = refresh_inbox;

        // A null sender is accepted here: the gift is still kept and can be redeemed, and only the
        // label falls back to the generic name.
        if (friend == null)
        {
            Name = UNKNOWN_FRIEND_NAME;
        }
        else
        {
            Name = m_friend.name;
        }
    }

    public void activate()
    {
        GiftManager in_game_gift_manager = GiftManager.get_instance();
        if (in_game_gift_manager != null)
        {
            in_game_gift_manager.redeem_gift(m_gift);
        }
        else if (UnityEngine.Debug.isDebugBuild)
        {
            UnityEngine.Debug.LogError("InboxComponent::activate() GiftManager instance is null");
        }

        if (m_refresh_inbox != null)
        {
            m_refresh_inbox();
        }
        else if (UnityEngine.Debug.isDebugBuild)
        {
            UnityEngine.Debug.LogError("InboxComponent::activate() m_refresh_inbox is null");
        }
    }
}
