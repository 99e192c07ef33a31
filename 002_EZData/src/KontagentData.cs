/*
 * Holds six strings describing an analytics event for a case study. Values are read through the
 * getters, and since the setters are private only deserialization and the constructor can fill
 * them. CaseStudy builds a merged instance by taking each study value unless it is empty, and
 * otherwise the selected case's value.
 */
using UnityEngine;

// Contains editor fields for the several
// test-fields the kontagent test event
// uses.
// these tests are connected to the CaseStudy
// class.
[System.Serializable]
public class KontagentData {
  [SerializeField] string   m_event_name  = string.Empty;
  [SerializeField] string   m_subtype_1   = string.Empty;
  [SerializeField] string   m_subtype_2   = string.Empty;
  [SerializeField] string   m_subtype_3   = string.Empty;
  [SerializeField] string   m_event_value = string.Empty;
  [SerializeField] string   m_context     = string.Empty;
  
  /// <summary>
  /// Omitted arguments store null, not string.Empty, so such fields fail the empty-string checks in
  /// CaseStudy even though they hold no text.
  /// </summary>
  public KontagentData(string event_name = null,
                       string st1 = null,
                       string st2 = null,
                       string st3 = null,
                       string value = null,
                       string context = null) {
    EventName = event_name;
    Subtype1 = st1;
    Subtype2 = st2;
    Subtype3 = st3;
    EventValue = value;
    Context = context;                         
  }
  
  public string EventName {
    get {
      return m_event_name;
    }
    private set {
      m_event_name = value;
    }
  }
  
  public string Subtype1 {
    get {
      return m_subtype_1;
    }
    private set {
      m_subtype_1 = value;
    }
  }
  
  public string Subtype2 {
    get {
      return m_subtype_2;
    }
    private set {
      m_subtype_2 = value;
    }
  }
  
  public string Subtype3 {
    get {
      return m_subtype_3;
    }
    private set {
      m_subtype_3 = value;
    }
  }
  
  public string EventValue {
    get {
      return m_event_value;
    }
    private set {
      m_event_value = value;
    }
  }
  
  public string Context {
    get {
      return m_context;
    }
    private set {
      m_context = value;
    }
  }
}
