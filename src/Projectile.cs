/*
 * Player shot. Init registers it with ProjectileManager, turns the charge value into a tier,
 * sprite, hit budget, speed, power and scale, and starts a 3-second timer that hides it.
 * ProjectileManager then calls OnUpdate each frame for after-images and for turning toward the
 * direction of travel. OnTriggerEnter damages chests, enemies, enemy bullets and map objects under
 * the active stage rules, and calls CheckType for extra attribute effects. Each contact then goes
 * through Des, which spends hits and lowers power by 12% of the start per hit, down to 20%. When
 * the budget is spent, Des deactivates and unregisters the shot.
 */
using System.Collections;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    /// <summary>
    /// Current damage, lowered by Des from startPower as hits are spent.
    /// </summary>
    private float power;
    private float startPower;
    private AttackAttribute attribute;
    /// <summary>
    /// Charge multiplier after the Kou doubling; below 2 it is forced to 1.
    /// </summary>
    private float finalPower;
    [SerializeField] private Rigidbody rb;
    [SerializeField] private SpriteRenderer spriteRenderer;

    /// <summary>
    /// Hits left before the shot disappears; Des subtracts the cost of each contact.
    /// </summary>
    private int hitCount;

    [Header("向きを変える")]
    [SerializeField] Transform rotObj;

    private Coroutine hideCoroutine;
    /// <summary>
    /// Passed to enemy damage and, together with objHitCount, to the attribute chance checks.
    /// </summary>
    private int myBulletCount;

    private float turnSpeed = 10f; // 向きを変える速度
    private Crystal crystal;

    private float effectTime = 0.1f;

    private float baseCooldown = 0.4f;
    /// <summary>
    /// Time.time before which CheckType does nothing; set 0.4 s ahead whenever an effect spawns.
    /// </summary>
    private float nextAvailableTime = 0;


    /// <summary>
    /// Lets the hitMaker chance in Des be tried only once per shot; Init clears it.
    /// </summary>
    private bool hitTitle = false;//タイトルにヒットしているかどうか

    /// <summary>
    /// Total hit cost spent so far; drives the power falloff and feeds the chance checks.
    /// </summary>
    private int objHitCount = 0;

    public float GetPower => power;

    public void Init(Vector3 vel, AttackPattern attackPattern, float fPower, float powerMultiplier = 1f, int hitReduce = 0, float scaleMultiplier = 1f, int myCount = 0)
    {
        ProjectileManager.Instance.RegisterProjectile(this);

        // Cached on the first Init only and reused for the Title014 bonus.
        if (crystal == null)
        {
            crystal = GM.Instance.crystal.GetComponent<Crystal>();
        }

        hitTitle = false;
        objHitCount = 0;

        finalPower = fPower;

        var charaData = CharaManager.Instance.GetFinalCharaStats();

        float plus = 1f;
        // Kou doubles the charge before tiering, so 1.5 becomes 3 and gets the middle sprite.
        if (BuffManager.Instance.HasEffect(EffectID.Kou))
        {
            plus = 2f;
        }

        finalPower *= plus;

        CharacterData data = CharaManager.Instance.GetCharacterDataByName(GM.Instance.charaName);

        // Tiers: 10 or more uses sprite 2, 2 or more uses sprite 1, and anything lower is reset to
        // 1 with sprite 0, so 1.8 fires as 1.
        if (finalPower >= 10f)
        {
            spriteRenderer.sprite = data.charaBase.attackSprites[2];
        }
        else
        {
            if (finalPower >= 2f)
            {
                spriteRenderer.sprite = data.charaBase.attackSprites[1];
            }
            else
            {
                finalPower = 1f;
                spriteRenderer.sprite = data.charaBase.attackSprites[0];
            }
        }

        // Hit budget is the character's count plus hitReduce, at least 1, times the charge,
        // truncated: 2 hits at charge 2.5 give 5.
        hitCount = charaData.hitCount + hitReduce;

        if (hitCount <= 0)
        {
            hitCount = 1;
        }

        hitCount = (int)(hitCount * finalPower);

        // Recorded before the Shishyo override, so the 999 is not counted.
        GameDataManager.Instance.AddHitCount(hitCount);

        // Shishyo gives a budget of 999 and, below, 30% more speed.
        if (BuffManager.Instance.HasEffect(EffectID.Shishyo))
        {
            hitCount = 999;
        }

        float speedMultiplier = 1f;

        if (BuffManager.Instance.HasEffect(EffectID.Shishyo))
        {
            speedMultiplier += 0.3f;
        }

        rb.linearVelocity = vel * charaData.attackSpeed * speedMultiplier;

        float powerBase = 1f;

        // Under Title014, low crystal HP boosts damage: 50 or less triples it, and 100 or less
        // doubles it.
        if (GameDataManager.Instance.nowTitle == "Title014" && crystal != null)
        {
            if (crystal.GetHP <= 50f)
            {
                powerBase = 3f;
            }
            else
            {
                if(crystal.GetHP <= 100f)
                {
                    powerBase = 2f;
                }
            }
        }

        // For example, attack power 5, multiplier 1, title bonus 2 and charge 3 give 30;
        // startPower keeps this value for the falloff in Des.
        power = charaData.attackPower * powerMultiplier * powerBase * finalPower;
        startPower = power;
        float sizePlus = 1f * charaData.attackScale * scaleMultiplier * finalPower;
        // Only width and depth grow with attack scale, multiplier and charge; height stays 1.
        transform.localScale = new Vector3(1f * sizePlus, 1f, 1f * sizePlus);
        attribute = charaData.attackAttribute;

        myBulletCount = myCount;

        // Kept so Des can stop the timer when the shot is spent early.
        hideCoroutine = StartCoroutine(Hide());
    }

    private IEnumerator Hide()
    {
        yield return new WaitForSeconds(3f);
        ProjectileManager.Instance.UnregisterProjectile(this);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Scales the current velocity once; repeated calls compound.
    /// </summary>
    public void WaterIn(float sp)
    {
        rb.linearVelocity *= sp;
    }

    public void WaterOut()
    {

    }

    /// <summary>
    /// Called by ProjectileManager instead of Update, so it runs only in the Game state.
    /// </summary>
    public void OnUpdate()
    {
        if (effectTime > 0f)
        {
            effectTime = effectTime - Time.deltaTime;
        }
        else
        {
            // Every 0.1 s, spawns an after-image that copies the sprite, scale and facing.
            effectTime = 0.1f;
            var obj = SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(EffectType.AfterEffect, transform.position, transform.rotation);

            if (obj.TryGetComponent<AfterEffect>(out var effect))
            {
                effect.SetInit(spriteRenderer.sprite, transform.localScale, rotObj.rotation);
            }
        }

        // 水平方向の移動を考慮して向きを変える
        Vector3 horizontalVelocity = new Vector3(rb.linearVelocity.x, 0f, rb.linearVelocity.z);
        // LookRotation needs a nonzero direction, so near-still or purely vertical motion keeps
        // the current facing.
        if (horizontalVelocity.magnitude > 0.01f) // 少し速い場合のみ回転
        {
            Quaternion targetRotation = Quaternion.LookRotation(horizontalVelocity);
            // Slerp by deltaTime × turnSpeed eases toward the travel direction instead of
            // snapping.
            rotObj.rotation = Quaternion.Slerp(rotObj.rotation, targetRotation, Time.deltaTime * turnSpeed); // 回転速度を調整
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Ground hides the shot directly, whatever its remaining hits.
        if (other.CompareTag("Ground"))
        {
            ProjectileManager.Instance.UnregisterProjectile(this);
            gameObject.SetActive(false);
        }

        if (other.CompareTag("Chest"))
        {
            // Only unopened capsules take damage; they roll normal attribute effects and cost one
            // hit.
            if (other.TryGetComponent(out Capsule CapsuleObj) && !CapsuleObj.GetOpen)
            {
                CapsuleObj.ApplyDamage(power);
                CheckType(AttackAttribute.Normal);
                Des();
            }
        }

        if (other.CompareTag("Enemy"))
        {
            if (other.TryGetComponent(out Enemy enemyObj) && !enemyObj.GetDesCheck)
            {
                // Stage rules filter damage. StageNoCharge lets only uncharged shots (below 2)
                // hurt, while StageNoNormal and Fog enemies let only charged ones hurt. Attribute
                // effects roll only on the ordinary path. The hit is spent even when no damage
                // lands.
                if (BuffManager.Instance.HasEffect(EffectID.StageNoCharge))
                {
                    if (finalPower < 2f)
                    {
                        enemyObj.ApplyDamage(power, attribute, myBulletCount);
                    }
                }
                else
                {
                    if (BuffManager.Instance.HasEffect(EffectID.StageNoNormal))
                    {
                        if (finalPower >= 2f)
                        {
                            enemyObj.ApplyDamage(power, attribute, myBulletCount);
                        }
                    }
                    else
                    {
                        if (enemyObj.GetAttribute == AttackAttribute.Fog)
                        {
                            if (finalPower >= 2f)
                            {
                                enemyObj.ApplyDamage(power, attribute, myBulletCount);
                            }
                        }
                        else
                        {
                            CheckType(enemyObj.GetAttribute);
                            enemyObj.ApplyDamage(power, attribute, myBulletCount);
                        }
                    }
                }

                int num = 1;
                // Cost depends on the enemy data's attribute: Rock costs 2, Wall costs 3, and
                // others cost 1.
                if(enemyObj.data.attribute == AttackAttribute.Rock)
                {
                    num = 2;
                }
                if(enemyObj.data.attribute == AttackAttribute.Wall)
                {
                    num = 3;
                }

                Des(num);
            }
        }

        if (other.CompareTag("EnemyAttack"))
        {
            if (other.TryGetComponent(out EnemyBullet enemyBullet))
            {
                // Enemy bullets take the shot's power. Big, Rock and Thorn bullets cost 2 hits,
                // Wall and Beam cost 3, and others cost 1.
                enemyBullet.ApplyDamage(power);

                int damageCount = 1;
                if(enemyBullet.GetAttackAttribute == AttackAttribute.Big)
                {
                    damageCount = 2;
                }
                if (enemyBullet.GetAttackAttribute == AttackAttribute.Rock)
                {
                    damageCount = 2;
                }
                if (enemyBullet.GetAttackAttribute == AttackAttribute.Wall)
                {
                    damageCount = 3;
                }
                if (enemyBullet.GetAttackAttribute == AttackAttribute.Thorn)
                {
                    damageCount = 2;
                }
                if (enemyBullet.GetAttackAttribute == AttackAttribute.Beam)
                {
                    damageCount = 3;
                }

                Des(damageCount);
            }
        }

        if (other.CompareTag("MapObj"))
        {
            if (other.TryGetComponent(out Breakable breakObj))
            {
                SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(EffectType.Hit, transform.position + Vector3.up * 0.5f, Quaternion.identity);

                // Breaks only when the current power reaches breakPower, but the object's hit cost
                // is spent either way.
                if (breakObj.breakPower <= power)
                {
                    breakObj.Hit();
                }

                int getHitCount = breakObj.GetHitCount;

                // On FireRock, a successful ice roll cuts the cost by 2, down to at least 1, and a
                // fire roll sets it to 1. Fire is checked last, so a cost of 5 becomes 3 with ice
                // alone and 1 with fire.
                if (breakObj.GetAttackAttribute == AttackAttribute.FireRock)
                {
                    // These rolls use a fixed 1 and myBulletCount, not the charge and objHitCount
                    // used in CheckType.
                    if (CharaManager.Instance.GetIceCheck(1f, myBulletCount))
                    {
                        getHitCount = Mathf.Clamp(getHitCount - 2, 1, 9999999);
                    }

                    if (CharaManager.Instance.GetFireCheck(1f, myBulletCount))
                    {
                        getHitCount = 1;
                    }
                }

                Des(getHitCount);
            }
            // An object with both components is handled by both blocks and pays both costs.
            if (other.TryGetComponent(out MapObj mapObj))
            {
                mapObj.ApplyDamage(power, attribute);
                Des();
            }
        }
    }

    /// <summary>
    /// Rolls bonus effects on a hit and is skipped during the 0.4 s cooldown. The bomb can fire
    /// against any attribute; fire, ice and thunder roll only where AttributeRelation.IsInvalid is
    /// true for the target. Rolls get the charge and myBulletCount plus objHitCount, so later hits
    /// of a shot pass a larger count. The ice and thunder effects are also set up through the
    /// AttributeFire component.
    /// </summary>
    private void CheckType(AttackAttribute enemyAttribute)
    {
        //連撃防止
        if (Time.time < nextAvailableTime)
            return;

        bool success = false;

        //爆撃
        if (CharaManager.Instance.GetBombCheck(finalPower, myBulletCount + objHitCount))
        {
            //爆発パーティクル
            var obj = SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(EffectType.AttributeBomb, transform.position + new Vector3(0f, 0.25f, -0.5f), Quaternion.Euler(90f, 0f, 0f));

            if (obj.TryGetComponent<AttributeBomb>(out var obj2))
            {
                obj2.SetInit(power, finalPower);
                success = true;
            }
        }

        int check = 0;

        //燃焼
        if (AttributeRelation.IsInvalid(AttackAttribute.Fire, enemyAttribute) && CharaManager.Instance.GetFireCheck(finalPower, myBulletCount + objHitCount))
        {
            var obj = SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(EffectType.AttributeFire, transform.position, Quaternion.Euler(-90, 0, 0));

            if (obj.TryGetComponent<AttributeFire>(out var af))
            {
                af.SetInit(power, finalPower);
                check += 1;
                success = true;
            }
        }

        if (AttributeRelation.IsInvalid(AttackAttribute.Ice, enemyAttribute) && CharaManager.Instance.GetIceCheck(finalPower, myBulletCount + objHitCount))
        {
            var objIce = SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(EffectType.AttributeIce, transform.position + new Vector3(0f, 0.1f, 0f), Quaternion.identity);

            if (objIce.TryGetComponent<AttributeFire>(out var afIce))
            {
                afIce.SetInit(power, finalPower);
                check += 1;
                success = true;
            }
        }

        //雷霆
        if (AttributeRelation.IsInvalid(AttackAttribute.Thunder, enemyAttribute) && CharaManager.Instance.GetThunderCheck(finalPower, myBulletCount + objHitCount))
        {
            var objTh = SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(EffectType.AttributeThunder, transform.position, Quaternion.identity);

            if (objTh.TryGetComponent<AttributeFire>(out var afTh))
            {
                afTh.SetInit(power, finalPower);
                check += 1;
                success = true;
            }
        }

        // All three elemental effects spawning on one hit counts toward AddTreeType.
        if (check == 3)
        {
            GameDataManager.Instance.AddTreeType();
        }

        // The cooldown starts only if some effect actually spawned.
        if (success)
            nextAvailableTime = Time.time + baseCooldown;
    }

    /// <summary>
    /// With the hitMaker title, the first contact of each shot has a 5% chance to cost nothing.
    /// Otherwise power falls by 12% of startPower per spent hit, to a floor of 20%: after 3 hits it
    /// is 64%, and from 7 hits on it is 20%.
    /// </summary>
    private void Des(int num = 1)
    {
        if (SingletonMonoBehaviour<CharaManager>.Instance.titlePlusData.hitMaker)
        {
            if (!hitTitle)
            {
                hitTitle = true;
                if (Random.value <= 0.05)
                {
                    return;
                }
            }
        }

        hitCount = hitCount - num;

        objHitCount = objHitCount + num;

        float x = 0.12f * objHitCount;

        power = startPower * (1f - x);
        power = Mathf.Max(power, startPower * 0.2f);

        // A spent shot stops its hide timer, leaves the manager's list and is deactivated.
        if (hitCount <= 0)
        {
            if (hideCoroutine != null) StopCoroutine(hideCoroutine);
            ProjectileManager.Instance.UnregisterProjectile(this);
            gameObject.SetActive(false);
        }


    }
}
