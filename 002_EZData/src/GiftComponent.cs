/*
 * Binds one Facebook friend into a selectable gift-list row, adding a Gifted flag to the shared
 * social row state of name, id, selection and picture. init fills the bindable properties and
 * either shows the cached picture or requests it. activate toggles the selection and reports it
 * through the stored callback.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;

using EZData;


public class GiftComponent : SocialUserComponent
{
    private readonly Property<bool> _privateGiftedProperty = new Property<bool>();
    public Property<bool> GiftedProperty { get { return _privateGiftedProperty; } }
    public bool Gifted
    {
        get { return GiftedProperty.GetValue(); }
        set { GiftedProperty.SetValue(value); }
    }
    
    public void init(GCFacebook.FacebookFriend friend, bool selected, bool gifted, Action<string, bool> selection_callback)
    {
        // For a null friend the row shows placeholders, and m_friend and the callback are left
        // unset.
        if (friend == null)
        {
            Debug.LogError("friend is null");
            Name = "unknown";
            Gifted = false;
            Selected = false;
            PictureVisible = false;
        }
        else
        {
            m_friend = friend;
            Name = m_friend.name;
            Gifted = gifted;
            Selected = selected;
            m_selection_callback = selection_callback;
            UserId = friend.id;

            if (m_friend.picture != null)
            {
                refresh_in_game_picture_object();
            }
            else
            {
                GCFacebook.load_user_picture(m_friend.id);
                PictureVisible = false;
            }
        }
    }

    public void activate()
    {
        // A friend who was already gifted cannot change selection, but the callback still fires
        // with the current state.
        if (!Gifted)
        {
            Selected = !Selected;
        }

        if (m_selection_callback != null)
        {
            m_selection_callback(m_friend.id, Selected);
        }
    }
}
