/*
 * A stage hazard that counts down a cooldown while the game is in the Game state. When it expires,
 * it optionally shows a cut-in and starts a volley of enemy bullets aimed roughly at the crystal.
 * Each shot takes a projectile of a random configured attribute from EnemyAttackPool, initializes
 * it with a shared AttackPattern, and waits a random delay before the next. Volleys grow with the
 * number already fired, and Hard mode adds hardPlus shots.
 */
using System.Collections.Generic;
using Unity.AI.Navigation;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System;
using Newtonsoft.Json.Linq;

public class StageBullet : MonoBehaviour
{
    [Header("生成のクールタイム")]
    [SerializeField]
    private float coolTime = 45f;

    [SerializeField]
    private Transform[] insPos;

    [Header("弾の攻撃力、速度")]
    [SerializeField]
    private float bulletPower = 100f;
    [SerializeField]
    private float bulletSpeed = 5f;

    [Header("攻撃の数")]
    [SerializeField]
    private int setInsCount = 1;

    [SerializeField]
    private CutInData cutInData;
    [SerializeField]
    private AttackAttribute[] attackAttribute;
    /// <summary>
    /// One instance is shared by every bullet of every volley; its speed is overwritten before each
    /// Init.
    /// </summary>
    private AttackPattern attackPattern;

    private float coolTimeCount;
    private int insCount;

    [SerializeField]
    private int hardPlus;

    private void Start()
    {
        attackPattern = new AttackPattern();
        attackPattern.power = bulletPower;
        attackPattern.speed = bulletSpeed;
        attackPattern.attackCount = 1;
        attackPattern.attackScale = 1f;

        coolTimeCount = coolTime;
    }

    private void Update()
    {
        if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Game)
            return;

        coolTimeCount -= Time.deltaTime;
        if(coolTimeCount <= 0f)
        {
            // Random.Range with int arguments excludes the upper bound, so the next wait is
            // coolTime plus a whole number from -5 to 4: 40 to 49 seconds with the default.
            coolTimeCount = coolTime + UnityEngine.Random.Range(-5, 5);
            if(cutInData != null)
            {
                SingletonMonoBehaviour<CutInUI>.Instance.Show(cutInData);
            }
            StartCoroutine(Fire());
        }
    }

    private IEnumerator Fire()
    {
        if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Game)
            yield break;

        // The first volley fires setInsCount shots, the second and third fire 2, and later ones
        // fire 3. Hard adds hardPlus to each, so 3 + 2 = 5.
        int maxCount = setInsCount;
        if (insCount >= 1)
        {
            maxCount = 2;
        }

        if (insCount >= 3)
        {
            maxCount = 3;
        }

        int plusCount = 0;
        if (SingletonMonoBehaviour<GameDataManager>.Instance.GetGameMode() == GameMode.Hard)
        {
            plusCount = hardPlus;
        }
        

        for (int i = 0; i < maxCount + plusCount; i++)
        {

            // Checked on every shot, so a volley stops as soon as play leaves the Game state.
            if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Game)
                yield break;

            Vector3 startPos = insPos[UnityEngine.Random.Range(0, insPos.Length)].position;
            // The aim point is shifted sideways by a whole number from -3 to 2, and y is zeroed
            // after normalizing so the direction stays horizontal.
            Vector3 targetDir = (SingletonMonoBehaviour<GM>.Instance.crystal.transform.position + new Vector3(UnityEngine.Random.Range(-3, 3), 0, 0) - startPos).normalized;
            targetDir.y = 0f;
            Vector3 spawnPos = startPos + new Vector3(UnityEngine.Random.Range(-1.5f, 1.5f), 0.3f, UnityEngine.Random.Range(-1f, 1f));

            GameObject attack = SingletonMonoBehaviour<EnemyAttackPool>.Instance.GetAttack(attackAttribute[UnityEngine.Random.Range(0, attackAttribute.Length)], spawnPos, Quaternion.LookRotation(targetDir));
            // Each shot gets a speed between 4.2 and 5.3, replacing the value taken from
            // bulletSpeed in Start.
            attackPattern.speed = 5f + UnityEngine.Random.Range(-0.8f, 0.3f);
            EnemyBullet bullet = attack.GetComponent<EnemyBullet>();
            // A pooled object without an EnemyBullet is still spawned but is not initialized.
            if (bullet)
            {
                bullet.Init(targetDir, attackPattern, 1f, 1f);
            }

            yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 0.85f));
        }
        // Incremented only when the volley finishes every shot; a volley cut short by a state
        // change does not count.
        insCount++;
    }
}
