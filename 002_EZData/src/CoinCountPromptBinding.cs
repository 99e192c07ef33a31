/*
 * Shows a coin count label. When tapped, it opens the sale popup if an in-app sale is active and
 * the social screen otherwise, then hides itself.
 */
using UnityEngine;

public class CoinCountPromptBinding : MonoBehaviour
{
  [SerializeField] private UILabel m_label;
  
  [SerializeField] private GameObject m_iap_sale_popup_window;
  
  public void activate(string text_to_display)
  {
    gameObject.SetActive(true);
    if (m_label != null)
    {
      m_label.text = text_to_display;
    }
  }
 
  public void OnClick()
  {
    // If there is no popup window manager, the tap only hides the prompt.
    if (State.s_popup_window_manager)
    {
      if ( InAppPurchasing.SaleActive ){
        State.s_popup_window_manager.show_popup_window( m_iap_sale_popup_window );
      }
      else{        
        State.s_menus_script.show_social_screen_on_has_gifts();
      }
    }
   gameObject.SetActive(false);
  }
}
