/*
 * Pairs a Platform with the Vector2 that get_platform_vector2 returns on it.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PlatformSpecificValueVector2
{
    [SerializeField] public Platform m_Platform;
    [SerializeField] public Vector2 m_value;
}
