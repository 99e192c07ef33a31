using UnityEngine;

public class GenericCallback : MonoBehaviour
{
	/// <summary>
	/// Calling the base version has no effect, so overrides need not call it.
	/// </summary>
	public virtual void call()
	{
		//don't do anything and override with what you need
    }
}
