/*
 * Shows a Facebook friend's picture on the object's UITexture, driven by a bound string property
 * that holds the user id. UpdateBinding moves the subscription to the property found under Path
 * and calls OnChange at once. Each OnChange looks the friend up, assigns the picture and rescales
 * the transform according to alignment. The target box is the local scale read once in Awake, so
 * repeated changes start from the same size instead of compounding.
 */
using UnityEngine;

using EZData;

[System.Serializable]
[AddComponentMenu("NGUI/NData/Facebook Portrait Binding (DalraTec)")]
public class NguiFacebookPortraitBinding : NguiBinding
{
	/// <summary>
	/// Each mode sets the local scale: STRETCH to the original box, UNIFORM_STRETCH to the largest
	/// fit that keeps the texture's aspect, SOURCE_SIZE to the texture's pixel size, while NONE
	/// leaves the scale untouched.
	/// </summary>
	public enum ALIGNMENT
	{
		STRETCH,
		UNIFORM_STRETCH,
		SOURCE_SIZE,
		NONE
	}
	
	/// <summary>
	/// Control how the texture will be treated when an aspect ratio change occurs
	/// </summary>
	public ALIGNMENT alignment = ALIGNMENT.UNIFORM_STRETCH;
	
	private Property<string> _user_id = null;
	
	private UITexture _uiTexture = null;
	
	/// <summary>
	/// Original x and y scale, captured in Awake; every alignment mode measures against this box.
	/// </summary>
	private float width = 0f;
	private float height = 0f;
	
    public override void Awake()
    {
        base.Awake();
        
        _uiTexture = gameObject.GetComponent<UITexture>();
        
        width = this.transform.localScale.x;
        height = this.transform.localScale.y;
    }

    public override void UpdateBinding()
    {
        // Drops the previous subscription first, so a rebind never leaves OnChange hooked to a
        // stale property.
        if (_user_id != null)
        {
            _user_id.OnChange -= OnChange;
            _user_id = null;
        }
        
        NguiDataContext dataContext = GetContext(Path);
		// Without a context the binding stays unsubscribed until the next UpdateBinding.
		if (dataContext == null)
		{
			Debug.LogWarning("NguiFacebookPortraitBinding.UpdateBinding - context is null");
			return;
		}
        
        _user_id = dataContext.FindProperty<string>(Path, this);
        if (_user_id != null)
        {
            _user_id.OnChange += OnChange;
        }
        
        // Runs once immediately so the current value is shown without waiting for a change event.
        OnChange();
    }
    
    public void OnChange()
    {
        Texture2D texture = null;
        
        float texturewidth = this.width;
        float textureheight = this.height;
        
        float objectaspect;
        
        // A zero height falls back to an aspect of 1 instead of dividing by zero.
        if (MathHelper.is_zero(height))
        {
            objectaspect = 1f;
        }
        else
        {
            objectaspect = width / height;
        }
        
        if(_user_id != null && _user_id.GetValue() != null) {
	        GCFacebook.FacebookFriend friend = GCFacebook.get_friend_from_list(_user_id.GetValue());
	       
	        if( friend != null && friend.picture != null ) {
		        texture = friend.picture;
	        }

        }
        
        if( texture != null ) {
	        texturewidth = texture.width;
	        textureheight = texture.height;
        } else {
            // With no id, no friend or no picture the method returns here, keeping whatever
            // texture and scale were set before.
            return;
        }
        
        float textureaspect;
        
        if (MathHelper.is_zero(textureheight))
        {
            textureaspect = 1f;
        }
        else
        {
            textureaspect = texturewidth / textureheight;
        }
        
        float new_width = 1f;
        float new_height = 1f;
        
        if (texture != null)
        {
            switch (alignment)
            {
                case ALIGNMENT.STRETCH:
                    {
                        new_width = width;
                        new_height = height;
                        
                        break;
                    }
                    
                case ALIGNMENT.UNIFORM_STRETCH:
                    {
						// When the box is wider than the picture, the height is kept and the width
						// follows the texture's aspect; otherwise the width is kept. Example: a
						// 100x100 box with a 200x100 texture gives aspects 1 and 2, so the else
						// branch yields 100x50, while a 50x100 texture gives 0.5 and this branch
						// yields 50x100.
						if (objectaspect > textureaspect)
                        {
                            new_height = height;
                            
                            if (MathHelper.is_zero(textureheight))
                            {
                                new_width = 0f;
                            }
                            else
                            {
                                new_width = texturewidth * new_height / textureheight;
                            }
                        }
                        else
                        {
                            new_width = width;
                            
                            if (MathHelper.is_zero(texturewidth))
                            {
                                new_height = 0f;
                            }
                            else
                            {
                                new_height = textureheight * new_width / texturewidth;
                            }
                        }
                        
                        break;
                    }
                    
                case ALIGNMENT.SOURCE_SIZE:
                    {
                        new_width = texturewidth;
                        new_height = textureheight;
                        
                        break;
                    }
            }
        }
        
        if (_uiTexture != null && texture != null)
        {
            _uiTexture.mainTexture = texture;
            
            if (alignment != ALIGNMENT.NONE)
            {
				_uiTexture.transform.localScale = new Vector3(new_width, new_height, 1f);
            }
        }
        
    }
}
