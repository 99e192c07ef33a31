/*
 * Hides its game object four seconds after each enable, or sooner when clicked.
 */
using UnityEngine;
using System.Collections;

public class WhyCoinLimitPromptBinding : MonoBehaviour
{
  public void OnEnable()
  {
    StartCoroutine(wait_around());
  }

  private IEnumerator wait_around()
  {
    yield return new WaitForSeconds(4f);
    gameObject.SetActive(false);
  }

  private void OnClick() 
  { 
    gameObject.SetActive(false);
  }
}
