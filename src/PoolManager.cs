/*
 * Maps each effect type to a Pool set in the Inspector and spawns effects through it; the map is
 * built in Start, so lookups need Start to have run, and an unknown type logs an error and yields
 * null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PoolManager : SingletonMonoBehaviour<PoolManager>
{
    [SerializeField] private List<PoolSetting> poolSettings;
    private Dictionary<EffectType, Pool> _poolDictionary;

    private void Start()
    {
        // ToDictionary throws if two settings share the same type.
        _poolDictionary = poolSettings.ToDictionary(setting => setting.type,setting =>setting.pool);
    }

    public Pool GetPool(EffectType type)
    {
        if (_poolDictionary.TryGetValue(type, out var pool))
        {
           return pool;
        }
        
        //ここからエラー処理
        Debug.LogError($"Pool for type {type} not found!");
        return null;
    }

    public GameObject PlayEffect(EffectType type, Vector3 position, Quaternion rotation)
    {
        Pool pool = GetPool(type);

        if (pool != null)
        {
            return(pool.GetObject(position,rotation));
        }

        return null;
    }
}
