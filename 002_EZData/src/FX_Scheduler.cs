/*
 * Spawns copies of a prefab as children of this object, first after a list of set delays and then
 * forever at a fixed interval. Start checks the timings and starts the coroutine only if they are
 * valid. Each due spawn is skipped while the previous copy still exists, so the prefab must remove
 * itself for later spawns to happen.
 */
using UnityEngine;
using System.Collections;

public class FX_Scheduler : MonoBehaviour
{

    [SerializeField] private float[] m_fx_wait_times;
    [SerializeField] private float m_fx_repeat_time;
    [SerializeField] private GameObject m_fx_gameobject;


    void Start()
    {
        for (int i = 0; i < m_fx_wait_times.Length; i++)
        {
            // Only the first wait may be zero or negative, which means spawn at once. For example,
            // {0, 2} with a repeat of 5 spawns at start, again at 2 s if the first copy is gone,
            // then every 5 s.
            if (i != 0 && m_fx_wait_times[i] <= 0)
            {
                Debug.LogError("m_fx_wait_times[" + i + "] <= 0", this);
                return;
            }
        }

        if (m_fx_repeat_time <= 0)
        {
            Debug.LogError("m_fx_wait_times <= 0", this);
            return;
        }

        StartCoroutine(fx_coroutine());
    }


    IEnumerator fx_coroutine()
    {
        GameObject fx_object = null;
        for (int i = 0; i < m_fx_wait_times.Length; i++)
        {
            if (m_fx_wait_times[i] > 0)
            {
                yield return new WaitForSeconds(m_fx_wait_times[i]);
            }

            if (fx_object)
            {
                Debug.Log("The FX Object still exsists, this script only works with AutoDestruct turned on", this);
                continue;
            }

            fx_object = create_fx();
        }

        while (true)
        {
            yield return new WaitForSeconds(m_fx_repeat_time);

            if (fx_object)
            {
                Debug.Log("The FX Object still exsists, this script only works with AutoDestruct turned on", this);
                continue;
            }

            fx_object = create_fx();
        }
    }


    GameObject create_fx()
    {
        GameObject new_fx = GameObject.Instantiate(m_fx_gameobject) as GameObject;
        if (new_fx)
        {
            new_fx.transform.parent = gameObject.transform;
            new_fx.transform.localPosition = Vector3.zero;
        }
        return new_fx;
    }
}
