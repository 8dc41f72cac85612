/*
 * Serializable UnityEvent passing one Color, so the Inspector can show its listeners.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class ColorChangedEvent : UnityEvent<Color> {}
