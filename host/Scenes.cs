// The start's scenes: "Loading" (the loading text that loads "Main") and "Main" (the game's scene), registered with the engine.
using UnityEngine;

namespace Host
{
	public static class Scenes
	{
		public const string LOADING = "Loading";
		public const string MAIN = "Main";

		/// <summary>Registers both scenes; Application.LoadLevel(name) builds them.</summary>
		public static void Register()
		{
			EngineHost.RegisterScene(LOADING, BuildLoading);
			EngineHost.RegisterScene(MAIN, MainScene.Build);
		}

		/// <summary>The first scene: a camera and the Loading component with its text, which loads "Main".</summary>
		public static void BuildLoading()
		{
			GameObject camera = SceneKit.Root("Main Camera", new Vector3(0f, 0f, -10f));
			camera.tag = "MainCamera";
			SceneKit.Add<Camera>(camera);

			GameObject loading = SceneKit.Root("Loading");
			TextMesh text = SceneKit.TextChild(loading, "LoadingText");
			Loading component = SceneKit.Add<Loading>(loading);
			SceneKit.Set(component, "m_loading_text", text);
			SceneKit.Set(component, "m_scene_to_load", MAIN);
		}
	}
}
