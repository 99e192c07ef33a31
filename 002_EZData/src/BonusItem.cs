using UnityEngine;
using EZData;

/// <summary>
/// NOTES: base class for bonus items purchased with Dozer Dollars, that can alter gameplay.
/// </summary>
public class BonusItem : MonoBehaviour
{
  #region Inspector-visible properties
  [SerializeField]
  private int m_dozer_dollar_cost = 0;
  #endregion

  #region Data-bound properties
  /// <summary>
  /// The bound property is the value the rest of the code reads; the serialized field only seeds it
  /// in Awake and mirrors later writes.
  /// </summary>
  private readonly Property<int> _privateDozerDollarCostProperty = new Property<int>();
  #endregion

  #region Data-bound property accessors
  public Property<int> DozerDollarCostProperty
  {
    get
    {
      return _privateDozerDollarCostProperty;
    }
  }
  #endregion

  #region Data-bound value accessors
  public int DozerDollarCost
  {
    get
    {
      return this.DozerDollarCostProperty.GetValue();
    }

    set
    {
      this.DozerDollarCostProperty.SetValue(value);
      m_dozer_dollar_cost = value;
    }
  }
  #endregion

  #region MonoBehaviour override

  private void Awake()
  {
    DozerDollarCost = m_dozer_dollar_cost;
  }

  #endregion

  public virtual bool activate()
  {
    return this.purchase();
  }

  /// <summary>
  /// Call to determine if it is legal/valid to activate the bonus item at this time.
  /// </summary>
  /// <returns>True if the activation is legal, false if not.</returns>
  public virtual bool can_activate()
  {
    // A cost of zero or below is always allowed, whatever the balance.
    return (this.DozerDollarCost <= 0) || (this.DozerDollarCost <= State.get_dozer_dollars());
  }

  /// <summary>
  /// Spends only when affordable; a non-positive cost succeeds without spending anything. Example:
  /// cost 5 with 3 dollars returns false and spends nothing.
  /// </summary>
  protected virtual bool purchase()
  {
    if (this.DozerDollarCost <= 0)
    {
      return true;
    }
    
    if (this.DozerDollarCost <= State.get_dozer_dollars())
    {
      // Every bonus item records its spend under the same spend type, whatever it spawns.
      State.spend_dozer_dollars(this.DozerDollarCost, State.DozerDollarSpendType.ActivateBonusItem, gameObject.name);
      return true;
    }
    else
    { 
      return false;
    }
  }
}
