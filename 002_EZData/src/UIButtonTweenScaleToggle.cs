/*
 * While enabled, each OnPress call, press or release alike, calls set_direction(true) on every
 * non-null entry of m_objects_to_scale and set_direction(false) on every one of
 * m_objects_to_unscale.
 */
using UnityEngine;

public class UIButtonTweenScaleToggle : MonoBehaviour {
	[SerializeField] UITweenScaleToggle[] m_objects_to_scale;
	[SerializeField] UITweenScaleToggle[] m_objects_to_unscale;


	void OnPress(bool isPressed) {
		if (enabled) {
			foreach( UITweenScaleToggle tween_scale in m_objects_to_scale )
			{
				if( tween_scale != null)
				{
					tween_scale.set_direction(true);
				}
			}
			
			foreach( UITweenScaleToggle tween_scale in m_objects_to_unscale )
			{
				if( tween_scale != null)
				{ 
					tween_scale.set_direction(false);
				}	
			}
		}
	}
}
