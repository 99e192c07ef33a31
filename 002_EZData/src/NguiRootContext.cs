/*
 * Lets calling code swap the EZData context held by this root data context through SetContext.
 */
using System;
using UnityEngine;

using EZData;

[Serializable]
[AddComponentMenu("NGUI/NData/Root Context")]
public class NguiRootContext : NguiDataContext
{
    #region C'tor
    public void SetContext(EZData.Context context)
    {
        _context = context;
    }
    #endregion
}
