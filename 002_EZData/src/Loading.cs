using System.Collections;
using UnityEngine;

public class Loading : MonoBehaviour
{
	private const string LOADING_TEXT = "Loading";
	private const string LOADING_TEXT_APPENDIX = ".";

	[SerializeField] private TextMesh m_loading_text = null;
	[SerializeField] private string m_scene_to_load = "Main";

	private void Awake()
	{

	}

	private void Start()
	{
		// Remove the shadow from the loading text so that we can see it.
		if (m_loading_text != null && m_loading_text.renderer != null && m_loading_text.renderer.material != null)
		{
			m_loading_text.renderer.material.color = UnityEngine.Color.black;
		}
		// This line runs even when the text is unassigned, so the field must be set.
		m_loading_text.text = LOADING_TEXT;

		// Load the main screen.
		StartCoroutine(load_scene_coroutine());
	}

	/// <summary>
	/// Adds one dot every 0.1 s, three times, so "Loading" becomes "Loading..." after about 0.3 s
	/// before the scene loads.
	/// </summary>
	private IEnumerator load_scene_coroutine()
	{
		// Loading text append sequence.
		for (int i = 0; i < 3; ++i)
		{
			yield return new UnityEngine.WaitForSeconds(0.1f);
			m_loading_text.text += LOADING_TEXT_APPENDIX;
		}

		Application.LoadLevel(m_scene_to_load);
		yield break;
	}
}
