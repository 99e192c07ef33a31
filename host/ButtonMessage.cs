// Stand-in for NGUI's UIButtonMessage, the scene's inspector wiring of a button: a click calls a method on a target.
using UnityEngine;

namespace Host
{
	public class ButtonMessage : MonoBehaviour
	{
		public GameObject target;
		public string functionName = string.Empty;

		void OnClick()
		{
			if (target != null && !string.IsNullOrEmpty(functionName))
			{
				target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
