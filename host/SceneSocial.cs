// The start's part of the Main scene for the social screen: the rows its NGUI tables show for SocialScreen's lists.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
	/// <summary>
	/// Stand-in for the scene's list binding of one table: one row per item of a SocialScreen collection, made when the
	/// game adds the item and dropped when it removes it. A row is named after the item's Name; it carries the item as
	/// its data context, an OnClick binding to the item's activate command and, for friends, the portrait binding.
	/// </summary>
	public class SocialRows : MonoBehaviour
	{
		public bool with_picture = true;
		public Vector3 row_size = Vector3.one;

		public void Bind(object collection)
		{
			EventInfo insert = collection.GetType().GetEvent("OnItemInsert");
			insert.AddEventHandler(collection, (EZData.ItemInsertDelegate)on_insert);
			collection.GetType().GetEvent("OnItemRemove").AddEventHandler(collection, (EZData.ItemRemoveDelegate)on_remove);
			collection.GetType().GetEvent("OnItemsClear").AddEventHandler(collection, (EZData.ItemsClearDelegate)on_clear);
		}

		List<Transform> Rows()
		{
			return GetComponent<UITable>().children;
		}

		void on_insert(int position, EZData.Context item)
		{
			if (this == null) return;
			EZData.Property name = item.FindProperty("Name");
			GameObject row = Child(gameObject, name != null ? Convert.ToString(name.GetValueObject()) : "Row");
			row.transform.localScale = row_size;
			Add<UISprite>(row);
			Box(row, new Vector3(1f, 1f, 0.01f));
			Add<SocialRow>(row).Set(item);
			Add<NguiOnClickBinding>(row).Path = "activate";
			if (with_picture)
			{
				GameObject picture = Child(row, "Picture");
				Add<UITexture>(picture);
				Add<NguiFacebookPortraitBinding>(picture).Path = "UserId";
			}
			// Rows after the insert position move behind the new one, so the table shows the collection's order.
			List<Transform> rows = Rows();
			for (int i = position; i < rows.Count - 1; i++)
			{
				rows[i].parent = null;
				rows[i].parent = transform;
			}
			GetComponent<UITable>().Reposition();
		}

		void on_remove(int position)
		{
			if (this == null) return;
			List<Transform> rows = Rows();
			if (position < rows.Count) Drop(rows[position].gameObject);
			GetComponent<UITable>().Reposition();
		}

		void on_clear()
		{
			if (this == null) return;
			foreach (Transform row in Rows()) Drop(row.gameObject);
		}

		static void Drop(GameObject row)
		{
			row.SetActive(false);
			Destroy(row);
		}
	}

	/// <summary>A row's data context (the list item), and what its labels and toggles show, for `show`.</summary>
	public class SocialRow : NguiDataContext
	{
		public string user = string.Empty;
		public string shows = string.Empty;

		public void Set(EZData.Context item)
		{
			_context = item;
			LateUpdate();
		}

		void LateUpdate()
		{
			user = string.Empty;
			List<string> parts = new List<string>();
			foreach (PropertyInfo p in _context.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!p.Name.EndsWith("Property") || !typeof(EZData.Property).IsAssignableFrom(p.PropertyType)) continue;
				string name = p.Name.Substring(0, p.Name.Length - "Property".Length);
				object value = ((EZData.Property)p.GetValue(_context)).GetValueObject();
				if (name == "Name" || name == "UserId") user = name == "Name" ? value + user : user + " (" + value + ")";
				else parts.Add(name + "=" + value);
			}
			shows = string.Join(" ", parts);
		}
	}

	public static class SceneSocial
	{
		/// <summary>The tables' row lists: gifts and invites in rows of 3, the leaderboard one a row, and the inbox.</summary>
		public static void BuildLists(SocialScreen social)
		{
			Transform signed_in = social.transform.Find("SignedIn");
			Rows(signed_in.Find("GiftingMode/GiftScrollList/Table").gameObject, 3, new Vector3(150f, 80f, 1f), social.GiftComponents, true);
			Rows(signed_in.Find("InviteMode/InviteScrollList/Table").gameObject, 3, new Vector3(150f, 80f, 1f), social.InviteComponents, true);
			Rows(signed_in.Find("LeaderboardMode/LeaderboardScrollList/Table").gameObject, 1, new Vector3(500f, 80f, 1f), social.LeaderboardComponents, true);
			Rows(Child(Child(signed_in.Find("InboxMode").gameObject, "InboxList"), "Table"), 1, new Vector3(500f, 80f, 1f), social.InboxComponents, false);
			// The leaderboard's clip (5 rows of 80) has its top-left corner at the table's origin: at the top of the
			// list the panel stays where it is, as the screen's jump buttons expect.
			signed_in.Find("LeaderboardMode/LeaderboardScrollList").GetComponent<UIPanel>().clipRange = new Vector4(300f, -200f, 600f, 400f);
		}

		static void Rows(GameObject table, int columns, Vector3 row_size, object collection, bool with_picture)
		{
			UITable ui_table = table.GetComponent<UITable>() ?? Add<UITable>(table);
			ui_table.columns = columns;
			SocialRows rows = Add<SocialRows>(table);
			rows.row_size = row_size;
			rows.with_picture = with_picture;
			rows.Bind(collection);
		}
	}
}
