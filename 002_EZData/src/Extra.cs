using System;
using System.Text;
using UnityEngine;

public class Extra : MonoBehaviour
{
  /// <summary>
  /// The separator must not occur in any saved field; load expects exactly seven parts.
  /// </summary>
  public const char SAVE_SEPARATOR_CHAR = '|';
  public const string SAVE_KEY_PREFIX = "extra";

  #region Classes
  [System.Serializable] 
  public class Prefab
  {
    public string    type_name;
    public GameObject prefab;
  }
  #endregion

  #region Private Methods
  /// <summary>
  /// Unregisters before destroying so the spawner never holds a destroyed object.
  /// </summary>
  private void destroy_extra()
  {
    State.s_spawner_script.remove_extra(this.gameObject);
    Destroy(this.gameObject);
  }
  #endregion

  #region Interface
  // This will be called upon collecting somehow. We can override this method for default behavior,
  // though, and  end up just calling the base method eventually.
  public virtual void collect()
  {
    this.destroy_extra();
  }

  // This will be called when in the gutter. We can override this method for default behavior,
  // though, and  end up just calling the base method eventually.
  public virtual void gutter()
  {
    this.destroy_extra();
  }
  #endregion

  #region Save & Load
  public virtual void load(string save_string)
  {
    // string_array = [0]:type/class name, [1]:position.x, [2]:position.y, [3]:position.z, [4]:rotation.x, [5]:rotation.y, [6]:rotation.z
    string[] string_array = save_string.Split(SAVE_SEPARATOR_CHAR);
    // Any other part count is logged and the object keeps its current transform.
    if(string_array != null && string_array.Length == 7)
    {
      // A parse failure partway leaves earlier parts unapplied, because position and rotation are
      // only written after all three values of each convert.
      try
      {
        Vector3 position = transform.position;
        // Parsing uses the current culture, matching the culture used by ToString in save; a save
        // read under a different culture may fail to parse.
        position.x = System.Convert.ToSingle(string_array[1]);
        position.y = System.Convert.ToSingle(string_array[2]);
        position.z = System.Convert.ToSingle(string_array[3]);
        transform.position = position;

        Vector3 euler_angles = transform.eulerAngles;
        euler_angles.x = System.Convert.ToSingle(string_array[4]);
        euler_angles.y = System.Convert.ToSingle(string_array[5]);
        euler_angles.z = System.Convert.ToSingle(string_array[6]);
        transform.eulerAngles = euler_angles;
      }
      catch (Exception e)
      {
        Debug.LogError(e.ToString(), this);
      }
    }
    else
    {
      Debug.LogWarning("string_array is null or incorrect size", this);
    }
  }

  public virtual string save()
  {
    // [0]:type/class name, [1]:position.x, [2]:position.y, [3]:position.z, [4]:rotation.x, [5]:rotation.y, [6]:rotation.z

    StringBuilder save_string = new StringBuilder();
    // Field 0 is the runtime type name; load ignores it, so choosing which class to create is up
    // to the caller.
    save_string.Append(GetType()).Append(SAVE_SEPARATOR_CHAR);
    save_string.Append(transform.position.x.ToString()).Append(SAVE_SEPARATOR_CHAR);
    save_string.Append(transform.position.y.ToString()).Append(SAVE_SEPARATOR_CHAR);
    save_string.Append(transform.position.z.ToString()).Append(SAVE_SEPARATOR_CHAR);
    save_string.Append(transform.eulerAngles.x.ToString()).Append(SAVE_SEPARATOR_CHAR);
    save_string.Append(transform.eulerAngles.y.ToString()).Append(SAVE_SEPARATOR_CHAR);
    save_string.Append(transform.eulerAngles.z.ToString());

    return save_string.ToString();
  }
  #endregion
}
