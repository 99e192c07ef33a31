using UnityEngine;

/// <summary>
/// Small helpers over GameObjects: chances, the texture an object shows, parenting and cleanup.
/// </summary>
public static class UnityHelper
{
	/// <summary>
	/// True with the given chance: 0 or less never, 100 or more always.
	/// </summary>
	public static bool get_random_chance_from_percentage(int percentage)
	{
		return Random.Range(0, 100) < percentage;
	}

	/// <summary>
	/// The texture of the object's renderer material, or null.
	/// </summary>
	public static Texture2D get_texture(GameObject game_object)
	{
		Renderer renderer = game_object == null ? null : game_object.GetComponent<Renderer>();
		if (renderer == null)
		{
			return null;
		}
		return renderer.material.mainTexture as Texture2D;
	}

	public static void set_texture(GameObject game_object, Texture2D texture)
	{
		Renderer renderer = game_object == null ? null : game_object.GetComponent<Renderer>();
		if (renderer == null)
		{
			Debug.LogError("set_texture: no renderer", game_object);
			return;
		}
		renderer.material.mainTexture = texture;
	}

	/// <summary>
	/// Parents child under parent and keeps the child's local scale as it was.
	/// </summary>
	public static void set_parent_preserve_scale(Transform child, Transform parent)
	{
		Vector3 local_scale = child.localScale;
		child.parent = parent;
		child.localScale = local_scale;
	}

	/// <summary>
	/// Destroys every component but the transform and what draws the object (renderers, text
	/// meshes).
	/// </summary>
	public static void destroy_non_visual_components(GameObject game_object)
	{
		foreach (Component component in game_object.GetComponents<Component>())
		{
			if (component is Transform || component is Renderer || component is TextMesh)
			{
				continue;
			}
			Object.Destroy(component);
		}
	}

	public static void destroy_children(GameObject game_object)
	{
		foreach (Transform child in game_object.transform)
		{
			Object.Destroy(child.gameObject);
		}
	}
}
