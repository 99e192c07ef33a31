/*
 * Measures frame rate while the counter is visible and publishes it through EZData properties.
 * Update adds timeScale/deltaTime each frame. Every FPS_UPDATE_INTERVAL seconds it writes the
 * rounded-up average to FPSCount, picks a color from it, and starts a new interval. Outside debug
 * builds the object is switched off.
 */
using UnityEngine;
using EZData;

//Controls the display of FPS
public class DebugSystem : MonoBehaviour
{
	#region Properties

	private readonly Property<bool> _privateFPSCounterVisibleProperty = new Property<bool>();
	public Property<bool> FPSCounterVisibleProperty{ get{ return _privateFPSCounterVisibleProperty; } }
	public bool FPSCounterVisible
	{
		set { FPSCounterVisibleProperty.SetValue(value); }
		get { return FPSCounterVisibleProperty.GetValue(); }
	}
	private readonly Property<int> _privateFPSCountProperty = new Property<int>();
	public Property<int> FPSCountProperty{ get{ return _privateFPSCountProperty; } }
	public int FPSCount
	{
		set { FPSCountProperty.SetValue(value); }
		get { return FPSCountProperty.GetValue(); }
	}
	private readonly Property<Color> _privateFPSCounterColorProperty = new Property<Color>();
	public Property<Color> FPSCounterColorProperty{ get{ return _privateFPSCounterColorProperty; } }
	public Color FPSCounterColor
	{
		set { FPSCounterColorProperty.SetValue(value); }
		get { return FPSCounterColorProperty.GetValue(); }
	}

	#endregion

	#region Public Variables

	#endregion
	
	#region Private Serialized Fields

	[SerializeField]
	private float FPS_UPDATE_INTERVAL = 0.5f; // How often should the number update

	#endregion
	
	#region Private Variables
	
	private float m_accumulator = 0; // FPS accumulated over the interval
	private int m_frames = 0; // Frames drawn over the interval
	private float m_timeleft; // Left time for current interval
	#endregion

	#region Monobehaviors

	void Start()
	{
		m_timeleft = FPS_UPDATE_INTERVAL;
		FPSCounterVisible = false;
    }

    void Awake()
    {
		// Awake runs before Start, so in release builds the object goes inactive and Start and
		// Update never run.
		gameObject.SetActive(Debug.isDebugBuild);
    }
    
    void Update()
    {
		// While hidden, counting stops and the current interval keeps its partial totals until
		// shown again.
		if (!FPSCounterVisible) return;
		m_timeleft -= Time.deltaTime;
		m_accumulator += Time.timeScale / Time.deltaTime;
		++m_frames;
		
		// Interval ended - update GUI text and start new interval
		if( m_timeleft <= 0.0f )
		{
			// Example: 15 frames summing to 437 average 29.13, which rounds up to 30 and so shows
			// green; 29 would show yellow and 9 red.
			int fps = Mathf.CeilToInt(m_accumulator / m_frames);
			FPSCount = fps;
			if (fps < 10) {
				FPSCounterColor = Color.red;
			} else if (fps < 30) {
				FPSCounterColor = Color.yellow;
			} else {
				FPSCounterColor = Color.green;
			}
			m_timeleft = FPS_UPDATE_INTERVAL;
			m_accumulator = 0.0f;
			m_frames = 0;
		}
    }
	#endregion
}
