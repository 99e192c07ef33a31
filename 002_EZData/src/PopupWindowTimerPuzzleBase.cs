/*
 * Base for timed puzzle popups that adds a play-now button on top of yes and no. Play-now requires
 * network reachability and shows a three-second status message otherwise. With a network, it
 * passes the URL registered from an ExternalUrl param to UtilityToolsAndroid.openMarket, flagging
 * Amazon platforms. Before a URL is registered, play-now does nothing.
 */
using UnityEngine;

public class PopupWindowTimerPuzzleBase : PopupWindowYesNoQuestionBase {

    [SerializeField]
    private GameObject m_play_now_button;

    private string m_external_url = string.Empty;

    protected override void validity_checks ()
    {
    }

    public override bool button_up_popup_window(GameObject touched_object)
    {
        // Yes and no colliders are checked first, so a collider shared with play-now counts as yes
        // or no.
        if (base.button_up_popup_window(touched_object))
        {
            return true;
        }
        
        if (touched_object == m_play_now_button)
        {
            button_hit_play_now();
            return true;
        }
        
        return false;
    }

    protected void button_hit_play_now()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			StatusMessage.show_message("Internet Connection Required", 3f);
			return;
		}
		if (!string.IsNullOrEmpty(m_external_url))
		{
            UtilityToolsAndroid.openMarket(m_external_url, isAmazon: Platforms.isAmazon);
		}
    }

    #region PopupWindowParam

    protected override void handle_parameter(PopupWindowParam param)
    {
        base.handle_parameter(param);
        
        PopupWindowParam.Type type = param.get_type();
        
        switch(type)
        {
            case PopupWindowParam.Type.ExternalUrl:
                if (param.get_object() is string)
                {
                    register_external_url(param.get_object() as string);
                }
                else if (Debug.isDebugBuild)
                {
                    Debug.LogError ("ExternalUrl param is not a string", this);
                }
                break;
        }
    }

    private void register_external_url(string url)
    {
        // A null or empty URL is logged and the previous URL is kept.
        if (string.IsNullOrEmpty(url))
        {
            Debug.LogError("url is IsNullOrEmpty", this);
            return;
        }
        
        m_external_url = url;
    }

    #endregion
}
