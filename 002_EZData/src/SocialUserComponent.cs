/*
 * Exposes a social user's name, ID, picture visibility and selection as bindable EZData
 * properties, and reads ID, name and install status from a held friend record. These accessors
 * return empty or false while no friend is held. refresh_in_game_picture_object sets picture
 * visibility from the friend and then makes views bound to the ID refresh.
 */
using UnityEngine;
using EZData;

public class SocialUserComponent : EZData.Context
{
	#region Data
    /// <summary>
    /// Each value keeps a backing EZData property, exposed for binding, plus a plain accessor that
    /// reads and writes through it.
    /// </summary>
    private readonly EZData.Property<string> _privateNameProperty = new EZData.Property<string>();
    public EZData.Property<string> NameProperty { get { return _privateNameProperty; } }
    public string Name { get { return NameProperty.GetValue(); } set { NameProperty.SetValue(value); } }
    
    private readonly EZData.Property<string> _privateUserIdProperty = new EZData.Property<string>();
    public EZData.Property<string> UserIdProperty { get { return _privateUserIdProperty; } }
    public string UserId { get { return UserIdProperty.GetValue(); }  set { UserIdProperty.SetValue(value); } }

    private readonly EZData.Property<bool> _privatePictureVisibleProperty = new EZData.Property<bool>();
    public EZData.Property<bool> PictureVisibleProperty { get { return _privatePictureVisibleProperty; } }
    public bool PictureVisible { get { return PictureVisibleProperty.GetValue(); } set { PictureVisibleProperty.SetValue(value); } }

    private readonly EZData.Property<bool> _privateSelectedProperty = new EZData.Property<bool>();
    public EZData.Property<bool> SelectedProperty { get { return _privateSelectedProperty; } }
    public bool Selected { get { return SelectedProperty.GetValue(); } set { SelectedProperty.SetValue(value); } }
	#endregion
	
	#region Functions
	protected GCFacebook.FacebookFriend m_friend = null;
	protected System.Action<string,bool> m_selection_callback;
    
	public string get_id()          { return m_friend != null ? m_friend.id           : string.Empty; }
	public string get_name()        { return m_friend != null ? m_friend.name         : string.Empty; }
	public bool is_installed()		{ return m_friend != null ? m_friend.installed    : false; }

    private const string HACK_ID = "HACK_ID";
    
	public void refresh_in_game_picture_object() 
	{
		// PictureVisible is true only when a friend is held and its picture check passes.
		if( m_friend != null && m_friend.picture )
		{
            PictureVisible = true;
		}
		else 
		{
            PictureVisible = false;
		}
	
        //Little hack to force a rebind, but cause no visible changes
        string s = UserId;
        UserId = HACK_ID;
        UserId = s;
	}
	#endregion
}
