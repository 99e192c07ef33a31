using UnityEngine;

/// <summary>
/// Base class for all mutations (e.g., specific adjustments to objects in the game scene).
/// </summary>
public class Case : MonoBehaviour
{

  // used to uniquely identify this mutation across all players, including the server
  [SerializeField]
  public int m_playerpref_id;
  /// <summary>
  /// Set alongside m_playerpref_id, which identifies this mutation across all players and the
  /// server.
  /// </summary>
  [SerializeField]
  public int m_proc_chance;
  [SerializeField]
  public KontagentData m_kontagent_data;
  [SerializeField]
  public string m_parameter_name = string.Empty;
  [SerializeField]
  public string m_parameter_value = string.Empty;
}
