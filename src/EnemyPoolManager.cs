/*
 * Builds a lookup from each enemy type to its pool at startup, then hands out pooled enemy objects
 * by type. A type with no configured pool logs an error and yields null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnemyPoolManager : SingletonMonoBehaviour<EnemyPoolManager>
{
    [SerializeField]
    private List<EnemySetting> poolSettings;

    private Dictionary<EnemyType, Pool> _poolDictionary;

    void Start()
    {
        // ToDictionary throws if two settings share the same type, and GetPool relies on this
        // dictionary already being built.
        _poolDictionary = poolSettings.ToDictionary(setting => setting.type, setting => setting.pool);
    }

    //エネミーのプールを選びたい時に使用します
    public Pool GetPool(EnemyType type)
    {
        if (_poolDictionary.TryGetValue(type, out Pool pool))
            return pool;

        Debug.LogError($"Pool for type {type} not found!");
        return null;
    }

    public GameObject EnemyIns(EnemyType type,Vector3 position, Quaternion rotation)
    {
        var pool = GetPool(type);
        if (pool != null)
        {
            return pool.GetObject(position, rotation);
        }

        return null;
    }
}
