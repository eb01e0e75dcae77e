/*
 * Looks up the object pool for an attack attribute and takes a positioned object from it; when no
 * pool is set up for that attribute, it logs an error and returns null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class EnemyAttackPool : SingletonMonoBehaviour<EnemyAttackPool>
{
    [SerializeField] private List<EnemyAttackPoolSetting> poolSettings;

    private Dictionary<AttackAttribute, Pool> _poolDictionary;

    void Start()
    {
        // The dictionary is built once in Start, and ToDictionary throws if two settings share a
        // type.
        _poolDictionary = poolSettings.ToDictionary(setting => setting.type, setting => setting.pool);
    }

    public Pool GetPool(AttackAttribute type)
    {
        if (_poolDictionary.TryGetValue(type, out Pool pool))
        {
            return pool;
        }
        Debug.LogError($"Pool for type {type} not found!");
        return null;
    }

    public GameObject GetAttack(AttackAttribute type, Vector3 position, Quaternion rotation)
    {
        Pool pool = GetPool(type);
        if (pool != null)
        {
            return pool.GetObject(position, rotation);
        }
        return null;
    }
}
