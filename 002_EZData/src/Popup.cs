/*
 * Holds inspector settings for a popup object and its expand and freeze phase times.
 */
using UnityEngine;

public class Popup : MonoBehaviour
{
	// Public
	public GameObject m_popup_object;
	public float m_expand_phase_time = 0.25f;
	public float m_freeze_phase_time = 1.0f;
}
