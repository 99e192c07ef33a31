using UnityEngine;

/// <summary>
/// Pulses the alpha of the glow material's _Color between m_alpha_min and m_alpha_max.
/// </summary>
public class GlowPulse : MonoBehaviour 
{	
	[SerializeField] private Material m_glow_material = null;

	// How fast to pulse in and out in seconds
	[SerializeField] private float m_pulse_interval = 1.75f; 
	[SerializeField] private float m_alpha_max = 0.5f;
	[SerializeField] private float m_alpha_min = 0f;
	
	private void Start()
	{
		// Something somewhere is causing Android Desire phones to crash
		// Disabling for now.
		// Check here to disable glow for certain devices.
		if(SystemInfo.deviceModel.Contains("Desire") ||
		   SystemInfo.deviceModel.Contains("X10i"))
		{
			Debug.Log("This device does not support Transparent/VertexLit Shaders >>> " + SystemInfo.deviceModel, this);
			// With the renderer disabled, set_glow_alpha skips every update, so Update has no
			// visible effect.
			this.renderer.enabled = false;
		}	
	}

	//Change color of the glow material for a pulse effect
	private void Update()
	{
		// Find a grade to pulse with
		float grade = Mathf.Abs(((Time.time % m_pulse_interval) / m_pulse_interval - 0.5f) * 2);
		
		// Change that grade to alpha
		float alpha = m_alpha_min + (m_alpha_max - m_alpha_min) * grade;

		// Grade is a triangle wave per interval. It is 1 at the start, 0 at the midpoint (0.875 s
		// for 1.75 s) and back to 1, so alpha goes max, min, max.
		set_glow_alpha(alpha);
	}
	
	// Faking OnAwake
	private void OnEnable()
	{
	    if (m_glow_material)
	    {
			this.renderer.material = m_glow_material;
	    }
		else
	    {
			Debug.LogError(this.gameObject.name + " is missing m_glow_material!", this);
	    }
	}

	// Will always disable to clear any possible visible materials
	public void enable_glow(bool enable)
	{
		this.enabled = enable;
		
		// Disabling stops Update, so alpha is zeroed once to leave the glow invisible rather than
		// frozen mid-pulse.
		if (!this.enabled)
		{
			clear_glow();
		}
	}
	
	private void set_glow_alpha(float alpha)
	{
		// Update lighting color material
		if (this.renderer && this.renderer.enabled)
		{
			this.renderer.material.SetColor("_Color", new Color(1f, 1f, 1f, alpha));
		}
	}

	private void clear_glow()
	{
		set_glow_alpha(0f);
	}
}
