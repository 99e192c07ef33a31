/*
 * Binds one Facebook friend into a selectable invite-list row. Besides the shared name, id,
 * selection and picture state, it exposes whether the friend has the app installed, taken from the
 * friend record. activate toggles the selection every time and reports the friend id and new state
 * through the callback given to init.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;

using EZData;


public class InviteComponent : SocialUserComponent
{
    private readonly Property<bool> _privateInstalledProperty = new Property<bool>();
    public Property<bool> InstalledProperty { get { return _privateInstalledProperty; } }
    public bool Installed
    {
        get { return InstalledProperty.GetValue(); }
        set { InstalledProperty.SetValue(value); }
    }

    public void init(GCFacebook.FacebookFriend friend, bool selected, Action<string, bool> selection_callback)
    {
        if (friend == null)
        {
            Debug.LogError("friend is null");
            Name = "unknown";
            Installed = false;
            Selected = false;
            PictureVisible = false;
        }
        else
        {
            m_friend = friend;
            Name = m_friend.name;
            Installed = m_friend.installed;
            Selected = selected;
            m_selection_callback = selection_callback;
            UserId = friend.id;

            if (m_friend.picture != null)
            {
                refresh_in_game_picture_object();
            }
            else
            {
                // With no cached picture, a load is requested by friend id and the picture stays
                // hidden for now.
                GCFacebook.load_user_picture(m_friend.id);
                PictureVisible = false;
            }
        }
    }

    public void activate()
    {
        Selected = !Selected;

        if (m_selection_callback != null)
        {
            m_selection_callback(m_friend.id, Selected);
        }
    }
}
