/*
 * Picks a sprite name from m_sprite_names by an index read from a bound int or bool property and
 * writes it to the UISprite on the same object. Awake registers the two accepted property types,
 * UpdateBinding subscribes OnChange to whichever of them Path resolves to, and OnChange does the
 * lookup.
 */
using System;
using EZData;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
[AddComponentMenu("NGUI/NData/Sprite Binding Switch (GC)")]
public class NguiSpriteBindingSwitch : NguiBinding
{
	/// <summary>
	/// Both keys must exist before UpdateBinding or OnChange read from it, which Awake ensures by
	/// adding them with null values.
	/// </summary>
	private readonly Dictionary<Type, Property> _properties = new Dictionary<Type,Property>();
	
	[SerializeField]
	private string[] m_sprite_names;
	
	private UISprite _UiSpriteReceiver = null;
	
	public bool makePixelPerfect = true;

    public override void Awake ()
    {
		base.Awake();
		
		// here we can specify what the switch could possibly receive as input
		// we need bool properties for toggles, and int for listselect controls
		_properties.Add(typeof(int), null);
		_properties.Add(typeof(bool), null);
		
        _UiSpriteReceiver = gameObject.GetComponent<UISprite>();
    }

    public override void Start()
    {
        base.Start();
    }
    
    public override void UpdateBinding()
    {
        foreach (var property in _properties)
        {
            if (property.Value != null)
            {
                property.Value.OnChange -= OnChange;
                _properties[property.Key] = null;
                break;
            }
        }
        
        NguiDataContext dataContext = GetContext(Path);
		if (dataContext == null)
		{
			Debug.LogWarning("NguiSpriteBindingSwitch.UpdateBinding - context is null");
			return;
		}
        
        _properties[typeof(int)] = dataContext.FindProperty<int>(Path, this);
        _properties[typeof(bool)] = dataContext.FindProperty<bool>(Path, this);
        
        foreach (var property in _properties)
        {
            if (property.Value != null)
            {
                property.Value.OnChange += OnChange;
            }
        }
        
        OnChange();
    }
    
    public void OnChange()
    {
        int value = 0;
        
        // The bool property is read after the int one, so when both resolve the bool wins: true
        // selects index 1 and false selects index 0.
        if (_properties[typeof(int)] != null)
        {
            value = ((Property<int>)_properties[typeof(int)]).GetValue();
        }
        
        if (_properties[typeof(bool)] != null)
        {
            bool property_value = ((Property<bool>)_properties[typeof(bool)]).GetValue();
            value = property_value ? 1 : 0;
        }

		// An index outside m_sprite_names leaves the current sprite unchanged.
		if (_UiSpriteReceiver != null && value >= 0 && value < m_sprite_names.Length)
		{
			_UiSpriteReceiver.spriteName = MakeSpriteName(m_sprite_names[value]);
		}
    }
    
    /// <summary>
    /// Hook for subclasses to transform the configured name; the base returns it unchanged.
    /// </summary>
    protected virtual string MakeSpriteName(string value)
    {
        return value;
    }
}
