using UnityEngine;

public class RenleRiaStarter : MonoBehaviour {

	void Awake()
	{
		// The app ID is set before the manager component is added.
		RenleRia.Manager.AppId = AppIDs.CrossPromoID;
		gameObject.AddComponent<RenleRiaManagerComponent>();
	}
}
