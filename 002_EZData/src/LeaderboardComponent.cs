/*
 * A leaderboard row for one friend that adds a bindable coin count, rank and secondary-icon state
 * to the shared social row. init fills the properties and keeps a placeholder name while the
 * friend's name is empty. It also decides whether to request a fresh picture. CompareTo sorts in
 * descending order, so List.Sort puts the friend with the most coins first.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;

using EZData;


public class LeaderboardComponent : SocialUserComponent, IComparable<LeaderboardComponent>
{
    private const string DEFAULT_NAME = "Loading...";

    /// <summary>
    /// SecondaryIconState holds these values as raw ints, so the explicit numbers are what actually
    /// gets stored and bound.
    /// </summary>
    public enum RankDeltaSecondaryIconState
    {
        InviteMailIcon = 0,
        DownArrow = 1,
        UpArrow = 2,
        NoIcon = 3,
    }

    private readonly Property<int> _privateCoinCountProperty = new Property<int>();
    public Property<int> CoinCountProperty { get { return _privateCoinCountProperty; } }
    public int CoinCount
    {
        get { return CoinCountProperty.GetValue(); }
        set { CoinCountProperty.SetValue(value); }
    }

    private readonly Property<int> _privateSecondaryIconStateProperty = new Property<int>();
    public Property<int> SecondaryIconStateProperty { get { return _privateSecondaryIconStateProperty; } }
    public int SecondaryIconState
    {
        get { return SecondaryIconStateProperty.GetValue(); }
        set { SecondaryIconStateProperty.SetValue(value); }
    }

    private readonly Property<int> _privateRankProperty = new Property<int>();
    public Property<int> RankProperty { get { return _privateRankProperty; } }
    public int Rank
    {
        get { return RankProperty.GetValue(); }
        set { RankProperty.SetValue(value); }
    }

    public void init(GCFacebook.FacebookFriend friend, int coin_count, bool selected)
    {
        if (friend == null)
        {
            Debug.LogError("friend is null");
            Name = "unknown";
            Selected = false;
            PictureVisible = false;
        }
        else
        {
            m_friend = friend;
            Name = friend.name;
            UserId = friend.id;
            CoinCount = coin_count;
            Selected = selected;
            PictureVisible = false;

            if (string.IsNullOrEmpty(Name))
            {
                Name = DEFAULT_NAME;
            }

            // The current user's picture is re-requested even when one is cached, while other
            // friends only load a picture when none is cached.
            if (UserId == GCFacebook.get_current_user_id())
            {
                GCFacebook.load_user_picture(m_friend.id);
            }
            else if (m_friend.picture == null)
            {
                GCFacebook.load_user_picture(m_friend.id);
            }
            else
            {
                refresh_in_game_picture_object();
            }
        }
    }

    /// <summary>
    /// For example, 120 coins against 80 returns -1, so this row sorts before the other. Equal
    /// counts return 0, and List.Sort gives such rows no defined order. other must not be null.
    /// </summary>
    public int CompareTo(LeaderboardComponent other)
    {
        if (CoinCount > other.CoinCount)
        {
            return -1;
        }
        else if (CoinCount < other.CoinCount)
        {
            return 1;
        }
        return 0;
    }
}
