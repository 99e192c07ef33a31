/*
 * Resolves a value in two passes. A platform match replaces the default, then, except on iPhone
 * and iPad, an aspect-ratio match replaces that in turn; both methods follow the same rules for
 * their type.
 */
using UnityEngine;

// Provides a staic function to choose a platform specific value
// (usage: NGUI/data - but can be used for others)
// internal use; NOT for designer use
public class PlatformValue : MonoBehaviour {
    public static Vector2 get_platform_vector2(PlatformSpecificValueVector2[] platform_specific_array, AspectSpecificValueVector2[] aspect_specific_array, Vector2 default_value)
    {
        Vector2 return_value = default_value;
        int i = 0;
        
        if (platform_specific_array != null)
        {
            // There is no break, so if several entries name the current platform the last one
            // wins; a null array keeps the default.
            for (i = 0; i < platform_specific_array.Length; i++)
            {
                if(platform_specific_array[i].m_Platform == Platforms.platform)
                    return_value = platform_specific_array[i].m_value;
            }
        }
        
        // Aspect entries outrank platform entries. Example: default 1, an Android entry of 2 and a
        // matching aspect entry of 3 give 3 on Android, while on iPad the aspect pass is skipped
        // and a matching iPad entry is returned.
        if (aspect_specific_array != null && Platforms.platform != Platform.IPHONE && Platforms.platform != Platform.IPAD)
        {
            for (i = 0; i < aspect_specific_array.Length; i++)
            {
                if (aspect_specific_array[i].m_aspect_ratio == AspectRatios.aspect_ratio)
                    return_value = aspect_specific_array[i].m_value;
            }
        }
           
        return return_value;
    }
    
    public static float get_platform_float(PlatformSpecificValueFloat[] platform_specific_array, AspectSpecificValueFloat[] aspect_specific_array, float default_value) {
		float return_value = default_value;
		int i = 0;
		
		if (platform_specific_array != null) {
			for (i = 0; i < platform_specific_array.Length; i++) {
				if (platform_specific_array [i].m_Platform == Platforms.platform)
					return_value = platform_specific_array [i].m_value;
			}
		}
		
		if (aspect_specific_array != null && Platforms.platform != Platform.IPHONE && Platforms.platform != Platform.IPAD) {
			for (i = 0; i < aspect_specific_array.Length; i++) {
				if (aspect_specific_array [i].m_aspect_ratio == AspectRatios.aspect_ratio)
					return_value = aspect_specific_array [i].m_value;
			}
		}
		
		return return_value;
	}
}
