/*
 * Sets up the welcome screen: it applies offline coin regeneration, shows either a coin-count
 * prompt for new players or the welcome screen, and runs a loading countdown before enabling the
 * continue button. Touches arrive through the InputManager event and are handled only while the
 * current screen is Welcome. Press, drag and release phases colour the two button labels, and
 * release on the pressed button acts on it.
 */
using UnityEngine;
using System.Collections;

public class WelcomeScreen : MonoBehaviour
{
    //EDITOR VARIABLES
    [SerializeField] public Renderer RENDERER_T_CONTINUE;
    [SerializeField] public GameObject OBJ_B_CONTINUE;
    [SerializeField] public TextMesh TEXT_COINS_GAINED;
    [SerializeField] public TextMesh TEXT_OFFLINE_RATE;
    [SerializeField] public TextMesh TEXT_ONLINE_RATE;
    [SerializeField] public TextMesh TEXT_COIN_INCOME_RULES_2;
    [SerializeField] public GameObject OBJ_B_WHY;
    [SerializeField] public Renderer RENDERER_T_WHY;
    public TextMesh TEXT_LOADING;

    GameObject m_down_button;
    Color BUTTON_UP_COLOR = Color.black;
    Color BUTTON_DOWN_COLOR = Color.white;

    // functions related to my singleton
    void Awake() 
    {
        State.s_welcome_screen_script = this;
        // Subscribes once in Awake; the handler itself ignores touches on other screens.
        InputManager.on_game_object_touched_event += on_touched_event;
    }
    public void awake_welcome_screen()
    {
    }
    public void start_welcome_screen()
    {
        set_rendering();
        Pan_Player.offline_coin_regen();
        enabled = true;

        // The countdown below starts in both branches, so the continue button is activated even
        // when a new player is sent straight to Main.
        should_show_popup_or_welcome_screen();

        loading_countdown();
    }

    //
    // PUBLIC FUNCTIONS
    //

    void should_show_popup_or_welcome_screen() {
        CoinCountPromptBinding prompt = TutorialPromptManager.get_instance().get_coin_count_prompt();

        if (State.IsNewPlayer && prompt != null) {
            prompt.gameObject.SetActive(true);
            prompt.activate("You have\n" + State.PlayerCoins + " coins.");
            Menus.set_screen(ScreenType.Main, false);
        }
        else {
            show_welcome_screen();
        }
    }
    public void show_welcome_screen() {
        enabled = true;
        update_welcome_screen_text();
        display_coins_gained_message();

        Menus.set_screen(ScreenType.Welcome, true);
        State.s_collections_manager_script.close_collections_menu();
        State.s_puzzle_screen_script.close_puzzle_screen();
    }

    //
    // PRIVATE FUNCTIONS
    //

