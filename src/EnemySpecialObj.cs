using System;
using UnityEngine;

/// <summary>
/// An object an enemy turns on for one special move; name matches the EnemySpecialMove name.
/// </summary>
[Serializable]
public class EnemySpecialObj
{
    public string name;
    public GameObject spObj;
}
