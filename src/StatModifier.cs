/*
 * A serializable pairing of a stat type with a float value, editable in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class StatModifier
{
    public StatType statType;
    public float value;
}