    void display_coins_gained_message() {
        int coins_gained = Pan_Player.get_offline_coins_regenerated();

        if (Pan_Player.is_offline_regen_blocked_by_limit())
        {
            TEXT_COINS_GAINED.text = "You already have\nmore coins than the Coin\nRegeneration Limit.";
        }
        else
        {
            TEXT_COINS_GAINED.text = "While you were offline\nyou gained " + coins_gained;

            // Example: 1 gives "you gained 1 Coin.", while 0 or 2 give "Coins.".
            if (coins_gained != 1)
                TEXT_COINS_GAINED.text += " Coins.";
            else
                TEXT_COINS_GAINED.text += " Coin.";
        }
    }
    void loading_countdown() {
        StartCoroutine(loading_countdown_coroutine());
    }
    IEnumerator loading_countdown_coroutine() {
        // The countdown runs only when device_generation is below num_generations, waiting 1.7 s
        // in total (0.4 + 0.4 + 0.35 + 0.25 + 0.15 + 0.15); otherwise the continue button appears
        // within the StartCoroutine call itself.
        if (Utility.device_generation < Utility.num_generations) {

            yield return new WaitForSeconds(0.4f);
            TEXT_LOADING.text = "Loading\n5";

            yield return new WaitForSeconds(0.4f);
            TEXT_LOADING.text = "Loading\n4";

            yield return new WaitForSeconds(0.35f);
            TEXT_LOADING.text = "Loading\n3";

            yield return new WaitForSeconds(0.25f);
            TEXT_LOADING.text = "Loading\n2";

            yield return new WaitForSeconds(0.15f);
            TEXT_LOADING.text = "Loading\n1";

            yield return new WaitForSeconds(0.15f);
        }

        TEXT_LOADING.text = string.Empty;
        OBJ_B_CONTINUE.SetActive(true);
        RENDERER_T_CONTINUE.material.color = BUTTON_UP_COLOR;
    }
    void set_rendering() {
        Color color = new Color();

        // Reading renderer.material gives this renderer its own material instance, so the 0.8
        // alpha affects only this object.
        color = this.renderer.material.color;
        color.a = 0.8f;
        this.renderer.material.color = color;

        RENDERER_T_CONTINUE.material.color = BUTTON_UP_COLOR;
        // A render queue of 10000 draws the button labels after materials with lower queues.
        RENDERER_T_CONTINUE.material.renderQueue = 10000;

        RENDERER_T_WHY.material.color = BUTTON_UP_COLOR;
        RENDERER_T_WHY.material.renderQueue = 10000;
    }
    void update_welcome_screen_text() {
        TEXT_OFFLINE_RATE.text = State.get_bonus_offline_minutes_per_coin().ToString() + " Minutes";
        TEXT_ONLINE_RATE.text = State.BONUS_ONLINE_SECONDS_PER_COIN[State.s_coin_regen_bonus_index].ToString() + " Seconds";
        TEXT_COIN_INCOME_RULES_2.text = State.get_regen_limit().ToString() + " Coins";
    }

    void on_touched_event(GameObject touched_object, Vector3 intersection_point, Vector2 touch_position, TouchPhase touch_phase) 
    {
        if (Menus.CurrentScreen != ScreenType.Welcome)
            return;
        
        // Example: pressing Continue highlights it; dragging onto another object highlights that
        // object, then button_cancel resets both labels; releasing back on Continue still triggers
        // button_up because m_down_button is kept.
        if (touch_phase == TouchPhase.Began) 
        {
            m_down_button = touched_object;
            
            button_down(touched_object);
        } 
        else if (touch_phase == TouchPhase.Ended) 
        {
            // On release the touched object is highlighted first and then reset by button_up or
            // button_cancel when the pressed object is not null.
            button_down(touched_object);
            
            if (touched_object == m_down_button)
            {
                button_up(touched_object);
            }
            else 
            {
                button_cancel(m_down_button);
            }
        } 
        else 
        {
            button_down(touched_object);
            
            if (touched_object != m_down_button)
            {
                button_cancel(m_down_button);
            }
        }
    }

    void button_down(GameObject touched_object)
    {
        if(touched_object == null)
            return;

        if(touched_object == OBJ_B_CONTINUE)
            RENDERER_T_CONTINUE.material.color = BUTTON_DOWN_COLOR;
        
        if(touched_object == OBJ_B_WHY)
            RENDERER_T_WHY.material.color = BUTTON_DOWN_COLOR;
    }

    void button_up(GameObject touched_object)
    {
        if(touched_object == null)
            return;
        
        // The prompt is looked up before the colours are reset, and Why opens it only when the
        // manager returns one.
        WhyCoinLimitPromptBinding prompt = TutorialPromptManager.get_instance().get_why_coin_limit_prompt();
        
        button_cancel(touched_object);
        
        if (touched_object == OBJ_B_CONTINUE) 
        {
            Menus.set_screen(ScreenType.Main, false);
        }
        else if (touched_object == OBJ_B_WHY && prompt != null) 
        {
            prompt.gameObject.SetActive(true);
        }
    }

    void button_cancel(GameObject touched_object)
    {
        // Resets both button labels whatever object is passed; only null is ignored.
        if(touched_object == null)
            return;

        RENDERER_T_CONTINUE.material.color = BUTTON_UP_COLOR;
        RENDERER_T_WHY.material.color = BUTTON_UP_COLOR;
    }
}
