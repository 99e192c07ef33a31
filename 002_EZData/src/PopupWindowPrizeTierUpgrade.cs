/*
 * Confirms spending the fixed price CollectionsManager.EXTRA_TIER_UNLOCK_COST to unlock extra
 * prize tiers of a collection. A Collection param registers the collection and sets three textures
 * from the collections manager based on how many sets are completed. Yes either spends, plays a
 * sound, unlocks the tiers and dismisses, or hides this window and opens the insufficient-funds
 * popup with this window's display texture and the collection. The resource bar is on from show
 * end until hide or dismiss end.
 */
using UnityEngine;

public class PopupWindowPrizeTierUpgrade : PopupWindowYesNoQuestionBase {
    [SerializeField]
    private GameObject m_display_area_texture;
    [SerializeField]
    private GameObject m_before_upgrade;
    [SerializeField]
    private GameObject m_after_upgrade;
    [SerializeField]
    private GameObject m_popup_window_insufficient_dd;

    private Collection m_collection;

    protected override void validity_checks ()
    {
    }

    protected override void button_hit_yes()
    {
        if (m_collection == null)
        {
            Debug.LogError("m_collection is null", this);
            return;
        }

        // The cost is a constant, not taken from the collection.
        int dozer_dollar_cost = CollectionsManager.EXTRA_TIER_UNLOCK_COST;

        if (State.has_enough_dozer_dollars(dozer_dollar_cost))
        {
            State.spend_dozer_dollars(dozer_dollar_cost, 
                                      State.DozerDollarSpendType.UnlockPrizeLineTier,
                                      m_collection.get_prize_line_name());
            // The sound script is optional, and the purchase goes ahead without it.
            if (State.s_sound_script)
            {
                State.s_sound_script.play_sfx(Sound.SoundFX.TierUpgrade);
            }
            // Tiers are unlocked only after the spend call.
            m_collection.unlock_tiers();
            dismiss();
        }
        else
        {
            hide();
            show_insufficient_dozer_dollar_popup();
        }
    }

    protected override void button_hit_no()
    {
        dismiss();
    }

    protected override void on_dismiss_end()
    {
        ResourceBar.Visibility = false;
    }

    protected override void on_show_end()
    {
        ResourceBar.Visibility = true;
        // Cleared after the first show completes, so later shows of this instance run with
        // m_animate_in false.
        m_animate_in = false;
    }

    protected override void on_hide_end()
    {
        ResourceBar.Visibility = false;
    }

    #region PopupWindowParam
    
    protected override void handle_parameter(PopupWindowParam param)
    {
        base.handle_parameter(param);
        
        PopupWindowParam.Type type = param.get_type();
        
        switch(type)
        {
            case PopupWindowParam.Type.Collection:
                if (param.get_object() is Collection)
                {
                    register_collection(param.get_object() as Collection);
                }
                else if (Debug.isDebugBuild)
                {
                    Debug.LogError ("Collection param is not a collection", this);
                }
                break;
        }
    }

    private void register_collection (Collection collection)
    {
        if (collection == null)
        {
            Debug.LogError("collection is null", this);
            return;
        }
        m_collection = collection;

        // The completed count is clamped twice because the two texture arrays are indexed with
        // different upper limits: base tier textures up to DOZER_DOLLAR_TIER and extra ones up to
        // MAX_TIER. A count of -1 gives 0 for both, and a count above MAX_TIER gives
        // DOZER_DOLLAR_TIER and MAX_TIER.
        int sets_completed = m_collection.number_sets_completed();
        int sets_completed_0_6_clamp = Mathf.Clamp(sets_completed, 0, Collection.DOZER_DOLLAR_TIER);
        int sets_completed_0_9_clamp = Mathf.Clamp(sets_completed, 0, Collection.MAX_TIER);

        // All five checks must pass, including both selected textures being non-null. Otherwise
        // none of the three textures is set and only an error is logged.
        if (State.s_collections_manager_script &&
            State.s_collections_manager_script.TEXTURE_LOCK_AND_TIERS != null &&
            State.s_collections_manager_script.TEXTURE_LOCK_AND_TIERS[sets_completed_0_6_clamp] &&
            State.s_collections_manager_script.TEXTURE_LOCK_AND_TIERS_EXTRA != null &&
            State.s_collections_manager_script.TEXTURE_LOCK_AND_TIERS_EXTRA[sets_completed_0_9_clamp] )
        {
            // The main display and the after image both show the extra tier texture, while the
            // before image shows the base tier texture.
            UnityHelper.set_texture(m_display_area_texture,
                                    State.s_collections_manager_script.TEXTURE_LOCK_AND_TIERS_EXTRA[sets_completed_0_9_clamp]);

            UnityHelper.set_texture(m_before_upgrade,
                                    State.s_collections_manager_script.TEXTURE_LOCK_AND_TIERS[sets_completed_0_6_clamp]);

            UnityHelper.set_texture(m_after_upgrade,
                                    State.s_collections_manager_script.TEXTURE_LOCK_AND_TIERS_EXTRA[sets_completed_0_9_clamp]);
        }
        else
        {
            Debug.LogError(this + ": something is null", this);
        }
    }

    #endregion

    private void show_insufficient_dozer_dollar_popup ()
    {
        if (m_collection == null)
        {
            Debug.LogError("m_collection is null", this);
            return;
        }
        
        if (m_display_area_texture == null)
        {
            Debug.LogError("m_display_area_texture is null", this);
            return;
        }
        
        // With no popup manager the method returns without logging.
        if (!State.s_popup_window_manager)
        {
            return;
        }
        
        // Two params pass the display texture and the collection to the insufficient-funds popup,
        // and both are destroyed right after the call.
        PopupWindowParam param1 = ScriptableObject.CreateInstance<PopupWindowParam>();
        PopupWindowParam param2 = ScriptableObject.CreateInstance<PopupWindowParam>();
        param1.init(PopupWindowParam.Type.DisplayTexture, UnityHelper.get_texture(m_display_area_texture));
        param2.init(PopupWindowParam.Type.Collection, m_collection);
        State.s_popup_window_manager.show_popup_window(m_popup_window_insufficient_dd, param1, param2);
        Object.Destroy(param1);
        Object.Destroy(param2);
    }
}
