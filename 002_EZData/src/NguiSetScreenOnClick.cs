/*
 * Switches Menus to the screen chosen in the inspector when NGUI sends this object OnClick.
 */
using System;
using UnityEngine;

[Serializable]
public class NguiSetScreenOnClick : MonoBehaviour {

	[SerializeField] private ScreenType m_screen;


	private void OnClick() {
		Menus.set_screen(m_screen, false);
	}
}
