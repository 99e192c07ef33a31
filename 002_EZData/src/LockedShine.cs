/*
 * Swaps in a shine material on enable. Each time its timer passes the interval, it sweeps that
 * material's horizontal texture offset from the initial offset down by one over a span of one
 * second divided by the speed, then snaps it back to the initial offset.
 */
using UnityEngine;
using System.Collections;

public class LockedShine : MonoBehaviour
{
	[SerializeField] private Material m_shine_material = null;
	[SerializeField] private float m_initial_offset = 0.0f;
	[SerializeField] private float m_shine_interval = 5.0f;
	[SerializeField] private float m_shine_speed = 1.0f;
	private float m_shine_timer;

	// Instance variables
	private UnityEngine.Renderer m_renderer;

	private void Awake()
	{
		m_renderer = renderer;
	}

	private void OnEnable()
	{
		if (m_shine_material)
		{
			m_renderer.material = m_shine_material;		
		}
		else
		{
			Debug.LogError(gameObject + " is missing m_shine_material!", this);
		}
	}

	void Update()
	{
		if (m_shine_timer > m_shine_interval)
		{
			m_shine_timer = 0.0f;
			StartCoroutine(shine_coroutine());
		} 
		else
		{
			m_shine_timer += Time.deltaTime;
		}
	}

	private IEnumerator shine_coroutine()
	{
		float timer = 0.0f;
		while(timer < 1.0f)
		{
			// At speed 2 the timer reaches 1 in about half a second, so the offset ends near the
			// initial offset minus one.
			timer += Time.deltaTime * m_shine_speed;

			if (m_renderer && m_renderer.enabled)
			{
				Vector2 offset = m_renderer.material.mainTextureOffset;
				offset.x = m_initial_offset - timer;
				m_renderer.material.mainTextureOffset = offset;
			}
			
			yield return new WaitForEndOfFrame();
		}

		Vector2 final_offset = m_renderer.material.mainTextureOffset;
		final_offset.x = m_initial_offset;
		m_renderer.material.mainTextureOffset = final_offset;
	}
}
