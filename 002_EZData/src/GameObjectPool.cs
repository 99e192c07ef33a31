/*
 * Keeps a stack of inactive instances of one prefab for reuse. init creates the first batch,
 * inactive and under the given parent. get_object pops and activates one, or instantiates a new
 * one when the stack is empty. return_object deactivates an item, puts it back under the parent
 * and pushes it. Only idle objects are held, so destroy_all_objects and repopulate leave
 * checked-out objects alone. A lock serializes access to the stack.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameObjectPool : MonoBehaviour
{
	private Stack<GameObject> m_pool = null;
	private readonly object m_pool_lock = new object();
	private int m_initial_count = 0;
	private GameObject m_prefab = null;
	private Transform m_parent = null;

	public void init(int initial_capacity, int initial_count, GameObject prefab, Transform parent)
	{
		m_pool = new Stack<GameObject>(initial_capacity);
		m_initial_count = initial_count;
		m_prefab = prefab;
		m_parent = parent;

		for(int i = 0; i < initial_count; ++i)
		{
			GameObject new_object = (GameObject)Instantiate(prefab);
			new_object.SetActive(false);

			if(parent != null)
			{
				new_object.transform.parent = parent;
			}

			m_pool.Push(new_object);
		}
	}
	
	public void init(int initial_capacity, int initial_count, Component prefab, Transform parent)
	{
		init(initial_capacity,initial_count,prefab.gameObject,parent);
	}
	
	public void repopulate(GameObject prefab)
	{
		m_prefab = prefab;
		
		destroy_all_objects();
		
		for(int i = 0; i < m_initial_count; ++i)
		{
			GameObject new_object = (GameObject)Instantiate(prefab);
			new_object.gameObject.SetActive(false);
			
			if(m_parent != null)
			{
				new_object.transform.parent = m_parent;
			}
			
			m_pool.Push(new_object);
		}
	}
	
	public void repopulate(Component prefab)
	{
		repopulate(prefab.gameObject);
	}

	public GameObject get_prefab()
	{
		return m_prefab;
	}

	/// <summary>
	/// Matches by name: either the prefab's own name or that name with Unity's "(Clone)" suffix, so
	/// a renamed instance does not match.
	/// </summary>
	public bool is_object_prefab_instance(GameObject item)
	{
		if(item.name == m_prefab.name)
		{
			return true;
		}

		if(item.name == (m_prefab.name + "(Clone)"))
		{
			return true;
		}

		return false;
	}
	
	public bool is_object_prefab_instance(Component item)
	{
		return is_object_prefab_instance(item.gameObject);
	}

	public GameObject get_object()
	{
		lock(m_pool_lock)
		{
			if(m_pool.Count == 0)
			{
				// Overflow instances are not parented and keep the prefab's own active state.
				return (GameObject)Instantiate(m_prefab);
			}

			GameObject new_object = m_pool.Pop();
			new_object.SetActive(true);

			return new_object;
		}
	}
	
	public T get_component<T>() where T : Component
	{
		return get_object().GetComponent<T>();
	}

	public void return_object(GameObject item)
	{
		if(item == null)
		{
			Debug.LogWarning("cannot return null object to pool", this);
			return;
		}

		lock(m_pool_lock)
		{
			// Contains scans the whole stack; returning the same item a second time is only
			// logged.
			if(!m_pool.Contains(item))
			{
				item.SetActive(false);

				if(m_parent != null)
				{
					item.transform.parent = m_parent;
				}

				m_pool.Push(item);
			}
			else
			{
				Debug.LogWarning("pool already contains item " + item.ToString(), this);
			}
		}
	}

	public void return_object(Component item)
	{
		return_object(item.gameObject);
	}

	public int get_count()
	{
		lock(m_pool_lock)
		{
			return m_pool.Count;
		}
	}

	public void destroy_all_objects()
	{
		lock(m_pool_lock)
		{
			// Stops at the first null on top; Destroy takes effect at the end of the frame.
			while(m_pool.Count > 0 && m_pool.Peek() != null)
			{
				Destroy(m_pool.Pop());
			}
		}
	}
}
