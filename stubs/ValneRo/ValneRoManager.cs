// Stand-in for the ValneRo ad SDK's manager (ValneRoManager): content is shown then, a few seconds later, dismissed when online (with a reward if one is set), an error is raised offline or with no fill.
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
		// The network's side, set by the start's `ads` command or a test: no ad to fill requests, and the reward of the next content shown.
		private static bool s_no_fill = false;
		private static Reward s_next_reward = null;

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

		public static void set_no_fill(bool no_fill)
		{
			s_no_fill = no_fill;
		}

		public static void give_reward_with_next_content(string name, int quantity)
		{
			s_next_reward = new Reward();
			s_next_reward.name = name;
			s_next_reward.quantity = quantity;
		}

		public int ContentRequest(string placement)
		{
			int request_id = ++m_last_request_id;
			bool offline = Application.internetReachability == NetworkReachability.NotReachable;
			if (offline || s_no_fill)
			{
				Debug.Log("ValneRo.ContentRequest(" + placement + ") #" + request_id + ": error, " + (offline ? "offline" : "no fill"));
				Error error = new Error();
				error.description = offline ? "No internet connection" : "No content available";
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
			Reward reward = s_next_reward;
			s_next_reward = null;
			if (reward != null)
			{
				Debug.Log("ValneRo content #" + request_id + ": reward " + reward.quantity + " " + reward.name);
				if (OnRewardGiven != null)
					OnRewardGiven(request_id, reward);
			}
			PluginCallbacks.after(PluginCallbacks.AD_SECONDS, () => { if (OnDismissContent != null) OnDismissContent(request_id, DismissType.CloseButton); });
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
