/*
 * Yes/no popup that shows a dozer-dollar cost read from a PuzzleBoard parameter; answering no
 * dismisses it and then reshows the previous popup.
 */
using System;
using UnityEngine;

public class PopupWindowSpendDozerDollarsBase : PopupWindowYesNoQuestionBase {
    // EDITOR VARIABLES
    [SerializeField] TextMesh m_cost_textmesh;

    // PRIVATE VARIABLES
	protected int m_dozer_dollar_cost;
    protected bool m_show_last_popup_on_dismiss;

    protected override void validity_checks()
    {
	}

	// PRIVATE FUNCTIONS
    protected override void button_hit_no()
    {
        // The flag is read in on_dismiss_end, which runs from OnDestroy after this window is
        // unregistered, so show_last_popup reaches the window registered before it.
        m_show_last_popup_on_dismiss = true;
        dismiss();
	}

	protected override void on_dismiss_end() {
        if (m_show_last_popup_on_dismiss) {
            if (State.s_popup_window_manager) {
                State.s_popup_window_manager.show_last_popup();
            }
        }
    }

    protected override void handle_parameter(PopupWindowParam param)
    {
        // The base handles the shared parameter types first; only PuzzleBoard is added here.
        base.handle_parameter(param);
        PopupWindowParam.Type param_type = param.get_type();

        switch (param_type)
        {
            case PopupWindowParam.Type.PuzzleBoard:
                if (param.get_object() is PuzzleBoard)
                {
                    register_dozer_dollar_cost((param.get_object() as PuzzleBoard).get_unlock_cost());
                }
                else if (Debug.isDebugBuild)
                {
                    Debug.LogError("PuzzleBoard param is not a puzzle board with timer", this);
                }
                break;
        }
    }

    protected void register_dozer_dollar_cost(int cost)
    {
        m_dozer_dollar_cost = cost;

        if (m_cost_textmesh) {
            // For a cost of 25 the label reads "x 25".
            m_cost_textmesh.text = "x " + cost.ToString();
        }
    }
}
