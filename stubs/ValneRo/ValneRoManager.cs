// Stand-in for the ValneRo ad SDK's manager (ValneRoManager): content is shown then dismissed when online, an error is raised offline.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ValneRo
{
	public class ValneRoManager : MonoBehaviour
	{
		private static ValneRoManager s_instance = null;
		private int m_last_request_id = 0;
		// Requests asked for but not yet displayed; CancelAllPendingRequests drops them.
		private HashSet<int> m_pending = new HashSet<int>();

		public event WillDisplayContentHandler OnWillDisplayContent;
		public event Action<int, DismissType> OnDismissContent;
		public event Action<int, Error> OnErrorContentRequest;
		public event Action<int, Purchase> OnPurchasePresented;
		public event Action<int, Reward> OnRewardGiven;

		public static ValneRoManager instance
		{
			get
			{
				if (s_instance == null)
				{
					GameObject holder = new GameObject("ValneRoManager");
					DontDestroyOnLoad(holder);
					s_instance = holder.AddComponent<ValneRoManager>();
				}
				return s_instance;
			}
		}

		public int ContentRequest(string placement)
		{
			int request_id = ++m_last_request_id;
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				Debug.Log("ValneRo.ContentRequest(" + placement + ") #" + request_id + ": error, offline");
				Error error = new Error();
				error.description = "No internet connection";
				PluginCallbacks.later(() => { if (OnErrorContentRequest != null) OnErrorContentRequest(request_id, error); });
				return request_id;
			}
			Debug.Log("ValneRo.ContentRequest(" + placement + ") #" + request_id + ": shown, then dismissed");
			m_pending.Add(request_id);
			PluginCallbacks.later(() => display_content(request_id));
			return request_id;
		}

		private void display_content(int request_id)
		{
			if (!m_pending.Remove(request_id))
				return;
			if (OnWillDisplayContent != null)
				OnWillDisplayContent(request_id);
			PluginCallbacks.later(() => { if (OnDismissContent != null) OnDismissContent(request_id, DismissType.CloseButton); });
		}

		public void OpenNotification()
		{
			Debug.Log("ValneRo.OpenNotification: no notification");
		}

		public void ProductPurchaseResolutionRequest(PurchaseResolution resolution)
		{
			Debug.Log("ValneRo.ProductPurchaseResolutionRequest(" + resolution + ")");
		}

		public void ProductPurchaseTrackingRequest(Purchase purchase, PurchaseResolution resolution)
		{
			Debug.Log("ValneRo.ProductPurchaseTrackingRequest(" + (purchase == null ? "null" : purchase.productIdentifier + " x" + purchase.quantity) + ", " + resolution + ")");
		}

		public void CancelAllPendingRequests()
		{
			Debug.Log("ValneRo.CancelAllPendingRequests: " + m_pending.Count + " cancelled");
			m_pending.Clear();
		}
	}
}
