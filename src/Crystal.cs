/*
 * Tracks the crystal's hit points, shows them as text, and decides between revival and game over
 * when they run out. Update works only in the Game state. Each second it adds the recovery rate,
 * deals 3 damage while poison or fire debuffs are active, and deals 1 damage under the stage ice
 * or fire effects. It also slows the animator during any debuff. Normal enemy contact, EnemyAttack
 * and these ticks subtract damage through CheckDamage, which adds a bonus from CharaManager, keeps
 * the result at least 1 and returns 0 while invincible. At zero HP, owning the battery item runs
 * CheckBattery for a partial refill, a burst and two seconds of invincibility; otherwise GameOver
 * clears the crystal from CrystalManager and destroys it.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class Crystal : MonoBehaviour
{
    [Header("HPのテキスト")]
    [SerializeField] private TMP_Text hpText;

    /// <summary>
    /// Starts at 100 until CrystalInit loads the value from CharaManager; nothing in this class
    /// caps it, so recovery and LevelUPRecovery add on top of the maximum.
    /// </summary>
    private float hp = 100f;

    [SerializeField] private GameObject hpObj;

    [Header("クリスタルバースト")]
    [SerializeField] private CrystalBurst crystalBurst;

    private ItemData battery;

    /// <summary>
    /// Set only by InvincibilityTime; while true, CheckDamage returns 0.
    /// </summary>
    private bool invincibility;

    [Header("デバフ")]
    [SerializeField] private PlayerBuffManager playerBuffManager;

    private Animator anime;

    private BuffManager buffManager;

    /// <summary>
    /// Each timer counts up by deltaTime and resets to 0 once it reaches 1 second, dropping any
    /// leftover fraction; the poison/fire and stage timers run separately, so their damage stacks.
    /// </summary>
    private float timeCount;
    private float deBuffTimeCount;

    private float dePoisonTimeCount;

    /// <summary>
    /// Read by Projectile to choose its Title014 power bonus.
    /// </summary>
    public float GetHP => hp;

    private void Start()
    {
        battery = CrystalManager.Instance.battery;
        buffManager = BuffManager.Instance;
        anime = GetComponent<Animator>();
        HPUpdate();
    }

    public void CrystalInit()
    {
        CrystalManager.Instance.nowCrystal = this;

        // Loads full HP; CheckBattery reads the same getter as the maximum for its refill.
        hp = CharaManager.Instance.GetCrystalHP();

        HPUpdate();//HPのテキストを更新

    }

    private void Update()
    {
        if (GM.Instance.NowState != GM.StateGame.Game)
        {
            return;
        }

        timeCount += Time.deltaTime;

        if (timeCount >= 1f)
        {
            hp = hp + CharaManager.Instance.GetHPRecovery();//クリスタルの回復

            timeCount = 0;
            HPUpdate();
            if (hp <= 0)
            {
                if (LevelUPItemManager.Instance.HasItem(battery))
                {
                    CheckBattery();
                }
                else
                {
                    GameOver();
                }
            }
        }

        // Poison and fire share one timer, so having both still deals one tick per second.
        if (buffManager.HasEffect(EffectID.De_Poison) || buffManager.HasEffect(EffectID.De_Fire))
        {
            dePoisonTimeCount += Time.deltaTime;

            if (dePoisonTimeCount >= 1f)
            {
                dePoisonTimeCount = 0;

                float damageBase = 3f;

                if (LevelUPItemManager.Instance.HasItem(ActionShopManager.Instance.WateringCan))
                {
                    int num = LevelUPItemManager.Instance.GetItemLevel(ActionShopManager.Instance.WateringCan);

                    // Each watering can level cuts damage by 1%, so level 10 gives 3 x 0.9 = 2.7.
                    damageBase = damageBase - (damageBase * 0.01f * num);

                    // The clamp stops levels above 100 from turning damage negative; CheckDamage
                    // then adds its bonus and raises anything below 1 back to 1.
                    damageBase = Mathf.Clamp(damageBase, 0f, 100000000f);
                }

                CheckHP(damageBase);
                HPUpdate();
            }
        }

        if (buffManager.HasEffect(EffectID.StageIce) || buffManager.HasEffect(EffectID.StageFire))//石化、炎上
        {
            deBuffTimeCount += Time.deltaTime;

            if (deBuffTimeCount >= 1f)
            {
                deBuffTimeCount = 0;
                CheckHP(1f);
                HPUpdate();
            }
        }

        if (buffManager.IsAnyDebuffActive())
        {
            anime.speed = 0.2f;
        }
        else
        {
            anime.speed = 1f;
        }
    }

    public void SetDebuff(EffectID effectID)
    {
        playerBuffManager.SetBuff(effectID);
    }

    public void LevelUPRecovery(float num)
    {
        hp = hp + num;
        HPUpdate();
    }

    /// <summary>
    /// Shows HP rounded up and never negative, so 12.3 reads 13; at or below zero the text is
    /// blanked and hpObj hidden. Both references are optional.
    /// </summary>
    private void HPUpdate()
    {
        if(hpText != null)
        {
            hpText.text = Mathf.Max(0, Mathf.CeilToInt(hp)).ToString();
        }

        if (hp <= 0)
        {
            //表示を初期化、クリスタルの不活性化
            if (hpText != null)
            {
                hpText.text = "";
            }
            if(hpObj != null)
            {
                hpObj.SetActive(false);
            }
            return;
        }
        else
        {
            if(hpObj != null)
            {
                hpObj.SetActive(true);
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Enemy"))
        {
            if (other.TryGetComponent(out Enemy enemy))
            {
                var check = enemy.GetCheckBoss;

                // A boss reaching the crystal sets HP straight to 0, skipping CheckDamage and
                // invincibility, and counts the hit itself. The battery is excluded for it by the
                // !check condition, so it always ends the game.
                if (check)
                {
                    hp = 0;
                    GameDataManager.Instance.AddCrystalHitCount();
                }
                else
                {
                    // A normal enemy's damage goes through CheckDamage. DamagePlusSupport receives
                    // a tenth of the raw damage plus 1, so 20 gives 3. The player takes the debuff
                    // matching the enemy's attribute.
                    hp = hp - CheckDamage(enemy.CrystalDamage);
                    LevelUPItemManager.Instance.DamagePlusSupport(enemy.CrystalDamage * 0.1f + 1f);

                    var attribute = enemy.GetAttribute;
                    GM.Instance.player.GetComponent<Player>().TakeDebuff(SingletonMonoBehaviour<EnemyManager>.Instance.GetEffectID(attribute),attribute);
                    enemy.Crystal();
                }

                
                if (hp <= 0)
                {
                    if (LevelUPItemManager.Instance.HasItem(battery) && !check)
                    {
                        CheckBattery();
                    }
                    else
                    {
                        GameOver();
                    }
                }

                // Destroy in GameOver takes effect at the end of the frame, so this refresh still
                // runs on the live object.
                HPUpdate();
            }
        }
    }

    public void EnemyAttack(float damage)
    {
        CheckHP(damage);
    }

    /// <summary>
    /// Shared path for EnemyAttack and the debuff ticks: subtracts damage, resolves zero HP, then
    /// refreshes the display.
    /// </summary>
    private void CheckHP(float num)
    {
        hp = hp - CheckDamage(num);

        if (hp <= 0)
        {
            if (LevelUPItemManager.Instance.HasItem(battery))
            {
                CheckBattery();
            }
            else
            {
                GameOver();
            }
        }

        HPUpdate();
    }

    /// <summary>
    /// Returns 0 while invincible and records nothing. Otherwise it adds CharaManager's crystal
    /// damage bonus and clamps the sum to 1..1e9, so 3 with a bonus of -5 becomes 1. The hit and
    /// the damage, truncated to int, go to GameDataManager.
    /// </summary>
    private float CheckDamage(float amount)
    {
        if (invincibility) return 0f;

        var damage = Mathf.Clamp(amount + CharaManager.Instance.GetCrystalDamage(), 1f, 1000000000f);

        GameDataManager.Instance.AddCrystalHitCount();
        GameDataManager.Instance.AddCrystalDamageTotal((int)damage);

        return damage;
    }

    private void GameOver()
    {
        //クリスタル破壊時のエフェクト

        SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(EffectType.AreaBroken, transform.position + Vector3.up * 0.5f, Quaternion.identity);

        //クリスタルのHPが0になった時の処理
        //ゲームオーバー
        SingletonMonoBehaviour<StartManager>.Instance.GameOver();
        CrystalManager.Instance.nowCrystal = null;
        Destroy(gameObject);
    }

    /// <summary>
    /// Refills HP to maxHP × 5% × level, truncated: a maximum of 200 at level 3 gives 30, and a
    /// level of -1 leaves HP unchanged. The item is then removed by its slot number, and the burst
    /// gets HP × level, 90 in that example.
    /// </summary>
    private void CheckBattery()
    {
        int level = LevelUPItemManager.Instance.GetItemLevel(battery);

        if (level != -1)
        {
            var maxHP = CharaManager.Instance.GetCrystalHP();

            this.hp = (int)(maxHP * (0.05f * level));
        }

        int num = LevelUPItemManager.Instance.HasItemNumber(battery);
        LevelUPItemManager.Instance.RemoveItem(num);

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("ステータス治療1");

        SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(EffectType.CrystalRecovery, transform.position + Vector3.up * 0.5f, Quaternion.identity);

        crystalBurst.SetInit(hp * level);

        // For the next 2 seconds CheckDamage returns 0, so hits arriving right after the revival
        // do not cut the refilled HP.
        StartCoroutine(InvincibilityTime());
    }

    private IEnumerator InvincibilityTime()
    {
        invincibility = true;
        yield return new WaitForSeconds(2f);
        invincibility = false;
    }
}
