/*
 * Outside Normal mode, and only in the Game state, periodically starts the wave manager's
 * HardEffect coroutine with the next debuff in effectIDs, cycling through them in order.
 */
using UnityEngine;
using Unity.AI.Navigation;
using System;

public class StageDebuffTimer : MonoBehaviour
{
    [Header("デバフ")]
    [SerializeField]
    private EffectID[] effectIDs;

    private int effNum;

    [SerializeField]
    private float changeTime = 20f;
    /// <summary>
    /// Added to every interval after the first: the first effect comes after changeTime, and later
    /// ones after changeTime + 5 ± 3 seconds, 22 to 28 with the default.
    /// </summary>
    private float directionTIme = 5f;
    private float changeTimeCount;

    private void Start()
    {
        changeTimeCount = changeTime;
    }

    private void ChangeEffect()
    {
        if (SingletonMonoBehaviour<GameDataManager>.Instance.GetGameMode() == GameMode.Normal)
            return;

        // The coroutine is started on this component, so it stops if this object is disabled or
        // destroyed.
        StartCoroutine(SingletonMonoBehaviour<StageManager>.Instance.waveManager.HardEffect(effectIDs[effNum]));
        effNum++;
        // Wraps to the first entry after the last, so with three IDs the order is 0, 1, 2, 0.
        if(effNum > effectIDs.Length - 1)
        effNum = 0;
    }

    private void Update()
    {
        if (SingletonMonoBehaviour<GameDataManager>.Instance.GetGameMode() == GameMode.Normal)
            return;

        if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Game)
            return;

        changeTimeCount -= Time.deltaTime;
        if(changeTimeCount <= 0f)
        {
            changeTimeCount = changeTime + UnityEngine.Random.Range(-3f, 3f) + directionTIme;
            ChangeEffect();
        }
    }
}
