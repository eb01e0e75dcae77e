/*
 * Maps each attack type to its object pool and hands out pooled attack objects at a given position
 * and rotation. Unknown types log an error and give null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerAttackPool : SingletonMonoBehaviour<PlayerAttackPool>
{
    [SerializeField] private List<PlayerAttackPoolSetting> poolSettings;

    private Dictionary<PlayerAttack, Pool> _poolDictionary;

    private void Start()
    {
        // ToDictionary throws on a duplicate type, and the map exists only after Start, so lookups
        // made earlier fail.
        _poolDictionary = poolSettings.ToDictionary(setting => setting.type, setting => setting.pool);
    }

    public Pool GetPool(PlayerAttack type)
    {
        if (_poolDictionary.TryGetValue(type, out var pool))
        {
            return pool;
        }

        Debug.LogError($"Pool for type {type} not found!");
        return null;
    }

    public GameObject GetAttack(PlayerAttack type, Vector3 position, Quaternion rotation)
    {
        var pool = GetPool(type);
        return pool != null ? pool.GetObject(position, rotation) : null;
    }
}
