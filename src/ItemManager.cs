/*
 * Pools drop-item objects under this transform and updates every registered Item each frame,
 * except in the Ready state. GetObject reuses the first inactive child, or instantiates a new one
 * when all are in use, so the pool grows as needed. loopCount is the Endless loop number that the
 * breakable, capsule and item code read for scaling.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemManager : SingletonMonoBehaviour<ItemManager>
{
    [SerializeField] GameObject insObj;

    private Transform pool;
    public int insCount = 20;

    public int loopCount = 0;
    public void SetLoopCount(int num)
    {
        loopCount = num;
    }

    void Start()
    {
        pool = transform;

        // Prewarms insCount inactive copies as children, which GetObject then scans.
        for (int i = 0; i < insCount; i++)
        {
            GameObject inso = Instantiate(insObj, transform.position, Quaternion.identity, pool);
            inso.SetActive(false);
        }
    }

    public GameObject GetObject(Vector3 pos, Quaternion qua)
    {
        foreach (Transform child in pool)
        {
            if (!child.gameObject.activeSelf)
            {
                child.SetPositionAndRotation(pos, qua);
                child.gameObject.SetActive(true);
                return child.gameObject;
            }
        }

        // The new object is parented to the pool, so later calls can reuse it once it is
        // deactivated.
        GameObject o = Instantiate(insObj, pos, qua, pool);
        return o;
    }

    private bool CheckMove()
    {
        if (SingletonMonoBehaviour<GM>.Instance.NowState == GM.StateGame.Ready)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Holds the items this manager updates; ItemInit adds them, and Pickup or a Ready or GameOver
    /// state removes them.
    /// </summary>
    private List<Item> activeEnemies = new List<Item>();

    private void Update()
    {
        if (CheckMove())
        {
            return;
        }

        // Walks backward so that RemoveAt here, or an item unregistering itself inside OnUpdate,
        // doesn't skip the next entry.
        for (int i = activeEnemies.Count - 1; i >= 0; i--)
        {
            if (activeEnemies[i].gameObject.activeSelf)
            {
                activeEnemies[i].OnUpdate();
            }
            else
            {
                activeEnemies.RemoveAt(i);
            }
        }
    }

    public void RegisterItem(Item i)
    {
        // Contains keeps a reused item from being listed twice when ItemInit runs on it again.
        if (!activeEnemies.Contains(i))
        {
            activeEnemies.Add(i);
        }
    }

    public void UnregisterItem(Item i)
    {
        if (activeEnemies.Contains(i))
        {
            activeEnemies.Remove(i);
        }
    }
}
