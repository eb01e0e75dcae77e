/*
 * Throws volleys of rolling rocks at the crystal while the game is in its Game state. Update
 * counts down a cooldown, shows the optional cut-in and starts Fire, which spawns rocks one by one
 * from random spawn points and prefabs and registers each RollRock in a shared list. Update then
 * drives every registered rock through OnUpdate each frame. UnregisterProjectile destroys one rock
 * and AllInit destroys them all.
 */
using ZALLEVEX;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static WaveData;

public class StageRock : SingletonMonoBehaviour<StageRock>
{
    [Header("生成のクールタイム")]
    [SerializeField] float coolTime = 45;
    [Header("攻撃の数")]
    [SerializeField] int setInsCount = 1;
    [SerializeField] Transform[] insPos = new Transform[2];
    [SerializeField] CutInData cutInData;
    [SerializeField] GameObject[] insObj = new GameObject[2];

    /// <summary>
    /// Seconds left before the next volley. Start sets it to the full coolTime, so the first volley
    /// comes after one whole cooldown.
    /// </summary>
    float coolTimeCount;
    /// <summary>
    /// Counts volleys that ran to the end; a volley cut short by a state change is not counted.
    /// Fire uses it to raise the rock count.
    /// </summary>
    int insCount;
    List<RollRock> activeRollRock = new List<RollRock>();
    void Start()
    {
        coolTimeCount = coolTime;
    }

    // Update is called once per frame
    void Update()
    {
        if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Game)
        {
            return;
        }

        coolTimeCount -= Time.deltaTime;
        if (coolTimeCount <= 0)
        {
            // The integer overload of Range gives -5 to 4, so a 45 s cooldown becomes 40 to 49 s.
            coolTimeCount = coolTime + Random.Range(-5, 5);
            if (cutInData != null)
            {
                SingletonMonoBehaviour<CutInUI>.Instance.Show(cutInData);
            }
            StartCoroutine(Fire());
        }

        //かかる負荷が多いので注意！
        for (int i = activeRollRock.Count - 1; i >= 0; i--)
        {
            // The list is walked backwards so RemoveAt does not skip an entry. A destroyed rock
            // compares equal to null and is dropped here.
            if (activeRollRock[i] != null)
            {
                activeRollRock[i].OnUpdate();
                continue;
            }
            else
            {
                activeRollRock.RemoveAt(i);
            }
        }

    }

    IEnumerator Fire()
    {

        if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Game)
        {
            yield break;
        }

        int maxCount = setInsCount;

        // Later volleys override setInsCount: from the third volley on two rocks are thrown, and
        // from the sixth on three.
        if (insCount >= 2)
        {
            maxCount = 2;
        }

        if (insCount >= 5)
        {
            maxCount = 3;
        }

        for (int i = 0; i < maxCount; i++)
        {

            if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Game)
            {
                yield break;
            }

            Vector3 startPos = insPos[UnityEngine.Random.Range(0, insPos.Length)].position;
            Vector3 targetOffset = new Vector3(Random.Range(-3, 3), 0, 0);
            Vector3 dir = (SingletonMonoBehaviour<GM>.Instance.crystal.transform.position + targetOffset - startPos).normalized;
            dir.y = 0f;
            // Each rock starts 1.3 units above the chosen point, with up to half a unit of
            // horizontal jitter, and is parented to this object.
            Vector3 spawnPos = startPos + new Vector3(Random.Range(-0.5f, 0.5f), 1.3f, Random.Range(-0.5f, 0.5f));
            GameObject g = Instantiate(insObj[UnityEngine.Random.Range(0, insObj.Length)], spawnPos, Quaternion.identity, transform);

            if (g.TryGetComponent(out RollRock p))
            {
                RegisterProjectile(p);
            }
            // Rocks in one volley are 0.5 to 0.85 s apart in scaled time.
            yield return new WaitForSeconds(Random.Range(0.5f, 0.85f));
        }

        insCount++;
    }

    public void RegisterProjectile(RollRock p)
    {
        if (!activeRollRock.Contains(p))
        {
            activeRollRock.Add(p);
        }
    }

    public void UnregisterProjectile(RollRock p)
    {
        if (activeRollRock.Contains(p))
        {
            activeRollRock.Remove(p);
            Destroy(p.gameObject);
        }
    }

    public void AllInit()
    {
        if (activeRollRock.Count == 0)
        {
            return;
        }
        for (int i = activeRollRock.Count - 1; i >= 0; i--)
        {
            RollRock p = activeRollRock[i];
            if (p != null)
            {
                Destroy(p.gameObject);
            }
        }
        activeRollRock.Clear();
    }
}
