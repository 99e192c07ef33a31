/*
 * Pairs a Platform with the float that get_platform_float returns on it.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PlatformSpecificValueFloat
{
    [SerializeField] public Platform m_Platform;
    [SerializeField] public float m_value;
}
