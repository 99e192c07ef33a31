// Stand-in for the EZData data-binding plug-in (not in the repo): a list of item contexts raising the project's item delegates.
using System.Collections.Generic;

namespace EZData
{
	public class Collection<T> where T : Context
	{
		public event ItemInsertDelegate OnItemInsert;
		public event ItemRemoveDelegate OnItemRemove;
		public event ItemsClearDelegate OnItemsClear;

		private readonly List<T> m_items = new List<T>();

		public Collection(bool autoSelect)
		{
		}

		public int Count { get { return m_items.Count; } }

		public T GetItem(int index)
		{
			return m_items[index];
		}

		public void Add(T item)
		{
			Insert(m_items.Count, item);
		}

		public void Insert(int position, T item)
		{
			m_items.Insert(position, item);
			if (OnItemInsert != null) { OnItemInsert(position, item); }
		}

		public void Remove(int position)
		{
			m_items.RemoveAt(position);
			if (OnItemRemove != null) { OnItemRemove(position); }
		}

		public void Clear()
		{
			m_items.Clear();
			if (OnItemsClear != null) { OnItemsClear(); }
		}
	}
}
