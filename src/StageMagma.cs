/*
 * A stage hazard that counts down a cooldown while in the Game state. When it expires, it plays a
 * rumble sound, starts its particle effects and shakes the camera, then after one second shows a
 * cut-in and fires a volley of Bom or Fire projectiles travelling along -Z. The effects stop three
 * seconds later, or at once if play left the Game state during the wait. Volleys grow from one to
 * three shots as more are fired.
 */
using System.Collections.Generic;
using Unity.AI.Navigation;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class StageMagma : MonoBehaviour
{
    /// <summary>
    /// Not serialized, so the first eruption always comes after 45 seconds spent in the Game state.
    /// </summary>
    private float coolTime = 45f;

    [SerializeField]
    private Transform insPos;

    [SerializeField]
    private ParticleSystem[] effect;

    [SerializeField]
    private CutInData cutInData;

    private AttackPattern attackPattern;
    private int insCount;

    private void Start()
    {
        attackPattern = new AttackPattern();
        attackPattern.power = 100f;
        attackPattern.speed = 5f;
        attackPattern.attackCount = 1;
        attackPattern.attackScale = 1f;
    }

    private void Update()
    {
        if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Game)
            return;

        coolTime -= Time.deltaTime;
        if (coolTime <= 0f)
        {
            // Later cycles wait 50 plus a whole number from -5 to 4, so 45 to 54 seconds.
            coolTime = 50 + UnityEngine.Random.Range(-5, 5);
            StartCoroutine(EffectEnd());
        }
    }



    private IEnumerator EffectEnd()
    {
        if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Game)
            yield break;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("ゴゴゴゴ");

        foreach (var item in effect)
        {
            if (item != null)
                item.Play();
        }
        StartCoroutine(SingletonMonoBehaviour<GM>.Instance.cameraController.Shake(4.5f, 0.8f));

        yield return new WaitForSeconds(1f);

        // Checked again after the wait so that nothing fires once play has ended; the effects stop
        // then too.
        if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Game)
        {
            foreach (var item in effect)
            {
                if (item != null)
                    item.Stop();
            }
            yield break;
        }

        SingletonMonoBehaviour<CutInUI>.Instance.Show(cutInData);
        // Fire runs as its own coroutine, so the three-second wait overlaps the volley rather than
        // following it.
        StartCoroutine(Fire());

        yield return new WaitForSeconds(3f);
        foreach (var item in effect)
        {
            if (item != null)
                item.Stop();
        }
    }

    private IEnumerator Fire()
    {
        if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Game)
            yield break;

        // The first volley fires 1 shot, the second and third fire 2, and every later one fires 3.
        int maxCount = 1;
        if (insCount >= 1)
        {
            maxCount = 2;
        }

        if (insCount >= 3)
        {
            maxCount = 3;
        }

        for (int i = 0; i < maxCount; i++)
        {
            if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Game)
                yield break;

            
            // Every shot travels along world -Z; only the spawn point varies, up to 3.5 units
            // either side on X.
            Vector3 targetDir = new Vector3(0f, 0f, -1);
            // The int overload returns 0 or 1, giving an even split between Bom and Fire.
            AttackAttribute attr = UnityEngine.Random.Range(0, 2) == 0 ? AttackAttribute.Bom : AttackAttribute.Fire;
            Vector3 spawnPos = insPos.position + new Vector3(UnityEngine.Random.Range(-3.5f, 3.5f), 0.3f, UnityEngine.Random.Range(-1f, 1f));

            GameObject attack = SingletonMonoBehaviour<EnemyAttackPool>.Instance.GetAttack(attr, spawnPos, Quaternion.LookRotation(targetDir));
            attackPattern.speed = 5f + UnityEngine.Random.Range(-0.8f, 0.3f);
            EnemyBullet bullet = attack.GetComponent<EnemyBullet>();
            if (bullet)
            {
                bullet.Init(targetDir, attackPattern, 1f, 1f);
            }

            yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 0.85f));
        }
        // Counted only after every shot in the volley has spawned.
        insCount++;
    }
}
