/*
 * Runs the coin-pusher play field. It fills the machine with gold coins and tracks every gold
 * coin, special coin and extra it creates in separate lists. Those lists are saved to PlayerPrefs
 * on pause or quit so the next start can rebuild the field. start_spawner takes a platform path
 * that either rebuilds the saved field or lays a fresh grid, then restores the shake-point total,
 * whose static setter derives ShakeLevel and the bar colour through update_shake_level. Shakes,
 * earthquakes, coin showers, giant-coin drops and special-coin conversions push rigidbodies found
 * through these lists and jiggle the camera transform captured by awake_spawner, so awake_spawner
 * must run before any of them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// This class handles all of the responsibilities for the things in the machine
/// </summary>
public class Spawner : MonoBehaviour
{
    //////////////////////////////////
    // Public Members
    //////////////////////////////////

    // Events
    public static event System.Action<Coin.Type, SpecialCoinSpawnType> on_special_coin_spawned_event = null;
    /// <summary>
    /// Raised with the total as it was before the change; listeners read the new total from
    /// CurrentShakePoints.
    /// </summary>
    public static event System.Action<int, ShakePointsTransactionType, string> on_shake_points_changed_event = null;
    /// <summary>
    /// Raised with the current ShakeLevel when attempt_shake finds too few points for even a
    /// level-1 shake.
    /// </summary>
    public static event System.Action<int, ShakePointsTransactionType> on_shake_attempt_failed_event = null;
    /// <summary>
    /// Raised only when update_shake_level lands on a different level than the one held before.
    /// </summary>
    public static event System.Action<int> on_shake_level_changed_event = null;

    /// <summary>
    /// Tags each shake-point change so listeners of on_shake_points_changed_event can tell earning
    /// from spending.
    /// </summary>
    public enum ShakePointsTransactionType
    {
        GutterCoin,     // Screen payout for coins landing in gutters
        GutterPrize,    // Screen payout for prizes landing in gutters
        DebugCheat,     // Cheat for testing purposes
        ShakeButtonPress,   // Spend shake points to shake manually via button
        ShakeDevice    // Spend shake points to shake auto via device
    };

    /// <summary>
    /// Passed unchanged to on_special_coin_spawned_event by convert_coin_to_special.
    /// perform_level_bonus_silver_coin uses LevelReward, silver_coin_collection_bonus uses
    /// SilverCoinPrizeLineBonus, and every other conversion defaults to Normal.
    /// </summary>
    public enum SpecialCoinSpawnType
    {
        Normal,
        LevelReward,
        SilverCoinPrizeLineBonus,
        DebugCheat
    }

    //////////////////////////////////
    // Editor Values
    //////////////////////////////////

    // Prefabs
    [SerializeField]
    private GameObject PREFAB_GOLD_COIN = null;
    /// <summary>
    /// Coins made from this prefab are filed in m_gold_coins_using_box_in_game. remove_coin later
    /// finds them there by looking for a BoxCollider, so the prefab and the list choice have to
    /// agree.
    /// </summary>
    [SerializeField]
    private GameObject PREFAB_GOLD_COIN_W_BOX = null;
    /// <summary>
    /// Used only by spawn_coin on Android and iPhone when a sparkling coin is asked for; such coins
    /// are filed with the box coins.
    /// </summary>
    [SerializeField]
    private GameObject PREFAB_SPARKLING_GOLD_COIN_W_BOX = null;
    /// <summary>
    /// Indexed by the prefab index of a Coin.Type, so its order must match Coin.type_to_index and
    /// the type indexes stored in PlayerPrefs.
    /// </summary>
    [SerializeField]
    public GameObject[] PREFAB_SPECIAL_COINS = null;

    // Transforms
    [SerializeField]
    private Transform TRANS_GIANT_COIN_SPAWN = null;
    [SerializeField]
    private Transform TRANS_MACHINE = null;
    /// <summary>
    /// Origin of the fresh starting grids and of coin showers; its rotation is reused for most
    /// coins this class spawns.
    /// </summary>
    [SerializeField]
    private Transform TRANS_COIN_SPAWN = null;

    // Textures
    [SerializeField]
    private Texture[] TEXTURE_SHAKE_BAR_LVL = null;
    [SerializeField]
    private Texture[] TEXTURE_SHAKE_BOTTOM_LVL = null;

    /// <summary>
    /// Its physic material is cached in Awake, and setup_gold_coin_friction later rewrites that
    /// material's dynamic friction.
    /// </summary>
    [SerializeField]
    private BoxCollider COLLIDER_FLOOR = null;

    /// <summary>
    /// configure_coin_material puts this material on the gold coin prefabs on iPad and in the
    /// editor; m_default_coin_material is used on the other platforms.
    /// </summary>
    [SerializeField]
    private Material m_shiny_coin_material = null;
    [SerializeField]
    private Material m_default_coin_material = null;

    /// <summary>
    /// apply_shake gives raised objects m_flat_multiplier times the force when fewer than this many
    /// coins sit above FLAT_COIN_THRESHOLD.
    /// </summary>
    [SerializeField]
    private int m_max_non_flat = 3;
    [SerializeField]
    private float m_flat_multiplier = 1.2f;

    /// <summary>
    /// Multiplier for special coins' scale as they are created or loaded. Loaded coins scale only
    /// in x and y, and Giant coins loaded from prefs keep their prefab scale.
    /// </summary>
    [SerializeField]
    public PlatformFloat SPECIAL_COIN_SCALE_MODIFIER = null;

    // Special coin types that can be spawned via shake meter or level-up rewards (under normal circumstances)
    [SerializeField]
    private List<Coin.Type> m_spawnable_base_special_coin_types = new List<Coin.Type>();

    /// <summary>
    /// Appended to m_spawnable_base_special_coin_types in Awake on iPad; the non-iPad list below is
    /// appended on every other platform.
    /// </summary>
    [SerializeField]
    private List<Coin.Type> m_spawnable_special_coin_types_ipad_only = new List<Coin.Type>();

    [SerializeField]
    private List<Coin.Type> m_spawnable_special_coin_types_non_ipad_only = new List<Coin.Type>();

    /// <summary>
    /// load_extras compares each saved extra's type name against type_name here to pick the prefab
    /// to instantiate.
    /// </summary>
    [SerializeField]
    private List<Extra.Prefab> m_extra_prefabs = new List<Extra.Prefab>();

    //////////////////////////////////
    // Private Members
    //////////////////////////////////

    private const float FINAL_SPECIAL_COIN_SCALE = 1.2597f;

    /// <summary>
    /// Must equal the length of m_gift_coin_effect_coin_offsets, because apply_gift_coin_effect
    /// reads one offset per gift coin.
    /// </summary>
    private const int NUM_OF_COINS_PER_GIFT_COIN_EFFECT = 4;
    private const int MIN_NUM_SILVER_COINS_PER_GIFT_COIN_EFFECT = 2;

    /// <summary>
    /// Upper clamp for shake points. It sits just above the level-3 cost of 955, so a full bar can
    /// pay for the biggest shake.
    /// </summary>
    private const int MAX_SHAKE_POINTS = 960;

    /// <summary>
    /// Box used by destroy_if_out_of_bounds to discard loaded objects whose saved position lies
    /// outside the machine.
    /// </summary>
    private const float LOAD_MIN_X = -1.3f;
    private const float LOAD_MAX_X = 1.3f;
    private const float LOAD_MIN_Y = -1.1f;
    private const float LOAD_MAX_Y = 1.5f;
    private const float LOAD_MIN_Z = -4.5f;
    private const float LOAD_MAX_Z = 1.6f;

    /// <summary>
    /// Objects whose y is below this count as lying flat, both for the flat-coin count and for
    /// choosing the force zone in apply_shake.
    /// </summary>
    private const float FLAT_COIN_THRESHOLD = 0.09f;

    private const float DISTANCE_BETWEEN_COIN_SPAWNS_ANDROID = 0.33f;
    private const float DISTANCE_BETWEEN_COIN_SPAWNS_IPHONE = 0.33f;
    private const float DISTANCE_BETWEEN_COIN_SPAWNS_IPAD = 0.31f;

    /// <summary>
    /// perform_level_bonus_silver_coin converts this many coins, and only the first
    /// NUM_OF_SPARKLE_SILVER_COINS_FROM_LEVEL_BONUS of them play the creation sound.
    /// </summary>
    private const int NUM_OF_SILVER_COINS_SPAWNED_FROM_LEVEL_BONUS = 7;
    private const int NUM_OF_SPARKLE_SILVER_COINS_FROM_LEVEL_BONUS = 3;

    /// <summary>
    /// PlayerPrefs keys for the shake-point total and for the number of saved extras. The other
    /// save keys are built inline from a prefix plus a running index.
    /// </summary>
    private const string CURRENT_SHAKE_POINTS_PREF = "shake_points";
    private const string NUM_EXTRAS_SAVED_PREF = "num_extras_saved";

    /// <summary>
    /// Set by awake_spawner to this object's own transform. Shakes and earthquakes rotate it and
    /// then restore STARTING_CAMERA_ANGLES.
    /// </summary>
    private Transform TRANS_CAMERA = null;

    private Vector3 STARTING_CAMERA_ANGLES = Vector3.zero;

    /// <summary>
    /// One x/z offset per gift coin, added to TRANS_GIANT_COIN_SPAWN's position. The vector's y is
    /// applied to z, and the height is left unchanged.
    /// </summary>
    private Vector2[] m_gift_coin_effect_coin_offsets = new Vector2[] { new Vector2(-1.0f, 0.55f),
																		new Vector2(-0.35f, 0.10f),
																		new Vector2(0.35f, 0.10f),
																		new Vector2(1.0f, 0.55f) };

    /// <summary>
    /// Offsets for coins bonused from the giant coin. Index 2 is the centre slot (x 0), used when
    /// only one coin spawns.
    /// </summary>
    private Vector2[] bonus_coins_from_giant_coin_Offsets = new Vector2[] { new Vector2(-0.45f, 0.10f),
																		  new Vector2(0.45f, 0.10f),
																		  new Vector2(0.0f, 0.10f) };

    /// <summary>
    /// Earthquake velocities. The platform start routines overwrite some of them, and do_earthquake
    /// copies the fourth-generation value into EARTH_QUAKE_VELOCITY on newer iPhones.
    /// </summary>
    private Vector3 FOURTH_GEN_EARTH_QUAKE_VELOCITY = new Vector3(0.0f, 1.2f, -1.08f);
    private Vector3 EARTH_QUAKE_VELOCITY = new Vector3(0.0f, 1.18f, -1.04f);
    private Vector3 EARTH_QUAKE_VELOCITY_FLOOR = new Vector3(0.0f, 1.1f, -0.85f);
    private Vector3 EARTH_QUAKE_VELOCITY_TOP_LAYERS = new Vector3(0.0f, 1.5f, -1.3f);

    /// <summary>
    /// Only objects with z above MIN_Z_FOR_QUAKE are pushed by an earthquake, and each push waits
    /// longer the further the object's z lies below MAX_Z_FOR_QUAKE.
    /// </summary>
    private float MIN_Z_FOR_QUAKE = -2.1f;
    private float MAX_Z_FOR_QUAKE = 0.3f;

    /// <summary>
    /// Coin shower grid: COINS_PER_SHOWER_ROW rows along z, set per platform at start, by
    /// COIN_ROWS_PER_SHOWER columns along x.
    /// </summary>
    private int COIN_ROWS_PER_SHOWER = 3;
    private int COINS_PER_SHOWER_ROW = 4;

    /// <summary>
    /// Scratch count, filled at the start of each shake effect and cleared once that shake's forces
    /// have been applied.
    /// </summary>
    private int m_flat_coins;

    /// <summary>
    /// Parallel arrays. The first bracket whose threshold exceeds the coin total picks the coin and
    /// floor friction at the same index, and m_friction_level remembers the bracket last applied.
    /// </summary>
    private int[] m_friction_levels = new int[] { 60, 75, 80, 85, 1000 };
    private float[] m_friction_values = new float[] { 0.35f, 0.3f, 0.2f, 0.15f, 0.05f };
    private float[] m_floor_friction_values = new float[] { 0.25f, 0.2f, 0.15f, 0.10f, 0.05f };
    private int m_friction_level;

    /// <summary>
    /// Set for the length of an earthquake; do_shake_coroutine gives up without spending points
    /// while it is set.
    /// </summary>
    private bool m_earthquake_in_progress;

    /// <summary>
    /// True while a deferred shake-point save is waiting, so further deferred adds do not start a
    /// second wait.
    /// </summary>
    private bool m_updating_shake_coins_pref;

    /// <summary>
    /// Serves both as the level thresholds in update_shake_level and as the price of a shake at
    /// each level; index 0 costs nothing.
    /// </summary>
    private static int[] s_cost_to_shake = new int[] { 0, 325, 645, 955 };

    /// <summary>
    /// Indexed by ShakeLevel, 0 to 3, to set ShakeBarColor.
    /// </summary>
    private static readonly Color[] SHAKE_BAR_COLORS = new Color[] {
        new Color(0.318f, 0.592f, 0.800f),
        new Color(0.227f, 0.753f, 0.203f),
        new Color(1.000f, 1.000f, 0.000f),
        new Color(0.870f, 0.137f, 0.027f)
    };


    // Did shake get stopped due to some special reason like trinket exhange animation
    private bool shake_is_disabled = false;

    /// <summary>
    /// Tracked objects. An entry may be a destroyed object until remove_coin drops it, so most
    /// loops over these lists test for null.
    /// </summary>
    private List<GameObject> m_gold_coins_in_game = new List<GameObject>();
    private List<GameObject> m_gold_coins_using_box_in_game = new List<GameObject>();
    private List<GameObject> m_special_coins_in_game = new List<GameObject>();
    private List<GameObject> m_extras_in_game = new List<GameObject>();

    /// <summary>
    /// Cached floor material whose dynamicFriction setup_gold_coin_friction rewrites as the coin
    /// count changes.
    /// </summary>
    private PhysicMaterial m_collider_floor_physic_material;

    /// <summary>
    /// Set by the load routines and checked by the save routines. This stops a save that runs
    /// before loading from overwriting the stored coins and extras with zero counts.
    /// </summary>
    private bool m_loaded_special_coins;
    private bool m_loaded_extras;

    /// <summary>
    /// Set only by load_all_coins; save_all_coins refuses to write until it is true.
    /// </summary>
    private bool loaded_data;

    /// <summary>
    /// Static bindable properties, so the values are shared by every Spawner and can be read by UI
    /// without a Spawner reference.
    /// </summary>
    private static readonly EZData.Property<int> _privateCurrentShakePointsProperty = new EZData.Property<int>();
    public static EZData.Property<int> CurrentShakePointsProperty {
        get { return _privateCurrentShakePointsProperty; }
    }
    public static int CurrentShakePoints {
        get { return CurrentShakePointsProperty.GetValue(); }
        // update_shake_level runs before the points are stored, so ShakeLevel and ShakeBarColor
        // change before CurrentShakePointsProperty does.
        private set { update_shake_level(value);  CurrentShakePointsProperty.SetValue(value); }
    }

    private static readonly EZData.Property<int> _privateShakeLevelProperty = new EZData.Property<int>();
    public static EZData.Property<int> ShakeLevelProperty {
        get { return _privateShakeLevelProperty; }
    }
    public static int ShakeLevel {
        get { return ShakeLevelProperty.GetValue(); }
        private set { ShakeLevelProperty.SetValue(value); }
    }

    private static readonly EZData.Property<Color> _privateShakeBarColorProperty = new EZData.Property<Color>();
    public static EZData.Property<Color> ShakeBarColorProperty {
        get { return _privateShakeBarColorProperty; }
    }
    public static Color ShakeBarColor {
        get { return ShakeBarColorProperty.GetValue(); }
        private set { ShakeBarColorProperty.SetValue(value); }
    }


    //////////////////////////////////
    // Inherited from MonoBehaviour
    // (Public)
    //////////////////////////////////

    private void Awake()
    {
        // Registers this instance in State, which other scripts in the document use to reach it.
        State.s_spawner_script = this;

        // Saving hangs off these two session events; see save.
        SessionManager.on_application_pause_event += on_application_pause;
        SessionManager.on_application_quit_event += on_application_quit;

        // After this step m_spawnable_base_special_coin_types holds the shared types plus the ones
        // for the running platform, and every later random special-coin pick draws from it.
        if (Platforms.platform == Platform.IPad)
        {
            m_spawnable_base_special_coin_types.AddRange(m_spawnable_special_coin_types_ipad_only);
        }
        else
        {
            m_spawnable_base_special_coin_types.AddRange(m_spawnable_special_coin_types_non_ipad_only);
        }

        m_collider_floor_physic_material = COLLIDER_FLOOR.material;

        // Runs in Awake, so the prefabs carry the chosen material before start_spawner
        // instantiates any coin.
        configure_coin_material(Platforms.platform);
    }

    /// <summary>
    /// The Conditional attribute removes every call to this method unless UNITY_EDITOR is defined.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    private void validity_checks()
    {
        if (PREFAB_GOLD_COIN == null)
        {
            Debug.LogError("PREFAB_GOLD_COIN not hooked up.", this);
        }
        if (PREFAB_GOLD_COIN_W_BOX == null)
        {
            Debug.LogError("PREFAB_GOLD_COIN_W_BOX not hooked up.", this);
        }
        if (PREFAB_SPARKLING_GOLD_COIN_W_BOX == null)
        {
            Debug.LogError("PREFAB_SPARKLING_GOLD_COIN_W_BOX not hooked up.", this);
        }
        if (PREFAB_SPECIAL_COINS.Length == 0)
        {
            Debug.LogError("PREFAB_SPECIAL_COINS is empty.", this);
        }
        foreach (GameObject o in PREFAB_SPECIAL_COINS)
        {
            if (o == null)
            {
                Debug.LogError("PREFAB_SPECIAL_COINS[" + o.ToString() + "] is null.", this);
            }
        }
        if (TRANS_GIANT_COIN_SPAWN == null)
        {
            Debug.LogError("TRANS_GIANT_COIN_SPAWN not hooked up.", this);
        }
        if (TRANS_CAMERA == null)
        {
            Debug.LogError("TRANS_CAMERA not hooked up.", this);
        }
        if (TRANS_MACHINE == null)
        {
            Debug.LogError("TRANS_MACHINE not hooked up.", this);
        }
        if (TRANS_COIN_SPAWN == null)
        {
            Debug.LogError("TRANS_COIN_SPAWN not hooked up.", this);
        }
        if (TEXTURE_SHAKE_BAR_LVL.Length == 0)
        {
            Debug.LogError("TEXTURE_SHAKE_BAR_LVL is empty.", this);
        }
        foreach (Texture tex in TEXTURE_SHAKE_BAR_LVL)
        {
            if (tex == null)
            {
                Debug.LogError("TEXTURE_SHAKE_BAR_LVL[" + tex.ToString() + "] is null.", this);
            }
        }
        if (TEXTURE_SHAKE_BOTTOM_LVL.Length == 0)
        {
            Debug.LogError("TEXTURE_SHAKE_BOTTOM_LVL is empty.", this);
        }
        foreach (Texture tex in TEXTURE_SHAKE_BOTTOM_LVL)
        {
            if (tex == null)
            {
                Debug.LogError("TEXTURE_SHAKE_BOTTOM_LVL[" + tex.ToString() + "] is null.", this);
            }
        }
        if (COLLIDER_FLOOR == null)
        {
            Debug.LogError("COLLIDER_FLOOR not hooked up.", this);
        }
        // apply_gift_coin_effect reads one offset per gift coin, so this check compares the array
        // against the coin count it serves.
        if (m_gift_coin_effect_coin_offsets.Length != NUM_OF_COINS_PER_GIFT_COIN_EFFECT)
        {
            Debug.LogError("m_gift_coin_effect_coin_offsets.Length != NUM_OF_COINS_PER_GIFT_COIN_EFFECT", this);
        }
        if (m_spawnable_base_special_coin_types.Count == 0)
        {
            Debug.LogError("m_spawnable_base_special_coin_types is empty", this);
        }
    }

    /// <summary>
    /// Uses the shiny material on iPad or in the editor and the default one elsewhere. When the
    /// chosen material is not assigned, the prefabs are left as they are.
    /// </summary>
    private void configure_coin_material(Platform platform)
    {
        Material material_to_use = null;
        if (platform == Platform.IPad || Application.isEditor)
        {
            if (m_shiny_coin_material == null)
            {
                return;
            }

            material_to_use = m_shiny_coin_material;
        }
        else 
        {
            if (m_default_coin_material == null)
            {
                return;
            }

            material_to_use = m_default_coin_material;
        }
        
        // Set on the prefabs rather than on instances, so every coin instantiated from them
        // afterwards uses the chosen material.
        PREFAB_GOLD_COIN.renderer.material = material_to_use;
        PREFAB_GOLD_COIN_W_BOX.renderer.material = material_to_use;
        PREFAB_SPARKLING_GOLD_COIN_W_BOX.renderer.material = material_to_use;
    }

    //////////////////////////////////
    // Public Methods
    //////////////////////////////////

    public void awake_spawner()
    {
        // TRANS_CAMERA is this object's transform. It must be set before any shake or earthquake
        // runs, because those rotate it without a null check.
        TRANS_CAMERA = transform;
        // Shakes and earthquakes put the camera back to these angles after their jiggles.
        STARTING_CAMERA_ANGLES = TRANS_CAMERA.eulerAngles;
    }

    /// <summary>
    /// Builds the field for the platform, loads trinkets, then restores shake points. Assigning the
    /// total through the setter also derives the shake level and bar colour, with 0 points and
    /// level 0 when nothing is stored.
    /// </summary>
    public void start_spawner()
    {
        if (Platforms.platform == Platform.Android)
        {
            start_android();
        }
        else if (Platforms.platform == Platform.IPad)
        {
            start_ipad();
        }
        else if (Platforms.platform == Platform.IPhone)
        {
            start_iphone();
        }
        else
        {
            Debug.LogError("Could not find platform.", this);
        }

        // Trinkets are loaded here, outside the platform coroutines, so on iPhone and Android they
        // can be in place before the coroutine's delayed steps finish.
        State.s_collections_manager_script.load_trinkets_in_game();

        CurrentShakePoints = PlayerPrefs.GetInt(CURRENT_SHAKE_POINTS_PREF, 0);
    }

    private void start_iphone()
    {
        StartCoroutine(start_iphone_coroutine());
    }

    /// <summary>
    /// Overrides iPhone tuning, then either rebuilds the whole saved field (device_generation above
    /// 2) or lays a fresh grid and restores only special coins and extras. save uses the same
    /// generation cut-off, so the two must change together.
    /// </summary>
    private IEnumerator start_iphone_coroutine()
    {
        // Three shower rows instead of the default four, giving an 8-coin shower.
        COINS_PER_SHOWER_ROW = 3;
        FOURTH_GEN_EARTH_QUAKE_VELOCITY = new Vector3(0.0f, 1.2f, -1.08f);
        EARTH_QUAKE_VELOCITY = new Vector3(0.0f, 1.18f, -1.04f);
        m_friction_values = new float[] { 0.32f, 0.27f, 0.20f, 0.15f, 0.05f };
        m_floor_friction_values = new float[] { 0.30f, 0.18f, 0.13f, 0.10f, 0.05f };

        if (Utility.device_generation > 2)
        {
            load_all_coins();

            //if no coins were found spawn new ones
            if (m_gold_coins_in_game.Count + m_gold_coins_using_box_in_game.Count == 0)
            {
                // A full-state save with no gold coins is treated as a first run, and a fresh grid
                // is laid on top of whatever special coins were loaded.
                spawn_coins();
            }

            load_extras();
        }
        else
        {
            // Older devices never keep gold coin positions, so they always start from the fresh
            // grid.
            spawn_coins();
            // Each 0.01 s wait moves the next loading step to a later frame.
            yield return new WaitForSeconds(0.01f);
            load_special_coins_in_game();
            yield return new WaitForSeconds(0.01f);
            load_extras();
        }
    }

    private void start_android()
    {
        StartCoroutine(start_android_coroutine());
    }

    /// <summary>
    /// Same as the iPhone routine with Android tuning; the full rebuild starts above
    /// device_generation 1, matching save.
    /// </summary>
    private IEnumerator start_android_coroutine()
    {
        COINS_PER_SHOWER_ROW = 3;
        EARTH_QUAKE_VELOCITY = new Vector3(0.0f, 1.22f, -1.05f);
        m_friction_values = new float[] { 0.32f, 0.27f, 0.20f, 0.15f, 0.05f };
        m_floor_friction_values = new float[] { 0.30f, 0.18f, 0.13f, 0.10f, 0.05f };

        if (Utility.device_generation > 1)
        {
            load_all_coins();

            //if no coins were found spawn new ones
            if (m_gold_coins_in_game.Count + m_gold_coins_using_box_in_game.Count == 0)
            {
                spawn_coins();
            }

            load_extras();
        }
        else
        {
            spawn_coins();
            yield return new WaitForSeconds(0.01f);
            load_special_coins_in_game();
            yield return new WaitForSeconds(0.01f);
            load_extras();
        }
    }

    /// <summary>
    /// Runs without a coroutine: iPad always rebuilds the full saved field and falls back to a
    /// fresh grid when no gold coins were saved.
    /// </summary>
    private void start_ipad()
    {
        COINS_PER_SHOWER_ROW = 4;
        EARTH_QUAKE_VELOCITY_FLOOR = new Vector3(0.0f, 1.1f, -0.85f);
        EARTH_QUAKE_VELOCITY_TOP_LAYERS = new Vector3(0.0f, LOAD_MAX_Y, LOAD_MIN_X);
        m_friction_values = new float[] { 0.35f, 0.3f, 0.20f, 0.15f, 0.05f };
        m_floor_friction_values = new float[] { 0.25f, 0.20f, 0.15f, 0.10f, 0.05f };

        load_all_coins();

        //if no coins were found spawn new ones
        if (m_gold_coins_in_game.Count + m_gold_coins_using_box_in_game.Count == 0)
        {
            spawn_coins();
        }

        load_extras();
    }
	
	/// <summary>
	/// Counts list entries, including any destroyed coin still listed. It feeds the flat-coin test
	/// in apply_shake and the friction brackets.
	/// </summary>
	public int get_total_coins()
	{
		return m_gold_coins_in_game.Count + m_gold_coins_using_box_in_game.Count + m_special_coins_in_game.Count;
	}

    /// <summary>
    /// Returns the live list, so changes a caller makes alter what the spawner tracks and saves.
    /// </summary>
    public List<GameObject> get_special_coins_in_game()
    {
        return m_special_coins_in_game;
    }

    /// <summary>
    /// Spawns special coins at the giant coin spawn and adds each to both the special list and the
    /// caller's list. Nothing happens below bonus index 7. The count is Random.Range(0, index - 5),
    /// whose integer form excludes the top, so index 7 gives 0 or 1 coin and index 8 gives 0 to 2.
    /// </summary>
    public void bonus_special_coins_from_giant_coin(List<GameObject> coins)
    {
        if (coins == null)
        {
            if (Debug.isDebugBuild)
            {
                Debug.LogError("Coins is null!", this);
            }
            return;
        }

        if (State.s_giant_coin_prize_bonus_index < 7)
        {
            return;
        }

        // The sound plays before the count is drawn, so it also plays when the draw yields no
        // coin.
        State.s_sound_script.play_sfx(Sound.SoundFX.CoinGift);

        int num_coins_to_spawn = Random.Range(0, State.s_giant_coin_prize_bonus_index - 5);
        for (int i = 0; i < num_coins_to_spawn; ++i)
        {
            Coin.Type coin_type = get_random_spawnable_special_coin_type();
            int offset_index = i;
            // A lone coin takes offset 2, the centre slot. With more coins, coin i takes offset i,
            // so two coins land left and right of centre.
            if (num_coins_to_spawn == 1)
            {
                offset_index = 2;
            }
            int prefab_index = Coin.type_to_index(coin_type);
            Vector3 spawn_pos = TRANS_GIANT_COIN_SPAWN.position;
            spawn_pos.x += bonus_coins_from_giant_coin_Offsets[offset_index].x;
            spawn_pos.z += bonus_coins_from_giant_coin_Offsets[offset_index].y;
            GameObject special_coin = Instantiate(PREFAB_SPECIAL_COINS[prefab_index], spawn_pos, TRANS_COIN_SPAWN.rotation) as GameObject;
            if (special_coin != null)
            {
                // Instantiated coins are scaled here on all three axes, unlike loaded coins, which
                // scale only x and y.
                special_coin.transform.localScale *= SPECIAL_COIN_SCALE_MODIFIER.Value;
                Coin coin_script = special_coin.GetComponent<Coin>();
                coin_script.CoinType = (Coin.Type)prefab_index;
                coin_script.sparkle();
                coin_script.HasLanded = false;
                add_special_coin_to_list(special_coin);
                coins.Add(special_coin);
            }
        }
    }

    /// <summary>
    /// Drops four special coins at the giant coin spawn, one per offset. Offsets whose index
    /// appears in the list from Utility.get_random_unique_numbers_from_range become Silver, and the
    /// others get a random type from get_random_spawnable_special_coin_type.
    /// </summary>
    public void apply_gift_coin_effect()
    {
        State.s_sound_script.play_sfx(Sound.SoundFX.CoinGift);

        List<int> coin_offsets_to_use_silver = Utility.get_random_unique_numbers_from_range(MIN_NUM_SILVER_COINS_PER_GIFT_COIN_EFFECT, 0, NUM_OF_COINS_PER_GIFT_COIN_EFFECT - 1);
        for (int i = 0; i < NUM_OF_COINS_PER_GIFT_COIN_EFFECT; ++i)
        {
            bool use_silver = false;
            // Linear membership test over the few chosen indexes.
            foreach (int j in coin_offsets_to_use_silver)
            {
                if (j == i)
                {
                    use_silver = true;
                    break;
                }
            }

            Coin.Type special_coin_type = use_silver ? Coin.Type.Silver : get_random_spawnable_special_coin_type();
            int prefab_index = Coin.type_to_index(special_coin_type);
            Vector3 spawn_pos = TRANS_GIANT_COIN_SPAWN.position;
            spawn_pos.x += m_gift_coin_effect_coin_offsets[i].x;
            spawn_pos.z += m_gift_coin_effect_coin_offsets[i].y;
            GameObject special_coin = Instantiate(PREFAB_SPECIAL_COINS[prefab_index], spawn_pos, TRANS_COIN_SPAWN.rotation) as GameObject;
            if (special_coin != null)
            {
                special_coin.transform.localScale *= SPECIAL_COIN_SCALE_MODIFIER.Value;
                add_special_coin_to_list(special_coin);
                Coin script = special_coin.GetComponent<Coin>();
                script.CoinType = special_coin_type;
                script.sparkle();
                script.HasLanded = false;
            }
        }
    }

    public void spawn_giant_coin()
    {
        StartCoroutine(spawn_giant_coin_coroutine());
    }

    /// <summary>
    /// After the falling sound, waits 1.6 s on iPhone or 1.0 s elsewhere, then drops a Giant coin
    /// moving at z speed 1.1. A tenth of a second later it adds 0.2 to that speed and spins the
    /// coin at 30 or -30 about z.
    /// </summary>
    private IEnumerator spawn_giant_coin_coroutine()
    {
        State.s_sound_script.play_sfx(Sound.SoundFX.GiantCoinFalling);

        if (Platforms.platform == Platform.IPhone)
        {
            yield return new WaitForSeconds(1.6f);
        }
        else
        {
            yield return new WaitForSeconds(1.0f);
        }

        int giant_prefab_index = Coin.type_to_index(Coin.Type.Giant);
        GameObject giant_coin = Instantiate(PREFAB_SPECIAL_COINS[giant_prefab_index], TRANS_GIANT_COIN_SPAWN.position, TRANS_GIANT_COIN_SPAWN.rotation) as GameObject;
        Rigidbody giant_coin_rigid_body = giant_coin.rigidbody;

        Vector3 new_velocity = giant_coin_rigid_body.velocity;
        new_velocity.z = 1.1f;
        giant_coin_rigid_body.velocity = new_velocity;

        // Registered at once, so shakes, earthquakes and saves see the giant coin while it is
        // still falling.
        add_special_coin_to_list(giant_coin);

        yield return new WaitForSeconds(0.1f);

        // The coin can be destroyed during the 0.1 s wait, and a destroyed Unity object compares
        // equal to null.
        if (giant_coin != null)
        {
            new_velocity = giant_coin_rigid_body.velocity;
            new_velocity.z += 0.2f;
            giant_coin_rigid_body.velocity = new_velocity;

            Vector3 new_ang_velocity = giant_coin_rigid_body.angularVelocity;
            // The integer Random.Range(0, 2) returns 0 or 1, so each spin direction has even odds.
            new_ang_velocity.z = Random.Range(0, 2) == 0 ? 30.0f : -30.0f;
            giant_coin_rigid_body.angularVelocity = new_ang_velocity;
        }
    }

    public void do_earthquake()
    {
        StartCoroutine(do_earthquake_coroutine());
    }

    /// <summary>
    /// Pushes every tracked coin, each trinket in play and each light puzzle piece through
    /// apply_earthquake_velocity, vibrates, jiggles the camera and restores it. One second later it
    /// clears m_earthquake_in_progress and drops bonus gold coins from the back of the machine.
    /// </summary>
    private IEnumerator do_earthquake_coroutine()
    {
        m_earthquake_in_progress = true;

        // This assignment persists, so every later earthquake in the same run keeps the
        // fourth-generation velocity.
        if (Platforms.platform == Platform.IPhone && Utility.device_generation >= 4)
        {
            EARTH_QUAKE_VELOCITY = FOURTH_GEN_EARTH_QUAKE_VELOCITY;
        }

        foreach (GameObject coin_object in m_gold_coins_in_game)
        {
            apply_earthquake_velocity(coin_object);
        }

        foreach (GameObject coin_with_box in m_gold_coins_using_box_in_game)
        {
            apply_earthquake_velocity(coin_with_box);
        }

        foreach (GameObject special_coin in m_special_coins_in_game)
        {
            apply_earthquake_velocity(special_coin);
        }

        // Trinkets come from the collections manager and are pushed by the same routine as coins.
        foreach (GameObject prize in State.s_collections_manager_script.a_obj_trinkets_in_play_area)
        {
            apply_earthquake_velocity(prize);
        }

        // check for puzzle piece
        if (State.s_puzzle_manager_script.is_puzzle_piece_spawned())
        {
            List<GameObject> puzzle_pieces = State.s_puzzle_manager_script.get_all_spawned_puzzle_pieces();
            foreach (GameObject ppiece in puzzle_pieces)
            {
                if (ppiece)
                {
                    PuzzleTrinket ptrinket_script = ppiece.GetComponent<PuzzleTrinket>();
                    // Heavy puzzle pieces are left where they are.
                    if (ptrinket_script && !ptrinket_script.m_is_heavy_piece)
                        apply_earthquake_velocity(ppiece);
                }
            }
        }

        Utility.vibrate();

        // The four rotations do not cancel out (net -1 on x and -1 on y), so the angles are reset
        // explicitly afterwards.
        TRANS_CAMERA.Rotate(1.0f, 1.0f, 0.0f);

        yield return new WaitForSeconds(0.01f);

        TRANS_CAMERA.Rotate(-2.0f, 0.0f, 0.0f);

        yield return new WaitForSeconds(0.01f);

        TRANS_CAMERA.Rotate(2.0f, -2.0f, 0.0f);

        yield return new WaitForSeconds(0.01f);

        TRANS_CAMERA.Rotate(-2.0f, 0.0f, 0.0f);

        yield return new WaitForSeconds(0.01f);

        TRANS_CAMERA.eulerAngles = STARTING_CAMERA_ANGLES;

        yield return new WaitForSeconds(1.0f);

        // Shakes are allowed again from here, before the bonus coins fall.
        m_earthquake_in_progress = false;

        // Bonus coins start at the top of the load box (y equal to LOAD_MAX_Y) near the back; x is
        // changed per coin.
        Vector3 spawn_loc = new Vector3(-1.0f, LOAD_MAX_Y, 1.4f);
        GameObject new_coin = null;
        Coin coin_script = null;

        int bonus_coins = 0;

        // Android drops State.s_cars_collection_bonus_index coins plus one, or none when the index
        // is 0. For example, index 2 gives 3 coins, 0.25 s apart at random x.
        if (Platforms.platform == Platform.Android)
        {
            bonus_coins = State.s_cars_collection_bonus_index;

            if (bonus_coins > 0)
            {
                ++bonus_coins;
            }

            for (int i = 0; i < bonus_coins; ++i)
            {
                yield return new WaitForSeconds(0.25f);

                spawn_loc.x = Random.Range(-1.0f, 1.0f);
                new_coin = spawn_coin(spawn_loc, TRANS_COIN_SPAWN.rotation, true);

                coin_script = new_coin.GetComponent<Coin>();
                coin_script.arrive_from_shower(false);
            }
        }
        else if (Platforms.platform == Platform.IPad)
        {
            // iPad always drops two coins, at x = -1 then x = 1, then one more per bonus index
            // step at random x, 0.25 s apart.
            for (int i = 0; i < 2; ++i)
            {
                new_coin = spawn_coin(spawn_loc, TRANS_COIN_SPAWN.rotation, true);
                if (new_coin)
                {
                    coin_script = new_coin.GetComponent<Coin>();
                    if (coin_script)
                    {
                        coin_script.arrive_from_shower(false);
                    }
                    else
                    {
                        Debug.LogWarning("No coin_script object.", this);
                    }
                }
                else
                {
                    Debug.LogWarning("No new_coin object.", this);
                }

                spawn_loc.x = 1.0f;
            }

            bonus_coins = State.s_cars_collection_bonus_index;

            for (int i = 0; i < bonus_coins; ++i)
            {
                yield return new WaitForSeconds(0.25f);

                spawn_loc.x = Random.Range(-1.0f, 1.0f);
                new_coin = spawn_coin(spawn_loc, TRANS_COIN_SPAWN.rotation, true);
                if (new_coin)
                {
                    coin_script = new_coin.GetComponent<Coin>();
                    if (coin_script)
                    {
                        coin_script.arrive_from_shower(false);
                    }
                    else
                    {
                        Debug.LogWarning("No coin_script object.", this);
                    }
                }
                else
                {
                    Debug.LogWarning("No new_coin object.", this);
                }
            }
        }
        else if (Platforms.platform == Platform.IPhone)
        {
            // iPhone follows the iPad pattern: two fixed coins, then one per bonus index step.
            new_coin = spawn_coin(spawn_loc, TRANS_COIN_SPAWN.rotation, true);
            coin_script = new_coin.GetComponent<Coin>();
            coin_script.arrive_from_shower(false);

            spawn_loc.x = 1.0f;

            new_coin = spawn_coin(spawn_loc, TRANS_COIN_SPAWN.rotation, true);
            coin_script = new_coin.GetComponent<Coin>();
            coin_script.arrive_from_shower(false);

            for (int i = 0; i < State.s_cars_collection_bonus_index; ++i)
            {
                yield return new WaitForSeconds(0.25f);

                spawn_loc.x = Random.Range(-1.0f, 1.0f);
                new_coin = spawn_coin(spawn_loc, TRANS_COIN_SPAWN.rotation, true);
                coin_script = new_coin.GetComponent<Coin>();
                coin_script.arrive_from_shower(false);
            }
        }
        else
        {
            Debug.LogError("Could not find platform.", this);
        }
    }

    /// <summary>
    /// StartCoroutine runs the coroutine up to its first yield right away, so the new total is
    /// already in place when this returns; only a deferred save waits.
    /// </summary>
    public void add_shake_points(int amount, bool update_pref_now, ShakePointsTransactionType transaction_type, string source_name = null)
    {
        StartCoroutine(add_shake_points_coroutine(amount, update_pref_now, transaction_type, source_name));
    }

    /// <summary>
    /// Adds amount, which is negative when spending, clamps to 0 through 960, then either saves at
    /// once or schedules one save 1.5 s later. For example, 900 plus 100 clamps to 960, and 400
    /// minus 645 clamps to 0. A zero amount returns before any change or event.
    /// </summary>
    private IEnumerator add_shake_points_coroutine(int amount, bool update_pref_now, ShakePointsTransactionType transaction_type, string source_name = null)
    {
        if (amount == 0)
        {
            yield break;
        }

        int old_shake_points = CurrentShakePoints;

        // The clamp goes through the property setter, so the shake level and bar colour update in
        // the same step.
        CurrentShakePoints = Mathf.Clamp(CurrentShakePoints + amount, 0, MAX_SHAKE_POINTS);

        if (update_pref_now)
        {
            PlayerPrefs.SetInt(CURRENT_SHAKE_POINTS_PREF, CurrentShakePoints);
        }
        else
        {
            // Another deferred save is already waiting and will write whatever total exists when
            // it wakes, so this call stops here without raising the event.
            if (m_updating_shake_coins_pref)
            {
                yield break;
            }

            m_updating_shake_coins_pref = true;

            yield return new WaitForSeconds(1.5f);

            m_updating_shake_coins_pref = false;

            // Writes the total as it stands after the wait, which includes any adds made in the
            // meantime.
            PlayerPrefs.SetInt(CURRENT_SHAKE_POINTS_PREF, CurrentShakePoints);
        }

        // notify event listeners
        if (on_shake_points_changed_event != null)
            on_shake_points_changed_event(old_shake_points, transaction_type, source_name);
    }

    /// <summary>
    /// Shakes when ShakeLevel is at least 1, which means at least 325 points. Otherwise it only
    /// raises on_shake_attempt_failed_event with the current level.
    /// </summary>
    public void attempt_shake(ShakePointsTransactionType shake_type)
    {
        if (!has_enough_points_to_shake())
        {
            if (on_shake_attempt_failed_event != null)
            {
                on_shake_attempt_failed_event(ShakeLevel, shake_type);
            }
            return;
        }

        do_shake(shake_type);
    }


    private void do_shake(ShakePointsTransactionType shake_type)
    {
        StartCoroutine(do_shake_coroutine(shake_type));
    }

    /// <summary>
    /// Returns during an earthquake before anything is spent, so an attempt made then costs nothing
    /// and has no effect.
    /// </summary>
    private IEnumerator do_shake_coroutine(ShakePointsTransactionType shake_type)
    {
        if (m_earthquake_in_progress)
        {
            yield break;
        }

        // The effect starts before the cost is taken. apply_shake reads ShakeLevel while pushing
        // objects, and the cost is looked up by ShakeLevel, so both must see the level being paid
        // for.
        do_shake_effect(ShakeLevel);

        // Example: at 700 points (level 2) the shake costs 645, leaving 55 and level 0. Passing
        // true saves the new total at once.
        add_shake_points(-s_cost_to_shake[ShakeLevel], true, shake_type);

        yield return new WaitForSeconds(5.0f);

        // Five seconds after the shake, the small shake prompt is activated when the tutorial
        // manager has one.
        ShakePromptBinding small_shake_prompt = TutorialPromptManager.get_instance().get_small_shake_prompt();
        if (small_shake_prompt != null)
        {
            small_shake_prompt.activate(true);
        }
    }

    public void do_shake_effect(int shake_level)
    {
        StartCoroutine(do_shake_effect_coroutine(shake_level));
    }

    private IEnumerator do_shake_effect_coroutine(int shake_level)
    {
        // Clamp values that are out of bounds
        if (shake_level < 1 || shake_level > 3)
        {
            Debug.LogError("shake_level: " + shake_level.ToString() + ", Does not exsist.", this);
            // A level of 0 or above 3 is replaced by 1 rather than clamped to the nearest bound.
            shake_level = 1;
        }

        // Louder clangs and an extra landing sound mark higher levels; only level 3 vibrates.
        if (shake_level == 3)
        {
            State.s_sound_script.play_sfx_custom_volume(Sound.SoundFX.ManyCoinsClanging, 1.0f);
            State.s_sound_script.play_sfx_custom_volume(Sound.SoundFX.GiantCoinLanding, 0.5f);

            Utility.vibrate();
        }
        else if (shake_level == 2)
        {
            State.s_sound_script.play_sfx_custom_volume(Sound.SoundFX.ManyCoinsClanging, 0.9f);
            State.s_sound_script.play_sfx_custom_volume(Sound.SoundFX.GiantCoinLanding, 0.2f);
        }
        else
        {
            State.s_sound_script.play_sfx_custom_volume(Sound.SoundFX.ManyCoinsClanging, 0.5f);
        }

        // First pass counts objects lying flat (y below FLAT_COIN_THRESHOLD) into m_flat_coins,
        // which apply_shake compares with get_total_coins during the second pass.
        foreach (GameObject coin_object in m_gold_coins_in_game)
        {
            if (coin_object != null)
            {
                if (coin_object.transform.position.y < FLAT_COIN_THRESHOLD)
                {
                    m_flat_coins += 1;
                }
            }
        }
        foreach (GameObject coin_object in m_gold_coins_using_box_in_game)
        {
            if (coin_object != null)
            {
                if (coin_object.transform.position.y < FLAT_COIN_THRESHOLD)
                {
                    m_flat_coins += 1;
                }
            }
        }
        foreach (GameObject special_coin in m_special_coins_in_game)
        {
            if (special_coin != null)
            {
                if (special_coin.transform.position.y < FLAT_COIN_THRESHOLD)
                {
                    m_flat_coins += 1;
                }
            }
        }

        // Second pass pushes every tracked coin, each trinket in play and each light puzzle piece.
        foreach (GameObject coin_object in m_gold_coins_in_game)
        {
            if (coin_object != null)
            {
                apply_shake(coin_object);
            }
        }
        foreach (GameObject coin_object in m_gold_coins_using_box_in_game)
        {
            if (coin_object != null)
            {
                apply_shake(coin_object);
            }
        }
        foreach (GameObject special_coin in m_special_coins_in_game)
        {
            if (special_coin != null)
            {
                apply_shake(special_coin);
            }
        }
        foreach (GameObject prize in State.s_collections_manager_script.a_obj_trinkets_in_play_area)
        {
            if (prize != null)
            {
                apply_shake(prize);
            }
        }

        // check for puzzle piece
        if (State.s_puzzle_manager_script.is_puzzle_piece_spawned())
        {
            List<GameObject> puzzle_pieces = State.s_puzzle_manager_script.get_all_spawned_puzzle_pieces();
            foreach (GameObject ppiece in puzzle_pieces)
            {
                if (ppiece != null)
                {
                    PuzzleTrinket ptrinket_script = ppiece.GetComponent<PuzzleTrinket>();
                    if (ptrinket_script != null && !ptrinket_script.m_is_heavy_piece)
                        apply_shake(ppiece);
                }
            }
        }

        // Cleared so the next shake counts from zero.
        m_flat_coins = 0;

        // Two identical jiggles, each ending by restoring the starting angles. At level 3,
        // small_movement is 0.8 and large_movement 1.2 degrees; at level 1 they are 0.4 and 0.6.
        for (int i = 0; i < 2; ++i)
        {
            float small_movement = 0.2f + shake_level * 0.2f;
            float large_movement = 0.3f + shake_level * 0.3f;

            TRANS_CAMERA.Rotate(small_movement, small_movement, 0.0f);

            yield return new WaitForSeconds(0.01f);

            TRANS_CAMERA.Rotate(-large_movement, 0.0f, 0.0f);

            yield return new WaitForSeconds(0.01f);

            TRANS_CAMERA.Rotate(large_movement, -large_movement, 0.0f);

            yield return new WaitForSeconds(0.01f);

            TRANS_CAMERA.Rotate(-large_movement, 0.0f, 0.0f);

            yield return new WaitForSeconds(0.01f);

            // Newer devices and higher levels get extra jiggle steps; none of these change the net
            // result, because the angles are restored at the end of each pass.
            if (Utility.device_generation > 3)
            {
                TRANS_CAMERA.Rotate(small_movement, small_movement, 0.0f);

                yield return new WaitForSeconds(0.01f);
            }
            if (shake_level >= 2)
            {
                TRANS_CAMERA.Rotate(-small_movement, -small_movement, 0.0f);

                yield return new WaitForSeconds(0.01f);
            }
            if (shake_level == 3)
            {
                TRANS_CAMERA.Rotate(small_movement, small_movement, 0.0f);

                yield return new WaitForSeconds(0.01f);
            }

            TRANS_CAMERA.eulerAngles = STARTING_CAMERA_ANGLES;
        }
    }

    /// <summary>
    /// Force scale: level 2 uses 2.5, level 3 uses 4.2, and other levels keep the initial value.
    /// Generation 1 then scales it by 0.8 and generation 2 by 0.9, generation 3 leaves it, and
    /// generation 4 and up multiplies by 1.2 then adds 0.1. Level 3 on generation 4 therefore gives
    /// 4.2 × 1.2 + 0.1 = 5.14.
    /// </summary>
    private void apply_shake(GameObject obj_to_shake)
    {
        float velocity_multiply = LOAD_MAX_Y;
        if (ShakeLevel == 2)
        {
            velocity_multiply = 2.5f;
        }
        else if (ShakeLevel == 3)
        {
            velocity_multiply = 4.2f;
        }

        if (Utility.device_generation == 1)
        {
            velocity_multiply *= 0.8f;
        }
        else if (Utility.device_generation == 2)
        {
            velocity_multiply *= 0.9f;
        }
        else if (Utility.device_generation >= 4)
        {
            velocity_multiply *= 1.2f;
            velocity_multiply += 0.1f;
        }

        Transform trans_obj_to_shake = obj_to_shake.transform;
        Rigidbody rigid_body_obj_to_shake = obj_to_shake.rigidbody;

        // When fewer than m_max_non_flat coins are off the floor (total minus m_flat_coins),
        // raised objects get m_flat_multiplier more force. Example: 50 coins with 48 flat leaves
        // 2, which is below 3, so a coin at y 0.2 is pushed 1.2 times harder. Objects at exactly y
        // 0 get no boost.
        if (get_total_coins() - m_flat_coins < m_max_non_flat)
        {
            if (!MathHelper.is_zero(trans_obj_to_shake.position.y))
            {
                velocity_multiply *= m_flat_multiplier;
            }
        }

        // Gross but in terms of shaking, prizes, trinkets and the puzzle piece are treated
        // the same as each other but differently from coins.
        bool is_puzzle_piece_with_ambigous_tag = obj_to_shake.CompareTag("Puzzle");
        // Tags are what mark trinkets and puzzle pieces here; coins carry neither tag.
        bool is_prize_with_ambigous_tag = obj_to_shake.CompareTag("Trinket");
        if (is_prize_with_ambigous_tag || is_puzzle_piece_with_ambigous_tag)
        {
            // Trinkets and puzzle pieces that still carry an IsNew component are not shaken.
            if (obj_to_shake.GetComponent<IsNew>() != null)
            {
                return;
            }
        }

        // Objects higher than 0.40 are skipped, except puzzle pieces.
        if (trans_obj_to_shake.position.y > 0.40f && !is_puzzle_piece_with_ambigous_tag)
        {
            return;
        }

        // Push object to back of table
        if (trans_obj_to_shake.position.z < -1.6f)
        {
            // Objects with z below -1.6 get the -16 z factor and 7 upward, whatever their height;
            // the height zones below apply only to the rest.
            rigid_body_obj_to_shake.AddForce(Random.Range(-7.0f, 7.0f), 7, -16 * velocity_multiply);
        }
        else if (trans_obj_to_shake.position.y < FLAT_COIN_THRESHOLD)
        {
            // Flat objects get less z push (-12) but the largest upward kick (9). Example: level 2
            // on generation 2 scales by 2.5 × 0.9 = 2.25, giving -27 along z.
            rigid_body_obj_to_shake.AddForce(Random.Range(-6.0f, 6.0f), 9, -12 * velocity_multiply);
        }
        else if (trans_obj_to_shake.position.y < 0.13f)
        {
            rigid_body_obj_to_shake.AddForce(Random.Range(-5.0f, 5.0f), 6, -14 * velocity_multiply);
        }
        else
        {
            rigid_body_obj_to_shake.AddForce(Random.Range(-5.0f, 5.0f), 3, -16 * velocity_multiply);
        }

        // A random torque of up to 100 on each axis tumbles the object.
        rigid_body_obj_to_shake.AddTorque(Random.Range(-100.0f, 100.0f), Random.Range(-100.0f, 100.0f), Random.Range(-100.0f, 100.0f));
    }

    //////////////////////////////////
    // Shake
    //////////////////////////////////

    private bool has_enough_points_to_shake()
    {
        // Level 1 needs 325 points, the lowest non-zero cost.
        return (ShakeLevel >= 1);
    }

    public void enable_shake_system()
    {
        shake_is_disabled = false;
    }

    /// <summary>
    /// Only Update checks this flag; attempt_shake called directly, for example from a button, is
    /// not blocked by it.
    /// </summary>
    public void disable_shake_system()
    {
        shake_is_disabled = true;
    }

    /// <summary>
    /// Auto-shake from device motion. On the main screen, with the system enabled and enough
    /// points, an acceleration whose squared length exceeds 5 (about 2.24 g) triggers a ShakeDevice
    /// shake. The cost is taken in the same frame, so later frames shake again only if the
    /// remaining points still reach level 1.
    /// </summary>
    private void Update()
    {
        if (shake_is_disabled)
        {
            return;
        }

        if (!has_enough_points_to_shake())
        {
            return;
        }
        
        if (Menus.CurrentScreen != ScreenType.Main)
        {
            return;
        }

        if (Input.acceleration.sqrMagnitude > 5.0f)
        {
            attempt_shake(ShakePointsTransactionType.ShakeDevice);
        }
	}

    /// <summary>
    /// Maps points to a level using the cost thresholds: below 325 is 0, 325 to 644 is 1, 645 to
    /// 954 is 2, and 955 and up is 3, so 700 gives 2. It runs from the CurrentShakePoints setter
    /// before the points property is written.
    /// </summary>
    private static void update_shake_level(int shake_points) {
        int old_level = ShakeLevel;

        if (shake_points < s_cost_to_shake[1]) {
            ShakeLevel = 0;
        } else if (shake_points < s_cost_to_shake[2]) {
            ShakeLevel = 1;
        } else if (shake_points < s_cost_to_shake[3]) {
            ShakeLevel = 2;
        } else {
            ShakeLevel = 3;
        }

        // The colour is set on every call, even when the level is unchanged.
        ShakeBarColor = SHAKE_BAR_COLORS[ShakeLevel];

        if (on_shake_level_changed_event != null && old_level != ShakeLevel) {
            on_shake_level_changed_event(ShakeLevel);
        }
    }

    public void coin_shower()
    {
        StartCoroutine(coin_shower_coroutine());
    }

    /// <summary>
    /// Drops a small grid of sparkling coins above and behind TRANS_COIN_SPAWN, 0.1 s apart, then
    /// any bonus coins at random spots, 0.2 s apart.
    /// </summary>
    private IEnumerator coin_shower_coroutine()
    {
        Vector3 offset_location = TRANS_COIN_SPAWN.position;

        GameObject new_coin = null;
        Coin coin_script = null;

        if (Platforms.platform == Platform.Android)
        {
            offset_location.x += DISTANCE_BETWEEN_COIN_SPAWNS_IPAD;
        }
        else if (Platforms.platform == Platform.IPad)
        {
            offset_location.x += 0.45f;
        }
        else if (Platforms.platform == Platform.IPhone)
        {
            offset_location.x += 0.36f;
        }
        else
        {
            Debug.LogError("Could not find platform.", this);
        }
        // Every shower coin starts 1.4 above and 2.6 along z from the spawn point, plus the
        // platform's x shift.
        offset_location.y += 1.4f;
        offset_location.z += 2.6f;

        // i walks rows along z, 0.25 apart, and j walks columns along x, 0.46 apart. Cell (1,1) is
        // skipped and the middle row's outer coins are pulled 0.25 inward. With 3 rows that is 8
        // coins; iPad's 4 rows give 11.
        for (int i = 0; i < COINS_PER_SHOWER_ROW; ++i)
        {
            for (int j = 0; j < COIN_ROWS_PER_SHOWER; ++j)
            {
                if (i == 1 && j == 1) continue;

                Vector3 new_position = offset_location;
                new_position.x += j * 0.46f;
                if (i == 1)
                {
                    if (j == 0)
                    {
                        new_position.x += 0.25f;
                    }
                    else if (j == 2)
                    {
                        new_position.x -= 0.25f;
                    }
                }
                new_position.z += i * 0.25f;
                new_coin = spawn_coin(new_position, TRANS_COIN_SPAWN.rotation, true);
                new_coin.rigidbody.velocity += new Vector3(0.0f, 0.0f, 0.1f);
                coin_script = new_coin.GetComponent<Coin>();
                coin_script.arrive_from_shower(false);

                yield return new WaitForSeconds(0.1f);
            }
        }

        // Bonus coins number the shower amount at the current bonus index minus the base amount at
        // index 0, so index 0 adds none. They land in a 0.92 by 0.5 patch from the shifted origin.
        for (int i = 0; i < State.BONUS_COIN_SHOWER_AMOUNT[State.s_coin_shower_bonus_index] - State.BONUS_COIN_SHOWER_AMOUNT[0]; ++i)
        {
            yield return new WaitForSeconds(0.2f);

            Vector3 new_position = offset_location + new Vector3(Random.Range(0.0f, 0.92f), 0.0f, Random.Range(0.0f, 0.5f));
            new_coin = spawn_coin(new_position, TRANS_COIN_SPAWN.rotation, true);
            coin_script = new_coin.GetComponent<Coin>();
            coin_script.arrive_from_shower(true);
        }
    }

    /// <summary>
    /// Picks a gold coin prefab and files the new object in the box or plain list. On Android and
    /// iPhone, Random.Range(-1, device_generation) excludes its top and -1 means a box coin, so
    /// generation 3 gives one chance in four. A sparkling request always uses the sparkling box
    /// prefab and is filed as a box coin.
    /// </summary>
    private GameObject spawn_coin(Vector3 location, Quaternion rotation_to_use, bool sparkling_box_coin)
    {
        GameObject new_coin_type = null;
        GameObject new_coin_object = null;

        int random_coin_type = 0;

        if (Platforms.platform == Platform.Android)
        {
            random_coin_type = Random.Range(-1, Utility.device_generation);
            if (sparkling_box_coin)
            {
                new_coin_type = PREFAB_SPARKLING_GOLD_COIN_W_BOX;
                random_coin_type = -1;
            }
            else if (random_coin_type == -1)
            {
                new_coin_type = PREFAB_GOLD_COIN_W_BOX;
            }
            else
            {
                new_coin_type = PREFAB_GOLD_COIN;
            }

            new_coin_object = Instantiate(new_coin_type,
                                          location,
                                          rotation_to_use) as GameObject;

            add_gold_coin_to_list(new_coin_object, random_coin_type == -1);
        }
        else if (Platforms.platform == Platform.IPad)
        {
            // iPad draws from -2 to 2 and ignores the sparkling flag, so one coin in five is a box
            // coin.
            random_coin_type = Random.Range(-2, 3);
            if (random_coin_type == -2)
            {
                new_coin_type = PREFAB_GOLD_COIN_W_BOX;
            }
            else
            {
                new_coin_type = PREFAB_GOLD_COIN;
            }

            new_coin_object = Instantiate(new_coin_type,
                                          location,
                                          rotation_to_use) as GameObject;

            add_gold_coin_to_list(new_coin_object, random_coin_type == -2);
        }
        else if (Platforms.platform == Platform.IPhone)
        {
            random_coin_type = Random.Range(-1, Utility.device_generation);
            if (sparkling_box_coin)
            {
                new_coin_type = PREFAB_SPARKLING_GOLD_COIN_W_BOX;
                random_coin_type = -1;
            }
            else if (random_coin_type == -1)
            {
                new_coin_type = PREFAB_GOLD_COIN_W_BOX;
            }
            else
            {
                new_coin_type = PREFAB_GOLD_COIN;
            }

            new_coin_object = Instantiate(new_coin_type,
                                          location,
                                          rotation_to_use) as GameObject;

            add_gold_coin_to_list(new_coin_object, random_coin_type == -1);
        }
        else
        {
            // On an unknown platform nothing is spawned and null is returned.
            Debug.LogError("Could not find platform.", this);
        }

        return new_coin_object;
    }

    private void apply_earthquake_velocity(GameObject target)
    {
        StartCoroutine(apply_earthquake_velocity_coroutine(target));
    }

    /// <summary>
    /// Delays each push by (MAX_Z_FOR_QUAKE - z) × 0.15 s, so the quake travels from high z towards
    /// low z: an object at z 0.3 waits 0 s and one at z -1.7 waits 0.3 s. Objects at or below
    /// MIN_Z_FOR_QUAKE are skipped, and the z test is repeated after the wait.
    /// </summary>
    private IEnumerator apply_earthquake_velocity_coroutine(GameObject target)
    {
        if (target == null)
        {
            yield break;
        }

        Transform target_transform = target.transform;
        Rigidbody target_rigid_body = target.rigidbody;

        float distance_from_coin_drop_area = MAX_Z_FOR_QUAKE - target_transform.position.z;

        if (target_transform.position.z - MIN_Z_FOR_QUAKE > 0.0f)
        {
            yield return new WaitForSeconds(distance_from_coin_drop_area * 0.15f);
            // The object can be destroyed while this coroutine waits.
            if (target == null)
            {
                yield break;
            }

            if (target_transform.position.z - MIN_Z_FOR_QUAKE > 0.0f)
            {
                if (Platforms.platform == Platform.Android)
                {
                    target_rigid_body.velocity += EARTH_QUAKE_VELOCITY;
                }
                else if (Platforms.platform == Platform.IPad)
                {
                    // On iPad, low objects (y below 0.12) have the floor velocity added, while
                    // higher ones have their velocity replaced outright by
                    // EARTH_QUAKE_VELOCITY_TOP_LAYERS.
                    if (target_transform.position.y < 0.12f)
                    {
                        target_rigid_body.velocity += EARTH_QUAKE_VELOCITY_FLOOR;
                    }
                    else
                    {
                        target_rigid_body.velocity = EARTH_QUAKE_VELOCITY_TOP_LAYERS;
                    }
                }
                else if (Platforms.platform == Platform.IPhone)
                {
                    target_rigid_body.velocity += EARTH_QUAKE_VELOCITY;
                }
                else
                {
                    Debug.LogError("Could not find platform.", this);
                }
            }
        }
    }

    /// <summary>
    /// using_box_collider chooses the list. remove_coin later decides by looking for a BoxCollider,
    /// so the flag must match the prefab used.
    /// </summary>
    public void add_gold_coin_to_list(GameObject coin, bool using_box_collider)
    {
        if (using_box_collider)
        {
            m_gold_coins_using_box_in_game.Add(coin);
        }
        else
        {
            m_gold_coins_in_game.Add(coin);
        }
    }

    public void add_special_coin_to_list(GameObject coin)
    {
        m_special_coins_in_game.Add(coin);
    }
        
    /// <summary>
    /// Removes the first matching entry and destroys the object. Basic coins are looked up in the
    /// box or plain list depending on whether they carry a BoxCollider, and all other coins in the
    /// special list.
    /// </summary>
    public void remove_coin(GameObject coin)
    {
        Coin coinScript = coin.GetComponent<Coin>();

        if (coinScript.IsCategoryBasicCoin)
        {
            if (coin.GetComponent<BoxCollider>())
            {
                for (int i = 0; i < m_gold_coins_using_box_in_game.Count; ++i)
                {
                    if (m_gold_coins_using_box_in_game[i] == coin)
                    {
                        m_gold_coins_using_box_in_game.RemoveAt(i);
                        Destroy(coin);
                        return;
                    }
                }
            }
            else
            {
                for (int i = 0; i < m_gold_coins_in_game.Count; ++i)
                {
                    if (m_gold_coins_in_game[i] == coin)
                    {
                        m_gold_coins_in_game.RemoveAt(i);
                        Destroy(coin);
                        return;
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < m_special_coins_in_game.Count; ++i)
            {
                if (m_special_coins_in_game[i] == coin)
                {
                    m_special_coins_in_game.RemoveAt(i);
                    Destroy(coin);
                    // After a special coin is removed, determine_bonus_type is called once the
                    // special list is empty (Android, iPhone) or holds fewer than two (iPad).
                    if (Platforms.platform == Platform.Android)
                    {
                        if (m_special_coins_in_game.Count == 0)
                        {
                            State.s_pan_player_script.determine_bonus_type();
                        }
                    }
                    else if (Platforms.platform == Platform.IPad)
                    {
                        if (m_special_coins_in_game.Count < 2)
                        {
                            State.s_pan_player_script.determine_bonus_type();
                        }
                    }
                    else if (Platforms.platform == Platform.IPhone)
                    {
                        if (m_special_coins_in_game.Count == 0)
                        {
                            State.s_pan_player_script.determine_bonus_type();
                        }
                    }
                    else
                    {
                        Debug.LogError("Could not find platform.", this);
                    }
                    return;
                }
            }
        }
        // A coin missing from its list is still destroyed, and a warning is logged.
        Destroy(coin);
        Debug.LogWarning("Warning: Could not find " + coin.name + " in m_coins_in_game.", this);
    }




    /// <summary>
    /// Finds the first bracket whose threshold exceeds the coin total and, if it differs from
    /// m_friction_level, applies that bracket's floor friction and coin friction to every gold
    /// coin. Example: 70 coins falls in bracket 1 (below 75), giving coins 0.27 and floor 0.18 with
    /// the iPhone and Android tables.
    /// </summary>
    public void setup_gold_coin_friction()
    {
		int total = get_total_coins();
        for (int i = 0; i < m_friction_levels.Length; ++i)
        {
            if (total < m_friction_levels[i])
            {
                // m_friction_level starts at 0, so a first call with fewer than 60 coins changes
                // nothing; totals of 1000 or more match no bracket.
                if (i == m_friction_level)
				{
                    return;
                }

				Coin c = null;

				// Only gold coins get the new friction; special coins keep theirs.
				m_collider_floor_physic_material.dynamicFriction = m_floor_friction_values[i];
				
				foreach(GameObject g in m_gold_coins_using_box_in_game)
				{
					if(g == null)
					{
						continue;
					}
					
					c = g.GetComponent<Coin>();
					
					c.set_coin_dynamic_friction(m_friction_values[i]);
				}
				
				foreach(GameObject g in m_gold_coins_in_game)
				{
					if(g == null)
					{
						continue;
					}
					
					c = g.GetComponent<Coin>();
					
					c.set_coin_dynamic_friction(m_friction_values[i]);
				}

				m_friction_level = i;

                return;
            }
        }
    }

    /// <summary>
    /// Steps forward from original_index, wrapping to 0, for up to 20 tries, returning the first
    /// coin within 0.75 of x = 0. When pentagon_list is true it searches m_gold_coins_in_game first
    /// and, finding none, continues in the box list from the same index. Returns null when neither
    /// search succeeds.
    /// </summary>
    private GameObject find_coin_not_on_edge(int original_index, bool pentagon_list)
    {
        int new_index = original_index;

        int count = 0;
        if (pentagon_list)
        {
            while (count < 20)
            {
                count += 1;

                new_index += 1;
                if (new_index >= m_gold_coins_in_game.Count)
                {
                    new_index = 0;
                }
                // Reaching the start index again means every entry in the list was tried.
                if (new_index == original_index)
                {
                    break;
                }
                GameObject coin_object = m_gold_coins_in_game[new_index];
                if (Mathf.Abs(coin_object.transform.position.x) > 0.75f)
                {
                    continue;
                }
                return m_gold_coins_in_game[new_index];
            }
        }

        count = 0;
        if (m_gold_coins_using_box_in_game.Count > 0)
        {
            new_index = original_index;
            while (count < 20)
            {
                count += 1;

                new_index += 1;
                if (new_index >= m_gold_coins_using_box_in_game.Count)
                {
                    new_index = 0;
                }

                if (m_gold_coins_using_box_in_game.Count == 0)
                {
                    break;
                }

                if (new_index == original_index)
                {
                    break;
                }
                GameObject coin_object = m_gold_coins_using_box_in_game[new_index];
                if (Mathf.Abs(coin_object.transform.position.x) > 0.75f)
                {
                    continue;
                }
                return m_gold_coins_using_box_in_game[new_index];
            }
        }
        return null;
    }

    /// <summary>
    /// Prefers a random coin from m_gold_coins_in_game and looks at box coins only when that list
    /// is empty. A pick more than 0.75 from centre in x is replaced through find_coin_not_on_edge,
    /// which may return null, and a null pick returns null at once.
    /// </summary>
    private GameObject get_random_coin_to_convert()
    {
        GameObject coin_to_convert = null;
        int index = 0;

        if (m_gold_coins_in_game.Count > 0)
        {
            index = Random.Range(0, m_gold_coins_in_game.Count);
            coin_to_convert = m_gold_coins_in_game[index];
            if (coin_to_convert == null)
            {
                return null;
            }
            if (Mathf.Abs(coin_to_convert.transform.position.x) > 0.75f)
            {
                coin_to_convert = find_coin_not_on_edge(index, true);
            }
        }
        else if (m_gold_coins_using_box_in_game.Count > 0)
        {
            index = Random.Range(0, m_gold_coins_using_box_in_game.Count);
            coin_to_convert = m_gold_coins_using_box_in_game[index];
            if (coin_to_convert == null)
            {
                return null;
            }
            if (Mathf.Abs(coin_to_convert.transform.position.x) > 0.75f)
            {
                coin_to_convert = find_coin_not_on_edge(index, false);
            }
        }

        return coin_to_convert;
    }

    /// <summary>
    /// Chooses the type from the platform and level pools, then converts a random central gold coin
    /// with sound.
    /// </summary>
    public void convert_random_coin_to_random_special(SpecialCoinSpawnType spawn_type = SpecialCoinSpawnType.Normal)
    {
        Coin.Type configured_coin_type = get_random_spawnable_special_coin_type();
        convert_random_coin_to_specific_special(configured_coin_type,
                                                true,
                                                spawn_type);
    }

    public void convert_random_coin_to_specific_special(Coin.Type coin_type, bool play_SFX, SpecialCoinSpawnType spawn_type = SpecialCoinSpawnType.Normal)
    {
        GameObject coin_to_convert = get_random_coin_to_convert();

        // When no coin can be picked, the conversion is silently skipped and no event is raised.
        if (coin_to_convert == null)
        {
            return;
        }

        convert_coin_to_special(coin_to_convert, coin_type, play_SFX, spawn_type);
    }

    public void silver_coin_collection_bonus(Coin coin)
    {
        int i = Random.Range(0, 100);
        // Random.Range(0, 100) gives 0 to 99, so a chance of 25 converts the coin 25 times in 100.
        if (i < State.get_chance_to_change_to_silver())
        {
            convert_coin_to_special(coin.gameObject, Coin.Type.Silver, true, SpecialCoinSpawnType.SilverCoinPrizeLineBonus);
        }
    }

    /// <summary>
    /// Replaces the gold coin with a special coin at the same position and rotation. The special
    /// coin is created first; then the old coin is removed and destroyed, and the new one is
    /// tracked, typed, sparkled and grown over about a second.
    /// </summary>
    private void convert_coin_to_special(GameObject coin_to_convert, Coin.Type coin_type, bool play_SFX, SpecialCoinSpawnType spawn_type)
    {
        int prefab_type_index = (int)coin_type;
        GameObject special_coin = (GameObject)Instantiate(PREFAB_SPECIAL_COINS[prefab_type_index], coin_to_convert.transform.position, coin_to_convert.transform.rotation);
        if (special_coin == null)
        {
            return;
        }

        // Removing after the Instantiate lets the new coin copy the old coin's pose before the old
        // one goes away.
        remove_coin(coin_to_convert);
        add_special_coin_to_list(special_coin);
        Coin coinScript = special_coin.GetComponent<Coin>();
        coinScript.CoinType = coin_type;
        coinScript.sparkle();
        if (play_SFX)
        {
            State.s_sound_script.play_sfx(Sound.SoundFX.CreateSpecialCoin);
        }

        StartCoroutine(scale_special_coin_coroutine(special_coin.transform));
        
        // Listeners are told at once, before the growth finishes.
        if (on_special_coin_spawned_event != null)
            on_special_coin_spawned_event(coin_type, spawn_type);
    }

    /// <summary>
    /// Grows x and y to 1.2597 times their starting values over one second of frame time, leaving z
    /// unchanged. It stops quietly if the coin is destroyed and snaps to the final scale at the
    /// end; an x scale of 1.0 reaches about 1.13 halfway.
    /// </summary>
    private IEnumerator scale_special_coin_coroutine(Transform coin_transform)
    {
        Vector3 initial_scale = coin_transform.localScale;
        Vector3 final_scale = new Vector3(initial_scale.x * FINAL_SPECIAL_COIN_SCALE, initial_scale.y * FINAL_SPECIAL_COIN_SCALE, initial_scale.z);

        for (float t = 0.0f; t < 1.0f; t += Time.deltaTime)
        {
            if (coin_transform == null)
            {
                yield break;
            }
            coin_transform.localScale = Vector3.Lerp(initial_scale, final_scale, t);
            yield return new WaitForEndOfFrame();
        }

        coin_transform.localScale = final_scale;
    }

    /// <summary>
    /// Writes a starting save with one trinket and three special coins (Silver, Red and Blue) at
    /// fixed poses, using the sp_coin keys that load_all_coins and load_special_coins_in_game read.
    /// Only the x angle of each coin is stored, and keys left unwritten load as 0.
    /// </summary>
    public static void setup_first_time_playing()
    {
        PlayerPrefs.SetInt("trinks_saved", 1);
        PlayerPrefs.SetInt("s_trink_set0", 0);
        PlayerPrefs.SetInt("s_trink_member0", 1);
        PlayerPrefs.SetFloat("s_trink_pos_x0", 0.1865917f);
        PlayerPrefs.SetFloat("s_trink_pos_y0", 0.2784545f);
        PlayerPrefs.SetFloat("s_trink_pos_z0", -1.350929f);
        PlayerPrefs.SetFloat("s_trink_angle_x0", 270.0f);
        PlayerPrefs.SetFloat("s_trink_angle_y0", 52.85173f);
        PlayerPrefs.SetFloat("s_trink_angle_z0", 0.0f);
		
        PlayerPrefs.SetInt("sp_coins_saved", 3);

        PlayerPrefs.SetInt("s_sp_coin_type0", Coin.type_to_index(Coin.Type.Silver));
        PlayerPrefs.SetFloat("s_sp_coin_x0", -0.1732925f);
        PlayerPrefs.SetFloat("s_sp_coin_y0", 0.1675164f);
        PlayerPrefs.SetFloat("s_sp_coin_z0", -1.738722f);
        PlayerPrefs.SetFloat("s_sp_coin_ax0", 90.0f);

        PlayerPrefs.SetInt("s_sp_coin_type1", Coin.type_to_index(Coin.Type.Red));
        PlayerPrefs.SetFloat("s_sp_coin_x1", -0.3827879f);
        PlayerPrefs.SetFloat("s_sp_coin_y1", 0.1675164f);
        PlayerPrefs.SetFloat("s_sp_coin_z1", -1.062207f);
        PlayerPrefs.SetFloat("s_sp_coin_ax1", 90.0f);

        PlayerPrefs.SetInt("s_sp_coin_type2", Coin.type_to_index(Coin.Type.Blue));
        PlayerPrefs.SetFloat("s_sp_coin_x2", 0.4126971f);
        PlayerPrefs.SetFloat("s_sp_coin_y2", 0.1675164f);
        PlayerPrefs.SetFloat("s_sp_coin_z2", -0.4546311f);
        PlayerPrefs.SetFloat("s_sp_coin_ax2", 90.0f);
    }

    /// <summary>
    /// Lays 45 flat gold coins: a 6 by 6 grid spaced 0.33 from TRANS_COIN_SPAWN, a row of 5 at z +
    /// 1.954 shifted half a spacing in x, and a row of 4 at z + 2.244 shifted a full spacing. Each
    /// gets a random spin about z and is marked as landed.
    /// </summary>
    private void spawn_coins_android()
    {
        // Start of constants
        const int NUM_TOTAL_COINS_SPAWNED = 45;
        const int NUM_COINS_MAIN_ROWS_SPAWNED = 36;
        const int NUM_COINS_PER_MINI_ROW_SPAWNED = 5;
        const int NUM_COINS_MINI_ROWS_SPAWNED = 4;
        const float MINI_ROW_OFFSET = (DISTANCE_BETWEEN_COIN_SPAWNS_ANDROID / 2.0f);

        const int NUM_COINS_X = 6;
        const int NUM_COINS_Y = 6;
        // End of constants

        for (int i = 0; i < NUM_TOTAL_COINS_SPAWNED; ++i)
        {
            Vector3 spawn_loc = TRANS_COIN_SPAWN.position;

            if (i < NUM_COINS_MAIN_ROWS_SPAWNED)
            {
                // Example: i = 14 gives column 14 % 6 = 2 and row 14 / 6 = 2, so x and z both rise
                // by 0.66.
                spawn_loc.x += (i % NUM_COINS_X) * DISTANCE_BETWEEN_COIN_SPAWNS_ANDROID;
                spawn_loc.z += (i / NUM_COINS_Y) * DISTANCE_BETWEEN_COIN_SPAWNS_ANDROID;
            }
            else if (i < NUM_COINS_MAIN_ROWS_SPAWNED + NUM_COINS_PER_MINI_ROW_SPAWNED)
            {
                int j = i - NUM_COINS_MAIN_ROWS_SPAWNED;
                // Example: i = 38 gives j = 2, so x rises by 2 × 0.33 + 0.165 = 0.825.
                spawn_loc.x += (j % (NUM_COINS_X - 1)) * DISTANCE_BETWEEN_COIN_SPAWNS_ANDROID + MINI_ROW_OFFSET;
                spawn_loc.z += 1.954f;
            }
            else if (i < NUM_COINS_MAIN_ROWS_SPAWNED + NUM_COINS_PER_MINI_ROW_SPAWNED + NUM_COINS_MINI_ROWS_SPAWNED)
            {
                int j = i - (NUM_COINS_MAIN_ROWS_SPAWNED + NUM_COINS_PER_MINI_ROW_SPAWNED);
                spawn_loc.x += (j % (NUM_COINS_X - 1)) * DISTANCE_BETWEEN_COIN_SPAWNS_ANDROID + DISTANCE_BETWEEN_COIN_SPAWNS_ANDROID;
                spawn_loc.z += 2.244f;
            }

            Vector3 coin_rotation = TRANS_COIN_SPAWN.rotation.eulerAngles;
            coin_rotation.z = Random.Range(0.0f, 360.0f);

            GameObject new_coin = Instantiate(PREFAB_GOLD_COIN,
                                              spawn_loc,
                                              Quaternion.Euler(coin_rotation)) as GameObject;

            add_gold_coin_to_list(new_coin, false);

            Coin new_coin_script = new_coin.GetComponent<Coin>();
            new_coin_script.HasLanded = true;
        }
    }

    /// <summary>
    /// Same layout with 7 columns at 0.31 spacing: 42 coins in 6 rows, a row of 6 at z + 1.86 and a
    /// row of 5 at z + 2.17, 53 in all.
    /// </summary>
    private void spawn_coins_ipad()
    {
        // Start of constants
        // 7 coins per row, 53 total
        const int NUM_TOTAL_COINS_SPAWNED = 53;
        const int NUM_COINS_MAIN_ROWS_SPAWNED = 42;
        const int NUM_COINS_PER_MINI_ROW_SPAWNED = 6;
        const int NUM_COINS_MINI_ROWS_SPAWNED = 5;

        const int NUM_COINS_X = 7;
        const int NUM_COINS_Y = 7;
        // End of constants

        Vector3 coin_rotation = TRANS_COIN_SPAWN.rotation.eulerAngles;

        for (int i = 0; i < NUM_TOTAL_COINS_SPAWNED; ++i)
        {
            Vector3 spawn_loc = TRANS_COIN_SPAWN.position;

            if (i < NUM_COINS_MAIN_ROWS_SPAWNED)
            {
                spawn_loc.x += (i % NUM_COINS_X) * DISTANCE_BETWEEN_COIN_SPAWNS_IPAD;
                // NUM_COINS_Y equals NUM_COINS_X, so dividing by it gives the row; i = 41 lands at
                // column 6, row 5.
                spawn_loc.z += (i / NUM_COINS_Y) * DISTANCE_BETWEEN_COIN_SPAWNS_IPAD;
            }
            else if (i < NUM_COINS_MAIN_ROWS_SPAWNED + NUM_COINS_PER_MINI_ROW_SPAWNED)
            {
                int j = i - NUM_COINS_MAIN_ROWS_SPAWNED;
                spawn_loc.x += ((j % (NUM_COINS_X - 1)) * DISTANCE_BETWEEN_COIN_SPAWNS_IPAD + (DISTANCE_BETWEEN_COIN_SPAWNS_IPAD / 2.0f));
                spawn_loc.z += 1.86f;
            }
            else if (i < NUM_COINS_MAIN_ROWS_SPAWNED + NUM_COINS_PER_MINI_ROW_SPAWNED + NUM_COINS_MINI_ROWS_SPAWNED)
            {
                int j = i - (NUM_COINS_MAIN_ROWS_SPAWNED + NUM_COINS_PER_MINI_ROW_SPAWNED);
                spawn_loc.x += ((j % (NUM_COINS_X - 1)) * DISTANCE_BETWEEN_COIN_SPAWNS_IPAD + DISTANCE_BETWEEN_COIN_SPAWNS_IPAD);
                spawn_loc.z += 2.17f;
            }

            // Only z is rewritten on each pass, so reusing one vector still gives every coin its
            // own random spin.
            coin_rotation.z = Random.Range(0.0f, 360.0f);

            GameObject new_coin = Instantiate(PREFAB_GOLD_COIN,
                                              spawn_loc,
                                              Quaternion.Euler(coin_rotation)) as GameObject;

            add_gold_coin_to_list(new_coin, false);

            Coin new_coin_script = new_coin.GetComponent<Coin>();
            new_coin_script.HasLanded = true;
        }
    }

    /// <summary>
    /// Same 45-coin layout as Android with a local 0.33 spacing; each coin's drag is also raised
    /// for a while through temporarily_increase_drag.
    /// </summary>
    private void spawn_coins_iphone()
    {
        const float DISTANCE_OFFSET = 0.33f;

        // Start of constants
        const int NUM_TOTAL_COINS_SPAWNED = 45;
        const int NUM_COINS_MAIN_ROWS_SPAWNED = 36;
        const int NUM_COINS_PER_MINI_ROW_SPAWNED = 5;
        const int NUM_COINS_MINI_ROWS_SPAWNED = 4;

        const int NUM_COINS_X = 6;
        const int NUM_COINS_Y = 6;
        // End of constants

        Vector3 coin_rotation = TRANS_COIN_SPAWN.rotation.eulerAngles;

        for (int i = 0; i < NUM_TOTAL_COINS_SPAWNED; ++i)
        {
            Vector3 spawn_loc = TRANS_COIN_SPAWN.position;

            if (i < NUM_COINS_MAIN_ROWS_SPAWNED)
            {
                spawn_loc.x += (i % NUM_COINS_X) * DISTANCE_OFFSET;
                spawn_loc.z += (i / NUM_COINS_Y) * DISTANCE_OFFSET;
            }
            else if (i < NUM_COINS_MAIN_ROWS_SPAWNED + NUM_COINS_PER_MINI_ROW_SPAWNED)
            {
                int j = i - NUM_COINS_MAIN_ROWS_SPAWNED;
                spawn_loc.x += ((j % (NUM_COINS_X - 1)) * DISTANCE_OFFSET + (DISTANCE_OFFSET / 2.0f));
                spawn_loc.z += 1.954f;
            }
            else if (i < NUM_COINS_MAIN_ROWS_SPAWNED + NUM_COINS_PER_MINI_ROW_SPAWNED + NUM_COINS_MINI_ROWS_SPAWNED)
            {
                int j = i - (NUM_COINS_MAIN_ROWS_SPAWNED + NUM_COINS_PER_MINI_ROW_SPAWNED);
                spawn_loc.x += ((j % (NUM_COINS_X - 1)) * DISTANCE_OFFSET + DISTANCE_OFFSET);
                spawn_loc.z += 2.244f;
            }
            
            coin_rotation.z = Random.Range(0.0f, 360.0f);

            GameObject new_coin = Instantiate(PREFAB_GOLD_COIN,
                                              spawn_loc,
                                              Quaternion.Euler(coin_rotation)) as GameObject;

            add_gold_coin_to_list(new_coin, false);

            Coin new_coin_script = new_coin.GetComponent<Coin>();
            new_coin_script.temporarily_increase_drag();
            new_coin_script.HasLanded = true;
        }
    }

    /// <summary>
    /// Dispatches to the platform's fresh-grid layout; an unknown platform spawns nothing.
    /// </summary>
    private void spawn_coins()
    {
        if (Platforms.platform == Platform.Android)
        {
            spawn_coins_android();
        }
        else if (Platforms.platform == Platform.IPad)
        {
            spawn_coins_ipad();
        }
        else if (Platforms.platform == Platform.IPhone)
        {
            spawn_coins_iphone();
        }
        else
        {
            Debug.LogError("Could not find platform.", this);
        }
    }

    /// <summary>
    /// Pause and quit both lead to the same save; the session_ending flag is not used.
    /// </summary>
    private void on_application_pause(bool session_ending)
    {
        save();
    }

    private void on_application_quit()
    {
        save();
    }

    /// <summary>
    /// Chooses what to save with the same generation cut-offs the start routines use to load: full
    /// state on iPad, on Android above generation 1 and on iPhone above generation 2, otherwise
    /// special coins only. Extras are saved on every known platform.
    /// </summary>
    private void save()
    {
        if (Platforms.platform == Platform.Android)
        {
            if (Utility.device_generation > 1)
            {
                save_all_coins();
            }
            else
            {
                save_special_coins_in_game();
            }
            save_extras();

        }
        else if (Platforms.platform == Platform.IPad)
        {
            save_all_coins();
            save_extras();
        }
        else if (Platforms.platform == Platform.IPhone)
        {
            if (Utility.device_generation > 2)
            {
                save_all_coins();
            }
            else
            {
                save_special_coins_in_game();
            }
            save_extras();
        }
        else
        {
            Debug.LogError("Could not find platform.", this);
        }
    }

    /// <summary>
    /// Stores only type, x and z for each special coin; load_special_coins_in_game puts every coin
    /// back at y 0.17 with the spawn rotation.
    /// </summary>
    public void save_special_coins_in_game()
    {
        if (!m_loaded_special_coins)
        {
            if (Debug.isDebugBuild)
            {
                Debug.LogError("Spawner: attempting to save special coins before load", this);
            }
            return;
        }

        // The count excludes null entries, and the keys use the running count, so they stay contiguous.
        int special_coin_count = 0;

        for (int i = 0; i < m_special_coins_in_game.Count; ++i)
        {
            GameObject special_coin = m_special_coins_in_game[i];
            if (special_coin == null)
            {
                continue;
            }

            special_coin_count += 1;

            Coin special_coin_script = special_coin.GetComponent<Coin>();

            Transform special_coin_transform = special_coin.transform;
            PlayerPrefs.SetInt("s_sp_coin_type" + (special_coin_count - 1).ToString(), Coin.type_to_index(special_coin_script.CoinType));
            PlayerPrefs.SetFloat("s_sp_coin_x" + (special_coin_count - 1).ToString(), special_coin_transform.position.x);
            PlayerPrefs.SetFloat("s_sp_coin_z" + (special_coin_count - 1).ToString(), special_coin_transform.position.z);
        }

        // Entries left from a larger earlier save stay in PlayerPrefs, but the count written here
        // keeps them from being read.
        PlayerPrefs.SetInt("sp_coins_saved", special_coin_count);
    }

    /// <summary>
    /// Rebuilds plain gold coins, box coins and special coins from their PlayerPrefs keys, with
    /// indexes running from 0 to each stored count. Every object is registered and then checked by
    /// destroy_if_out_of_bounds. Both loaded flags end up set, so the save routines will run
    /// afterwards.
    /// </summary>
    private void load_all_coins()
    {
        int num_coins_saved = PlayerPrefs.GetInt("s_nb_coins_saved", 0);

        for (int i = 0; i < num_coins_saved; ++i)
        {
            Vector3 coin_position = new Vector3(PlayerPrefs.GetFloat("s_nbCoinx" + i.ToString(), 0.0f),
                                                PlayerPrefs.GetFloat("s_nbCoiny" + i.ToString(), 0.0f),
                                                PlayerPrefs.GetFloat("s_nbCoinz" + i.ToString(), 0.0f));

            Quaternion coin_rotation = Quaternion.Euler(PlayerPrefs.GetFloat("s_nbCoinax" + i.ToString(), 0.0f),
                                                        PlayerPrefs.GetFloat("s_nbCoinay" + i.ToString(), 0.0f),
                                                        PlayerPrefs.GetFloat("s_nbCoinaz" + i.ToString(), 0.0f));

            // Plain coins are rebuilt from PREFAB_GOLD_COIN and box coins below from
            // PREFAB_GOLD_COIN_W_BOX, so a coin saved as sparkling comes back as a plain box coin.
            GameObject new_coin = (GameObject)Instantiate(PREFAB_GOLD_COIN, coin_position, coin_rotation);

            Coin script = new_coin.GetComponent<Coin>();
            script.HasLanded = true;

            add_gold_coin_to_list(new_coin, false);

            destroy_if_out_of_bounds(new_coin.transform);
        }

        num_coins_saved = PlayerPrefs.GetInt("s_b_coins_saved", 0);

        for (int i = 0; i < num_coins_saved; ++i)
        {
            Vector3 coin_position = new Vector3(PlayerPrefs.GetFloat("s_bCoinx" + i.ToString(), 0.0f),
                                                PlayerPrefs.GetFloat("s_bCoiny" + i.ToString(), 0.0f),
                                                PlayerPrefs.GetFloat("s_bCoinz" + i.ToString(), 0.0f));

            Quaternion coin_rotation = Quaternion.Euler(PlayerPrefs.GetFloat("s_bCoinax" + i.ToString(), 0.0f),
                                                        PlayerPrefs.GetFloat("s_bCoinay" + i.ToString(), 0.0f),
                                                        PlayerPrefs.GetFloat("s_bCoinaz" + i.ToString(), 0.0f));

            GameObject new_coin = (GameObject)Instantiate(PREFAB_GOLD_COIN_W_BOX, coin_position, coin_rotation);

            Coin script = new_coin.GetComponent<Coin>();
            script.HasLanded = true;

            add_gold_coin_to_list(new_coin, true);

            destroy_if_out_of_bounds(new_coin.transform);
        }

        m_loaded_special_coins = true;
        num_coins_saved = PlayerPrefs.GetInt("sp_coins_saved", 0);

        for (int i = 0; i < num_coins_saved; ++i)
        {
            // Retrieve coin "type" from pref. Then apply it to coin objects to place on canvas.
            int coin_type_index = PlayerPrefs.GetInt("s_sp_coin_type" + i.ToString(), 1);
            // Index 1 is used when the type key is missing, and patch_coin_type_per_platform then
            // remaps indexes from older saves.
            coin_type_index = patch_coin_type_per_platform(coin_type_index);
            Coin.Type coin_type = Coin.index_to_type(coin_type_index);

            Vector3 coin_position = new Vector3(PlayerPrefs.GetFloat("s_sp_coin_x" + i.ToString(), 0.0f),
                                                PlayerPrefs.GetFloat("s_sp_coin_y" + i.ToString(), 0.0f),
                                                PlayerPrefs.GetFloat("s_sp_coin_z" + i.ToString(), 0.0f));

            Quaternion coin_rotation = Quaternion.Euler(PlayerPrefs.GetFloat("s_sp_coin_ax" + i.ToString(), 0.0f),
                                                        PlayerPrefs.GetFloat("s_sp_coin_ay" + i.ToString(), 0.0f),
                                                        PlayerPrefs.GetFloat("s_sp_coin_az" + i.ToString(), 0.0f));
            GameObject speical_coin = (GameObject)Instantiate(PREFAB_SPECIAL_COINS[coin_type_index], coin_position, coin_rotation);

            // Giant coins keep their prefab scale; others get the modifier on x and y only.
            if (coin_type != Coin.Type.Giant)
            {
                Transform coin_transform = speical_coin.transform;
                Vector3 coin_scale = coin_transform.localScale;
                coin_scale.x *= SPECIAL_COIN_SCALE_MODIFIER.Value;
                coin_scale.y *= SPECIAL_COIN_SCALE_MODIFIER.Value;
                coin_transform.localScale = coin_scale;
            }

            add_special_coin_to_list(speical_coin);

            // Only Giant and Orange coins are marked as landed when the full field is loaded.
            if (coin_type == Coin.Type.Giant || coin_type == Coin.Type.Orange)
            {
                Coin special_coin_script = speical_coin.GetComponent<Coin>();
                special_coin_script.HasLanded = true;
            }

            destroy_if_out_of_bounds(speical_coin.transform);
        }

        loaded_data = true;
    }

    // Given the coin prefab index read from a save file and an implicit platform, converts that index
    // to account for the fact that some player are loading save data from a platform that did not
    // have certain special coins available
    private static int patch_coin_type_per_platform(int coin_prefab_index) {
        // Only alter existing players
        if (State.IsNewPlayer) {
            return coin_prefab_index;
        }

        if (Platforms.platform == Platform.IPhone && sGame.get_previous_version() < 9.2f)
        {
            // Example: on iPhone an old saved index 7 becomes 8, while 5 and 12 are left alone.
            if (coin_prefab_index > 5 && coin_prefab_index < 12)
            {
                return coin_prefab_index + 1;
            }
        }
        else if (Platforms.platform == Platform.IPad && sGame.get_previous_version() < 5.1f)
        {
            // iPad's range starts one lower, so indexes 5 through 11 move up by one.
            if (coin_prefab_index > 4 && coin_prefab_index < 12)
            {
                return coin_prefab_index + 1;
            }
        }
        else if (Platforms.platform == Platform.Android && Platforms.isAmazon == false && sGame.get_previous_version() < 3.6f) {
            // Amazon Android builds keep their indexes unchanged.
            if (coin_prefab_index > 5 && coin_prefab_index < 12) {
                return coin_prefab_index + 1;
            }
        }

        return coin_prefab_index;
    }

    /// <summary>
    /// Mirror of load_all_coins: writes each non-null coin's position and Euler angles under
    /// contiguous indexes, followed by each list's count. It refuses to run until load_all_coins
    /// has set loaded_data.
    /// </summary>
    private void save_all_coins()
    {
        if (!loaded_data)
        {
            Debug.LogWarning("Spawner: Trying to save unloaded data", this);
            return;
        }

        int gold_coin_count = 0;

        for (int i = 0; i < m_gold_coins_in_game.Count; ++i)
        {
            GameObject gold_coin = m_gold_coins_in_game[i];
            if (gold_coin == null)
            {
                continue;
            }

            gold_coin_count += 1;
            
            Transform trans_gold_coin = gold_coin.transform;
            PlayerPrefs.SetFloat("s_nbCoinx" + (gold_coin_count - 1).ToString(), trans_gold_coin.position.x);
            PlayerPrefs.SetFloat("s_nbCoiny" + (gold_coin_count - 1).ToString(), trans_gold_coin.position.y);
            PlayerPrefs.SetFloat("s_nbCoinz" + (gold_coin_count - 1).ToString(), trans_gold_coin.position.z);
            PlayerPrefs.SetFloat("s_nbCoinax" + (gold_coin_count - 1).ToString(), trans_gold_coin.eulerAngles.x);
            PlayerPrefs.SetFloat("s_nbCoinay" + (gold_coin_count - 1).ToString(), trans_gold_coin.eulerAngles.y);
            PlayerPrefs.SetFloat("s_nbCoinaz" + (gold_coin_count - 1).ToString(), trans_gold_coin.eulerAngles.z);
        }

        PlayerPrefs.SetInt("s_nb_coins_saved", gold_coin_count);

        gold_coin_count = 0;

        for (int i = 0; i < m_gold_coins_using_box_in_game.Count; ++i)
        {
            GameObject gold_coin = m_gold_coins_using_box_in_game[i];
            if (gold_coin == null)
            {
                continue;
            }

            gold_coin_count += 1;

            Transform trans_gold_coin = gold_coin.transform;
            PlayerPrefs.SetFloat("s_bCoinx" + (gold_coin_count - 1).ToString(), trans_gold_coin.position.x);
            PlayerPrefs.SetFloat("s_bCoiny" + (gold_coin_count - 1).ToString(), trans_gold_coin.position.y);
            PlayerPrefs.SetFloat("s_bCoinz" + (gold_coin_count - 1).ToString(), trans_gold_coin.position.z);
            PlayerPrefs.SetFloat("s_bCoinax" + (gold_coin_count - 1).ToString(), trans_gold_coin.eulerAngles.x);
            PlayerPrefs.SetFloat("s_bCoinay" + (gold_coin_count - 1).ToString(), trans_gold_coin.eulerAngles.y);
            PlayerPrefs.SetFloat("s_bCoinaz" + (gold_coin_count - 1).ToString(), trans_gold_coin.eulerAngles.z);
        }

        PlayerPrefs.SetInt("s_b_coins_saved", gold_coin_count);


        int special_coin_count = 0;

        for (int i = 0; i < m_special_coins_in_game.Count; ++i)
        {
            GameObject special_coin = m_special_coins_in_game[i];
            if (special_coin == null)
            {
                continue;
            }

            special_coin_count += 1;

            Transform special_coin_transform = special_coin.transform;
            Coin special_coin_script = special_coin.GetComponent<Coin>();
            PlayerPrefs.SetInt("s_sp_coin_type" + (special_coin_count - 1).ToString(), Coin.type_to_index(special_coin_script.CoinType));
            PlayerPrefs.SetFloat("s_sp_coin_x" + (special_coin_count - 1).ToString(), special_coin_transform.position.x);
            PlayerPrefs.SetFloat("s_sp_coin_y" + (special_coin_count - 1).ToString(), special_coin_transform.position.y);
            PlayerPrefs.SetFloat("s_sp_coin_z" + (special_coin_count - 1).ToString(), special_coin_transform.position.z);
            PlayerPrefs.SetFloat("s_sp_coin_ax" + (special_coin_count - 1).ToString(), special_coin_transform.eulerAngles.x);
            PlayerPrefs.SetFloat("s_sp_coin_ay" + (special_coin_count - 1).ToString(), special_coin_transform.eulerAngles.y);
            PlayerPrefs.SetFloat("s_sp_coin_az" + (special_coin_count - 1).ToString(), special_coin_transform.eulerAngles.z);
        }

        PlayerPrefs.SetInt("sp_coins_saved", special_coin_count);
    }

    /// <summary>
    /// Loads special coins only, at their saved x and z, a fixed y of 0.17 and TRANS_COIN_SPAWN's
    /// rotation, then removes any lying outside the machine. Only Giant coins are marked as landed
    /// here, and on iPhone each coin's drag is raised for a while.
    /// </summary>
    private void load_special_coins_in_game()
    {
        m_loaded_special_coins = true;

        int num_coins_saved = PlayerPrefs.GetInt("sp_coins_saved", 0);

        for (int i = 0; i < num_coins_saved; ++i)
        {
            int coin_type_index = PlayerPrefs.GetInt("s_sp_coin_type" + i.ToString(), 1);
            coin_type_index = patch_coin_type_per_platform(coin_type_index);

            Vector3 coin_position = new Vector3(
                PlayerPrefs.GetFloat("s_sp_coin_x" + i.ToString(), 0.0f),
                0.17f,
                PlayerPrefs.GetFloat("s_sp_coin_z" + i.ToString(), 0.0f));

            Coin.Type coin_type = Coin.index_to_type(coin_type_index);
            // The index goes through index_to_type and back through type_to_index before it picks
            // the prefab.
            GameObject special_coin = (GameObject)Instantiate(PREFAB_SPECIAL_COINS[Coin.type_to_index(coin_type)], coin_position, TRANS_COIN_SPAWN.rotation);

            if (coin_type != Coin.Type.Giant)
            {
                Transform coin_transform = special_coin.transform;
                Vector3 coin_scale = coin_transform.localScale;
                coin_scale.x *= SPECIAL_COIN_SCALE_MODIFIER.Value;
                coin_scale.y *= SPECIAL_COIN_SCALE_MODIFIER.Value;
                coin_transform.localScale = coin_scale;
            }

            add_special_coin_to_list(special_coin);

            Coin special_coin_script = special_coin.GetComponent<Coin>();
            if (special_coin_script) {
                if (Platforms.platform == Platform.IPhone) {
                    special_coin_script.temporarily_increase_drag();
                }

                if (coin_type == Coin.Type.Giant) {
                    special_coin_script.HasLanded = true;
                }
            }

            destroy_if_out_of_bounds(special_coin.transform);
        }
    }

    /// <summary>
    /// The bounds are inclusive, so a coin exactly on LOAD_MAX_X stays. Removal goes through
    /// remove_coin, so the object leaves its list as well as the scene.
    /// </summary>
    private void destroy_if_out_of_bounds(Transform coin_transform)
    {
        if (coin_transform.position.x < LOAD_MIN_X ||
			coin_transform.position.x > LOAD_MAX_X ||
			coin_transform.position.y < LOAD_MIN_Y ||
			coin_transform.position.y > LOAD_MAX_Y ||
			coin_transform.position.z < LOAD_MIN_Z ||
			coin_transform.position.z > LOAD_MAX_Z)
        {
            remove_coin(coin_transform.gameObject);
        }
    }

    /// <summary>
    /// Each of the seven conversions picks its own random coin and does nothing if none is found;
    /// only the first three play the creation sound.
    /// </summary>
    public void perform_level_bonus_silver_coin()
    {
        for (int i = 0; i < NUM_OF_SILVER_COINS_SPAWNED_FROM_LEVEL_BONUS; ++i)
        {
            convert_random_coin_to_specific_special(Coin.Type.Silver,
                                                    i < NUM_OF_SPARKLE_SILVER_COINS_FROM_LEVEL_BONUS,
                                                    SpecialCoinSpawnType.LevelReward);
        }
    }

    /// <summary>
    /// Saves at once and tags the change as DebugCheat.
    /// </summary>
    public void ADD_SHAKE_POINTS_CHEAT(int points)
    {
        add_shake_points(points, true, ShakePointsTransactionType.DebugCheat);
    }

    /// <summary>
    /// Every entry is equally likely, so a type present in both lists counts twice. Example: at a
    /// level between min_level_30_xp_coin and min_level_50_xp_coin, XP15 and XP30 join the
    /// platform's base types.
    /// </summary>
    private Coin.Type get_random_spawnable_special_coin_type()
    {
        var xp_coin_types = get_xp_coin_types_from_level(Progression.CurrentLevel);
        List<Coin.Type> combined_spawnable_types = new List<Coin.Type>(m_spawnable_base_special_coin_types);
        combined_spawnable_types.AddRange(xp_coin_types);
        return get_random_coin_type_from_list(combined_spawnable_types);
    }

    /// <summary>
    /// The highest threshold the level meets decides the pool. From level-50 thresholds up, each
    /// step adds a larger XP type and drops the smallest one; below min_level_15_xp_coin no XP
    /// types are added.
    /// </summary>
    private static List<Coin.Type> get_xp_coin_types_from_level(int level)
    {
        var xp_coin_types = new List<Coin.Type>();
        if (level >= Progression.min_level_100_xp_coin)
        {
            xp_coin_types.Add(Coin.Type.XP50);
            xp_coin_types.Add(Coin.Type.XP75);
            xp_coin_types.Add(Coin.Type.XP100);
        }
        else if (level >= Progression.min_level_75_xp_coin)
        {
            xp_coin_types.Add(Coin.Type.XP30);
            xp_coin_types.Add(Coin.Type.XP50);
            xp_coin_types.Add(Coin.Type.XP75);
        }
        else if (level >= Progression.min_level_50_xp_coin)
        {
            xp_coin_types.Add(Coin.Type.XP15);
            xp_coin_types.Add(Coin.Type.XP30);
            xp_coin_types.Add(Coin.Type.XP50);
        }
        else if (level >= Progression.min_level_30_xp_coin)
        {
            xp_coin_types.Add(Coin.Type.XP15);
            xp_coin_types.Add(Coin.Type.XP30);
        }
        else if (level >= Progression.min_level_15_xp_coin)
        {
            xp_coin_types.Add(Coin.Type.XP15);
        }
        return xp_coin_types;
    }
    /// <summary>
    /// Falls back to Gold on a null or empty list.
    /// </summary>
    private static Coin.Type get_random_coin_type_from_list(List<Coin.Type> coin_type_list)
    {
        if (coin_type_list == null || coin_type_list.Count == 0)
        {
            if (Debug.isDebugBuild)
            {
                Debug.LogWarning("get_random_coin_type_from_list() was passed an empty list");
            }
            return Coin.Type.Gold;
        }

        return coin_type_list[Random.Range(0, coin_type_list.Count)];
    }

    /// <summary>
    /// Stores each extra's save string under extra0, extra1 and so on, and the count under
    /// NUM_EXTRAS_SAVED_PREF. It refuses to run before load_extras has finished.
    /// </summary>
    public void save_extras()
    {
        if (!m_loaded_extras)
        {
            if (Debug.isDebugBuild)
            {
                Debug.LogError("Spawner: attempting to save extras before load.", this);
            }
            return;
        }

        int extras_to_save = 0;

        for (int i = 0; i < m_extras_in_game.Count; ++i)
        {
            GameObject extra = m_extras_in_game[i];
            if (extra == null)
            {
                continue;
            }

            Extra extra_script = extra.GetComponent<Extra>();
            if (extra_script != null)
            {
                PlayerPrefs.SetString("extra" + extras_to_save.ToString(), extra_script.save());
            }

            extras_to_save += 1;
        }

        PlayerPrefs.SetInt(NUM_EXTRAS_SAVED_PREF, extras_to_save);
    }

    /// <summary>
    /// Reads each saved string, takes its type name, and instantiates every entry in
    /// m_extra_prefabs with that type_name. The full string goes to Extra.load before the object is
    /// tracked. Missing keys read as empty strings and are skipped.
    /// </summary>
    public void load_extras()
    {
        int num_extras_saved = PlayerPrefs.GetInt(NUM_EXTRAS_SAVED_PREF, 0);

        for (int i = 0; i < num_extras_saved; ++i)
        {
            string extra_pref_string = PlayerPrefs.GetString("extra" + i.ToString());
            string extra_type_name = get_extra_type_name_from_pref(extra_pref_string);
            if (string.IsNullOrEmpty(extra_type_name) == false)
            {
                // Find the matching prefab by type name
                for (int j = 0; j < m_extra_prefabs.Count; ++j)
                {
                    if (m_extra_prefabs[j].type_name == extra_type_name)
                    {
                        GameObject newExtra = Instantiate(m_extra_prefabs[j].prefab) as GameObject;
                        if (newExtra != null)
                        {
                            Extra extra_script = newExtra.GetComponent<Extra>();
                            if (extra_script != null)
                            {
                                extra_script.load(extra_pref_string);
                                add_extra(newExtra);
                            }
                        }
                    }
                }
            }
        }

        // Set even when nothing was loaded, so a first run can still save extras later.
        m_loaded_extras = true;
    }

    /// <summary>
    /// Returns the text before the first '|', or the whole string when it has none.
    /// </summary>
    private static string get_extra_type_name_from_pref(string save_string)
    {
        string[] split = save_string.Split(new char[] { '|' });
        if (split.Length > 0)
        {
            return split[0];
        }
        return string.Empty;
    }

    /// <summary>
    /// Null is ignored, so only real objects are tracked and saved.
    /// </summary>
    public void add_extra(GameObject extra)
    {
        if (extra != null)
        {
            m_extras_in_game.Add(extra);
        }
    }

    /// <summary>
    /// List.Remove drops only the first matching entry; a null argument is ignored.
    /// </summary>
    public void remove_extra(GameObject extra)
    {
        if (extra != null)
        {
            m_extras_in_game.Remove(extra);
        }
    }
}
