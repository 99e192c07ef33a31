/*
 * Shows a prompt body, an optional arrow and a black text message, layered through material render
 * queues. A static count of displayed prompts puts each newly displayed prompt in a band above
 * those already showing, and hide lowers that count again.
 */
using UnityEngine;

[System.Serializable]
public class ArrowPrompt : MonoBehaviour 
{
  [SerializeField] private GameObject m_body;
  [SerializeField] private GameObject m_arrow;
  [SerializeField] private TextMesh m_message;
  [SerializeField] public int RENDER_QUEUE_TEXT_DEPTH_STEP = 50;
  public int RENDER_QUEUE_CIRCLE_DEPTH_STEP = 100;
  private int RENDER_QUEUE_START_DEPTH = 150000;
  private static int s_num_active_prompts = 0;
  protected int RENDER_QUEUE_START_DEPTH2 = 150000;
  
  
  private void Awake()
  {
    
  }

  public void display(bool use_arrow)
  {
    // With a start depth of 150000 and a step of 100, a prompt displayed while two others are
    // active gets 150200 for its body and arrow and 150250 for its text.
    int render_queue_start_depth = RENDER_QUEUE_START_DEPTH + (RENDER_QUEUE_CIRCLE_DEPTH_STEP * s_num_active_prompts);
    gameObject.SetActive(true);

    
    m_body.SetActive(true);
    m_body.renderer.material.renderQueue = render_queue_start_depth;
    if(use_arrow && m_arrow != null)
    {
      m_arrow.SetActive(true);
      m_arrow.renderer.material.renderQueue = render_queue_start_depth;
    }

    m_message.gameObject.SetActive(true);
    m_message.renderer.material.color = Color.black;
    m_message.renderer.material.renderQueue = render_queue_start_depth + RENDER_QUEUE_TEXT_DEPTH_STEP;

    s_num_active_prompts ++;
  }

  public bool is_active()
  {
    return gameObject.activeSelf;
  }


  public void hide(bool destroy)
  {
    if (destroy == true)
    {
      GameObject.Destroy(gameObject);
    }
    else
    {
      gameObject.SetActive(false);
    }
    
    // The count drops on both paths, destroy or deactivate, so each hide should match one earlier
    // display.
    s_num_active_prompts --;
  }
   
  public void set_text(string message)
  {
    // A null or empty message leaves the previous text in place.
    if(string.IsNullOrEmpty(message) == false)
    {
      m_message.text = message;
    }
  }
}
