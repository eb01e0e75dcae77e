/*
 * Drives one enemy from spawn to removal. EnemyInit registers the enemy with EnemyManager and
 * rebuilds every stat from its EnemyData, scaled by game mode, stage, loop count, rarity and, in
 * Hard mode, a weighted random modifier. After that, a caller must invoke OnUpdate each frame; it
 * ticks debuff timers and runs a small state machine in which Move counts down the attack
 * interval, Attack starts a BurstAttack or MultiShot coroutine, and that coroutine moves the enemy
 * to AttackEndWait, which leads back to Move. ApplyDamage is the single entry for hits: it applies
 * debuffs and critical hits, refreshes the HP UI and sends the enemy to a death routine. Each
 * death routine first sets the Die state and unregisters the enemy, and that Die state blocks all
 * further damage, updates and deaths.
 */
using CartoonFX;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Relies on every serialized reference being assigned (buffEffect needs at least three entries)
/// and on EnemyInit running before the first OnUpdate call.
/// </summary>
public class Enemy : MonoBehaviour
{
    /// <summary>
    /// Move walks toward targetPos, Attack fires one volley and then waits for its coroutine,
    /// AttackEndWait counts down, and Die stops OnUpdate and ApplyDamage and makes the death
    /// routines return early.
    /// </summary>
    public enum EnemyState
    {
        Move,
        Attack,
        AttackEndWait,
        Die,
        Special
    }
    //  状態
    private EnemyState enemyState;

    [Header("データ")]
    public EnemyData data;

    [Header("攻撃")]
    [SerializeField]
    private AttackPattern normalAttack;
    /// <summary>
    /// AttackAttribute.None makes Attack() return without firing. The value comes from
    /// data.enemyAttack, and the Hard-mode Attack modifier forces it to Normal.
    /// </summary>
    private AttackAttribute bulletData = AttackAttribute.None;

    /// <summary>
    /// 火デバフのレベル
    /// </summary>
    int fireLevel = 1;

    /// <summary>
    /// EnemyInit overwrites this with 2.5, 3.5 for Big or 5 for bosses. It is the lockout applied
    /// after a debuff lands.
    /// </summary>
    private float invincibleTime = 3f; //無敵時間


    /// <summary>
    /// 今のHP
    /// </summary>
    private float currentHP;

    // 最大HP
    private float maxHP;

    /// <summary>
    /// 移動速度
    /// </summary>
    private float speed;

    [Header("スプライト")]
    [SerializeField]
    private Animator anime;
    [SerializeField]
    private PlayerSpriteChange playerSpriteChange;
    [SerializeField]
    private GameObject spritePar;
    [SerializeField]
    private GameObject rainbowSprite;

    [Header("特殊な動き用のオブジェクト")]
    [SerializeField]
    private List<EnemySpecialObj> enemySpecialObj;

    [Header("当たり判定。演出時に判定を取らないように")]
    [SerializeField]
    private BoxCollider boxCollider;

    [Header("HPのテキスト")]
    [SerializeField]
    private TMP_Text hpText;

    [SerializeField]
    private Image hpValue;
    [SerializeField]
    private GameObject hpObj;

    [Header("吹っ飛ぶときの音")]
    [SerializeField]
    AudioSource audioSource;



    /// <summary>
    /// キャラのタイプ
    /// </summary>
    private CharaType charaType;

    /// <summary>
    /// 攻撃するかどうか
    /// </summary>
    private bool attackEnemy = false;

    /// <summary>
    /// 攻撃のインターバル
    /// </summary>
    private float attackInterval;
    /// <summary>
    /// 攻撃のインターバル計算
    /// </summary>
    private float attackIntervalCount;

    /// <summary>
    /// 特殊のインターバル
    /// </summary>
    private int specialInterval = 0;
    /// <summary>
    /// Reload value for specialInterval. Each shot counts specialInterval down, and when it reaches
    /// zero one special shot fires and the counter is reset to this.
    /// </summary>
    private int startSpecialInterval;

    /// <summary>
    /// 2回目の攻撃処理
    /// </summary>
    private Coroutine attackCoro;

    /// <summary>
    /// Number of shots per volley. It is clamped to at least 1, or set to 1 or 2 by the Hard-mode
    /// Attack modifier.
    /// </summary>
    private int attackCount;

    /// <summary>
    /// 0になったら攻撃を終わる
    /// </summary>
    private float attackEndWait;
    /// <summary>
    /// Seconds spent in AttackEndWait after a volley. EnemyInit loads it from data.attackWait.
    /// </summary>
    private float attackEndWaitCount = 2f;

    /// <summary>
    /// Per-shot power factor in MultiShot, indexed by the shot number and clamped to the last
    /// entry, so shot 0 hits at full power and shot 7 or later at half.
    /// </summary>
    float[] powerMultiplier = { 1f, 0.95f, 0.9f, 0.85f, 0.8f, 0.7f, 0.6f, 0.5f };




    /// <summary>
    /// ターゲット
    /// </summary>
    Vector3 targetPos;








    //----------デバフ状態----------//
    /// <summary>
    /// 火のデバフ。味方に対してデバフしないように
    /// </summary>
    [Header("デバフ状態")]
    private float fireTimer;
    /// <summary>
    /// ダメージを与えるタイマー
    /// </summary>
    private float fireTickTimer;

    /// <summary>
    /// 氷のデバフ
    /// </summary>
    private float iceTimer;
    /// <summary>
    /// 雷のデバフ
    /// </summary>
    private float thunderTimer;



    /// <summary>
    /// 無敵時間
    /// </summary>
    private float invincibleCount;


    /// <summary>
    /// Index 0 is the fire effect, 1 ice and 2 thunder. BuffTime and ApplyDamage address them by
    /// these fixed indices.
    /// </summary>
    [SerializeField]
    GameObject[] buffEffect;


    [Header("レアエフェクト")]
    [SerializeField]
    GameObject rareEffect;

    /// <summary>
    /// Rolled only on an initial spawn (gap true). It doubles HP, multiplies crystal damage by 1.5
    /// and speed by 1.2, and adds coin drops in EnemyDes.
    /// </summary>
    bool rare;

    /// <summary>
    /// When set, a boss dies through EnemyDes instead of BossDes, and ExpDrop gives fixed large
    /// drops. ExpDrop checks only this flag, so it applies to any enemy spawned with it.
    /// </summary>
    bool bossRush;




    [Header("水の動きの時")]
    [SerializeField]
    GameObject waterMoveEffect;

    /// <summary>
    /// Set only in Hard mode. It picks the stat modifier in EnemyInit and the running animation
    /// BuffTime returns to.
    /// </summary>
    RGBPowerUP waveRGBPower = RGBPowerUP.None;

    /// <summary>
    /// 横揺れのオフセット
    /// </summary>
    private float sideOffset;
    /// <summary>
    /// 横揺れのタイマー
    /// </summary>
    private float waveTimer;


    /// <summary>
    /// Offset added to critical chance, indexed by myCount and clamped to the last entry: myCount 3
    /// gives -0.02 and myCount 10 gives -0.05.
    /// </summary>
    float[] criticalMultiplier = { 0f, -0.005f, -0.012f, -0.02f, -0.028f, -0.04f, -0.05f };

    /// <summary>
    /// 死んでいるかどうか
    /// </summary>
    public bool GetDesCheck
    {
        // True from the moment any death routine starts, even while the knockback animation is
        // still playing.
        get { return enemyState == EnemyState.Die; }
    }

    /// <summary>
    /// ボスかどうか
    /// </summary>
    public bool GetCheckBoss
    {
        get { return charaType == CharaType.Boss; }
    }

    /// <summary>
    /// 属性
    /// </summary>
    public AttackAttribute GetAttribute
    {
        get { return data.attribute; }
    }

    /// <summary>
    /// Only Normal-type enemies can be rare, and only from wave 5, and never before stage index 3
    /// in Normal mode. The chance is 0.007 at wave 5 and rises 0.003 per wave, so wave 15 gives
    /// 0.037; it reaches the 0.15 cap at wave 53.
    /// </summary>
    bool CheckRare(int waveCount)
    {
        if (charaType != CharaType.Normal) return false;

        var gm = GameDataManager.Instance;

        // The rare effect is hidden before any early return, so a non-rare roll never leaves it
        // visible.
        rareEffect.SetActive(false);

        // 条件判定
        if (gm.CurrentStageNum < 3 && gm.GetGameMode() == GameMode.Normal) return false;
        if (waveCount < 5) return false;

        bool result = false;

        float baseChance = 0.007f;   // waveCount=5のとき
        float increment = 0.003f;    // 1ウェーブごとの増加
        float maxChance = 0.15f;     // 上限

        float finalChance = baseChance + (waveCount - 5) * increment;
        finalChance = Mathf.Min(finalChance, maxChance);

        // 判定
        if (UnityEngine.Random.value <= finalChance)
        {
            rareEffect.SetActive(true);
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Weights for RGBPower(). EnemyInit resets the three entries to zero on each Hard-mode spawn
    /// before filling them per enemyId.
    /// </summary>
    Dictionary<RGBPowerUP, float> RGBChance = new Dictionary<RGBPowerUP, float>();

    /// <summary>
    /// gap marks an initial spawn. When it is false, the random speed, attack and attack-scale
    /// multipliers are neutralized and rarity is not rolled. wRGBPower matters only in Hard mode,
    /// where None means the modifier is drawn from this enemy's own weights.
    /// </summary>
    public void EnemyInit(EnemyData d, bool gap, int waveCount, bool bRush, float bossHPMul, RGBPowerUP wRGBPower)
    {
        // ★ この Enemy を登録
        EnemyManager.Instance.RegisterEnemy(this);

        // Cached once because the mode and stage are checked many times below.
        var gm = GameDataManager.Instance;

        waveRGBPower = RGBPowerUP.None;

        sideOffset = 0f;

        // クリスタルに近づくタイプ初期化
        waveTimer = 0f;

        // Every per-spawn visual and timer is reset here, so nothing from an earlier activation of
        // this object carries over.
        waterMoveEffect.SetActive(false);
        // Restores the collider and full sprite height and hides the mole object, so a burrowed
        // state never survives into the new spawn.
        MoleInit();
        foreach (var obj in enemySpecialObj)
        {
            if (obj.spObj == null) continue;
            obj.spObj.SetActive(false);
        }

        //----------データの取得、初期化----------//
        data = d;

        charaType = data.charaType;

        rare =false;
        rareEffect.SetActive(false);
        bossRush = bRush;



        // Endless mode reads the loop count for its multiplier, and every mode adds it to the
        // attack count.
        int loopCount= ItemManager.Instance.loopCount;

        // Resulting multipliers: 1 in Normal, 2 in Hard, and 1.5 + 0.5 × loopCount in Endless
        // (loop 2 gives 2.5). Stage index 23 adds 0.3 on top, so Hard on that stage gives 2.3.
        var difficultyMultiplier = 1f;
        //ハードなら2倍
        if (gm.GetGameMode() == GameMode.Hard)
        {
            difficultyMultiplier = 2f;
        }
        if(gm.GetGameMode() == GameMode.Endless)
        {
            //エンドレスは敵の強さをインクリメントしない。その代わりに周回で強くする
            difficultyMultiplier = 1.5f + 0.5f * loopCount;
        }

        //24は温泉ステージ
        if(gm.CurrentStageNum==23)
        {
            difficultyMultiplier += 0.3f;
        }


        // Rarity is rolled here, so the rare HP, damage and speed bonuses below read the result.
        if (gap)
        {
            rare = CheckRare(waveCount);
        }

        //　火のデバフタイマー
        fireTimer = 0;
        iceTimer = 0;
        thunderTimer = 0;
        fireTickTimer = 0;
        invincibleCount = 0;

        // Stays zero until a fire debuff sets it, so no fire tick damage occurs before then.
        fireLevel = 0;

        //エフェクト非表示
        foreach (var b in buffEffect)
        {
            b.SetActive(false);
        }

        //移動速度の倍率
        float speedMul = Random.Range(0.96f, 1.04f);
        //攻撃力倍率
        float attackPowerMul = Random.Range(0.97f, 1.03f);
        //攻撃速度倍率
        float atSpeedMul = Random.Range(0.95f, 1.05f);
        //攻撃スケール
        float atScaleMul = Random.Range(0.96f, 1.04f);
        //スケール倍率
        float scaleMul = Random.Range(0.95f, 1.05f);

        // Bosses get a slightly different attack jitter and no scale jitter. scaleMul is the only
        // jitter not neutralized by the !gap branch below.
        if (GetCheckBoss)
        {
            attackPowerMul = Random.Range(0.98f, 1.04f);
            atSpeedMul = Random.Range(0.92f, 1.02f);
            scaleMul = 1f;

            // ボス登場
            SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(
                EffectType.BossIns,
                transform.position + Vector3.up, Quaternion.identity);
        }
        else
        {
            //ノーマルアイテム
            SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(
                EffectType.MapItemDes,
                transform.position + new Vector3(0, 0.5f, -1.75f), Quaternion.identity);
        }

        //2回目以降の出現
        if (!gap)
        {
            // A later (non-gap) appearance keeps exact data stats for speed and attack, though
            // scaleMul still varies.
            speedMul = 1f;
            attackPowerMul = 1f;
            atSpeedMul = 1f;
            atScaleMul = 1f;
        }


        //希少個体
        float rareMul = 1f;
        if (rare)
        {
            rareMul = 2f;
        }
        //最大HP
        float baseHP = data.maxHP * (1 + (CharaManager.Instance.GetEnemyHP()+ bossHPMul) * 0.01f);
        // Worked example: data.maxHP 100, GetEnemyHP 20 and bossHPMul 0 give 100 × 1.2 = 120. Rare
        // and Hard then give 120 × 2 × 2 = 480. The clamp keeps the result between 10 and 1e10.
        baseHP = Mathf.Clamp(baseHP * rareMul * difficultyMultiplier, 10f, 1e10f);
        this.maxHP = baseHP;
        //今のHPを最大にする
        currentHP = maxHP;

        //クリスタル攻撃力
        //難易度で攻撃力もUP
        float crystalDamage = rare ? (data.crystalDamage * 1.5f * difficultyMultiplier) : (data.crystalDamage * difficultyMultiplier);
        // Worked example: crystalDamage 10 for a rare enemy in Hard mode gives 10 × 1.5 × 2 = 30.
        CrystalDamage = crystalDamage;


        //移動速度
        rareMul = 1f;
        // rareMul is reused here with a different value: rare enemies move 1.2× faster.
        if (rare)
        {
            rareMul = 1.2f;
        }
        speed = data.moveSpeed * speedMul * rareMul;

        //攻撃
        attackEnemy = false;
        // A zero interval marks a non-attacking enemy. The Hard-mode Attack modifier can still
        // turn attacking on later.
        if (data.attackInterval != 0)
        {
            attackEnemy = true;
        }
        bulletData = data.enemyAttack;
        attackInterval = data.attackInterval * atSpeedMul;
        // Starting the countdown at the full interval delays the first volley by one whole
        // interval after spawn.
        attackIntervalCount = attackInterval;
        // Difficulty scales projectile power as well as HP and crystal damage.
        normalAttack.power = data.attackPower * attackPowerMul * difficultyMultiplier;
        normalAttack.speed = data.attackSpeed * speedMul;
        normalAttack.attackScale = data.attackScale * atScaleMul;
        // On stage index 23 the wait is cut to 45%, for example 2 s becomes 0.9 s.
        attackEndWaitCount = data.attackWait;
        if (gm.CurrentStageNum == 23)
        {
            attackEndWaitCount *= .45f; //温泉ステージは攻撃速度UP。
        }

        // Later overrides win: Hard and Endless replace the stage-23 value. Integer Random.Range
        // excludes its upper bound, so the results are 4–7 or 3–7.
        startSpecialInterval = data.specialInterval;
        //温泉ステージは特殊攻撃を行うタイミングを大きめに。開始時期を遅くする
        if (gm.CurrentStageNum == 23)
        {
            startSpecialInterval = Random.Range(4, 8);
        }
        if (gm.GetGameMode() == GameMode.Hard)
        {
            startSpecialInterval = Random.Range(3, 8);
        }
        if(gm.GetGameMode() == GameMode.Endless)
        {
            startSpecialInterval = Random.Range(4, 8);
        }
        specialInterval = startSpecialInterval;

        // attackCount adds 2 for stage index 23 and 2 for Hard. Worked example: data.attckCount 2
        // with loopCount 1, in Hard mode on that stage, gives 2 + 1 + 4 = 7 shots.
        int plusMultiplierCount = 0;
        if (gm.CurrentStageNum == 23)
        {
            plusMultiplierCount += 2;
        }
        if (gm.GetGameMode() == GameMode.Hard)
        {
            plusMultiplierCount += 2;
        }

        //攻撃回数
        //温泉ステージ、ハードモードなら増やす
        attackCount = Mathf.Clamp(data.attckCount + loopCount + plusMultiplierCount, 1, 999999999);

        //大きさは2.2倍。ボスは2.5倍
        float rScaleX = 1f;
        if (GetCheckBoss)
        {
            rScaleX = 2.5f;
        }
        // Checked after the boss branch, so a boss that is also Big uses 2.2.
        if (data.enemyType == EnemyType.Big)
        {
            rScaleX = 2.2f;
        }
        transform.localScale = Vector3.one;
        // Worked example: a boss with data.scale 1.2 ends at 2.5 × 1.2 × 1 = 3.0.
        transform.localScale = Vector3.one * rScaleX * data.scale * scaleMul;

        //状態の初期化
        enemyState = EnemyState.Move;

        //攻撃の当たり判定
        boxCollider.enabled = true;

        playerSpriteChange.SpriteChange(data.sprites);
        rainbowSprite.SetActive(false);
        //レインボーポケヤンの汚染だ
        if (data.rainbowSprites.Length != 0)
        {
            // The rainbow layer is shown only when the data provides rainbow sprites.
            rainbowSprite.SetActive(true);
            playerSpriteChange.RainbowSpriteChange(data.rainbowSprites);
        }

        anime.Play("Idle");

        // Draws the full-HP bar and text for this spawn and makes the HP object visible.
        UIUpdate();

        //無敵時間
        invincibleTime = 2.5f;
        if (data.enemyType == EnemyType.Big)
        {
            invincibleTime = 3.5f;
        }
        // Checked last, so a boss always uses 5 s even if it is also Big.
        if (GetCheckBoss)
        {
            invincibleTime = 5f;
        }

        // Hard mode applies two layers. First comes a per-enemyId jitter on scale, HP and speed,
        // then one modifier taken from the wave or drawn from weights. currentHP is reset wherever
        // maxHP changes so the enemy starts at full health.
        if (gm.GetGameMode() == GameMode.Hard)
        {
            waveRGBPower = wRGBPower;
            // デバフステータスを初期化
            RGBChance[RGBPowerUP.Scale] = 0f;
            RGBChance[RGBPowerUP.Speed] = 0f;
            RGBChance[RGBPowerUP.Attack] = 0f;
            //敵毎に値を変える
            if (data.enemyId == 0)
            {
                transform.localScale *= Random.Range(0.75f, 1.06f);
                maxHP *= Random.Range(1f, 1.05f);
                speed *= Random.Range(1f, 1.05f);
                currentHP = maxHP;
            }
            if (data.enemyId == 1)
            {
                transform.localScale *= Random.Range(0.7f, 1f);
                maxHP *= Random.Range(1f, 1.02f); ;
                speed *= Random.Range(1f, 1.1f);
                currentHP = maxHP;
            }
            if (data.enemyId == 2)
            {
                transform.localScale *= Random.Range(0.75f, 1.08f);
                maxHP *= Random.Range(1.08f, 1.1f);
                speed *= Random.Range(1f, 1.07f);
                currentHP = maxHP;
            }

            //もしデフォならステータスを決める
            if (waveRGBPower == RGBPowerUP.None)
            {
                // Worked example: for enemyId 0 the weights 12/5/1 give Scale 12/18, Speed 5/18
                // and Attack 1/18.
                if (data.enemyId == 0)
                {
                    RGBChance[RGBPowerUP.Scale] = 12;
                    RGBChance[RGBPowerUP.Speed] = 5;
                    RGBChance[RGBPowerUP.Attack] = 1;
                }
                if (data.enemyId == 1)
                {
                    RGBChance[RGBPowerUP.Scale] = 4;
                    RGBChance[RGBPowerUP.Speed] = 11;
                    RGBChance[RGBPowerUP.Attack] = 1;
                }
                if (data.enemyId == 2)
                {
                    RGBChance[RGBPowerUP.Scale] = 10;
                    RGBChance[RGBPowerUP.Speed] = 6;
                    RGBChance[RGBPowerUP.Attack] = 4;
                }
                waveRGBPower = RGBPower();
            }

            switch (waveRGBPower)
            {
                case RGBPowerUP.Scale:
                    transform.localScale *= Random.Range(0.7f, 1.7f);
                    this.maxHP *= Random.Range(1.2f, 1.4f);
                    currentHP = maxHP;
                    break;
                case RGBPowerUP.Speed:
                    speed *= Random.Range(1.1f, 1.7f);
                    currentHP = maxHP;
                    break;
                // Forces this enemy to attack even when its data interval is 0. The integer ranges
                // give 1–2 shots per volley and a 6–8 s interval.
                case RGBPowerUP.Attack:
                    bulletData = AttackAttribute.Normal;
                    attackEnemy = true;
                    attackCount = Random.Range(1, 3);
                    attackInterval = Random.Range(6, 9);
                    attackIntervalCount = attackInterval;
                    break;
                case RGBPowerUP.ScaleMini:
                    transform.localScale *= 0.2f;
                    break;
                case RGBPowerUP.ScaleBig:
                    transform.localScale *= 2f;
                    speed *= 1.1f;
                    break;
                case RGBPowerUP.SpeedFast:
                    speed *= 1.5f;
                    break;
                case RGBPowerUP.DogRun:
                    // Only enemyId 0–2 have the DogRun clip; the others keep their current
                    // animation.
                    if (data.enemyId < 3)
                    {
                        anime.Play("DogRun");
                    }
                    maxHP *= 1.2f;
                    currentHP = maxHP;
                    break;
                case RGBPowerUP.DogRun2:
                    // Sets speed to a flat 5, replacing every earlier speed multiplier.
                    speed = 5f;
                    if (data.enemyId < 3)
                    {
                        anime.Play("DogRun2"); // 2体だけ特別にAnim変える
                    }
                    else
                    {
                        anime.Play("DogRun");
                    }
                    maxHP *= 1.2f;
                    currentHP = maxHP;
                    break;
                case RGBPowerUP.BossSpeed10:
                    speed *= 1.1f;
                    break;
            }
        }


        // Without a crystal there is no target, so the enemy is removed at once without drops and
        // targetPos is never set.
        if (GM.Instance.crystal == null)
        {
            AllHide();
            return;
        }
        //攻撃地点を設定
        targetPos = GM.Instance.crystal.position;
        // Worked example: spawning at x 7 aims at the crystal's x plus a random value in ±4.5,
        // while spawning at x 2 keeps x 2 and walks straight along z.
        if (Mathf.Abs(transform.position.x) > 5) //来ている場所がマップの外気味なら
        {
            targetPos.x += Random.Range(-4.5f, 4.5f);
        }
        else //マップの中側
        {
            targetPos.x = transform.position.x;
        }
    }

    // 重み付きランダム（Dictionary 使用）
    private RGBPowerUP RGBPower()
    {
        // 合計値を計算
        float sum = RGBChance.Values.Sum();

        // A zero or empty weight total yields None, which leaves the stats untouched in the switch
        // that follows.
        if (sum <= 0) return RGBPowerUP.None;

        // 0?sum のランダム値
        float rand = Random.Range(0f, sum);
        float cumulative = 0f;

        // 各キーの確率を足して、ランダム値が収まる範囲を探す
        foreach (var kv in RGBChance)
        {
            // Draws a weighted pick: with weights 12, 5 and 1 visited in that order, a roll of 14
            // passes 12, stops at 17, and picks the second key.
            cumulative += kv.Value;
            if (rand <= cumulative)
                return kv.Key;
        }

        // 保険
        return RGBPowerUP.None;
    }

    /// <summary>
    /// The effect stays on until the next EnemyInit, BossDes, Crystal or EnemyDes hides it.
    /// </summary>
    public void WaterIn()
    {
        waterMoveEffect.SetActive(true);
    }

    /// <summary>
    /// UIの更新
    /// </summary>
    void UIUpdate()
    {
        if (hpText != null) //テキストがあったら
        {
            // The cast truncates, so 12.7 HP shows as 12.
            hpText.text = ((int)currentHP).ToString(); //テキストを更新
        }

        if (hpValue != null)
        {
            // maxHP is at least 10 at init and afterward is multiplied only by positive factors,
            // so this division has a nonzero divisor.
            hpValue.fillAmount = currentHP / maxHP;
        }

        if (currentHP <= 0) //0以下なら非表示
        {
            if (hpText != null) //テキストがあったら
            {
                hpText.text = "";
            }
            if (hpObj != null) //非表示
            {
                hpObj.SetActive(false);
            }
        }
        else
        {
            if (hpObj != null) //表示
            {
                hpObj.SetActive(true);
            }
        }
    }

    /// <summary>
    /// ゲームオーバー演出
    /// </summary>
    public void GameOver()
    {
        anime.Play("Wai");
    }
    /// <summary>
    /// ゲームクリア演出
    /// </summary>
    public void GameClear()
    {
        //ボスなら爆発せずそのまま
        if (GetCheckBoss)
        {
            return;
        }
        anime.Play("DebuffIce");
        StartCoroutine(ClearBomb());
    }
    /// <summary>
    /// Runs the knockback without entering the Die state, so the enemy still counts as alive until
    /// it is deactivated.
    /// </summary>
    IEnumerator ClearBomb()
    {
        yield return new WaitForSeconds(1.9f);
        StartCoroutine(KnockbackCoroutine());
    }


    /// <summary>
    /// デバフの時間管理
    /// </summary>
    void BuffTime()
    {
        // Ticks every debuff timer once per frame. Fire deals damage every 0.1 s; the first tick
        // is immediate because fireTickTimer starts at zero. Worked example: fireLevel 5 with the
        // Fire character gives 10 per tick, about 200 over a 2 s burn.
        if (fireTimer > 0)
        {
            fireTimer -= Time.deltaTime;
            fireTickTimer -= Time.deltaTime;
            if (fireTickTimer <= 0)
            {
                //火のキャラならダメージ2倍
                float av = 1f;
                if (GM.Instance.charaName == CharaName.Fire)
                {
                    av = 2f;
                }
                // DeBuffDamage skips critical hits and the hit effect in ApplyDamage, and deBuff
                // false keeps the tick from reapplying the debuff.
                ApplyDamage(1f * av * fireLevel, AttackAttribute.DeBuffDamage, 1, 0, false, 1f);
                fireTickTimer = 0.1f;
            }
        }
        else
        {
            buffEffect[0].SetActive(false);
        }

        if (iceTimer > 0)
        {
            iceTimer -= Time.deltaTime;
        }
        else
        {
            buffEffect[1].SetActive(false);
        }

        if (thunderTimer > 0)
        {
            thunderTimer -= Time.deltaTime;
        }
        else
        {
            buffEffect[2].SetActive(false);
        }

        //どっかのタイマーが回っていたら
        var flag = false;
        if (fireTimer > 0 || iceTimer > 0 || thunderTimer > 0)
        {
            flag = true;
        }
        // Once every debuff has expired, the enemy returns to its running or idle clip. This is
        // skipped during Attack so the attack clip is not cut off.
        if (!flag && enemyState != EnemyState.Attack)
        {
            if (waveRGBPower == RGBPowerUP.DogRun)
            {
                if (data.enemyId < 3)
                {
                    anime.Play("DogRun");
                }
            }
            else if (waveRGBPower == RGBPowerUP.DogRun2)
            {
                if (data.enemyId < 3)
                {
                    anime.Play("DogRun2"); // 2体だけ特別にAnim変える
                }
                else
                {
                    anime.Play("DogRun");
                }
            }
            else
            {
                anime.Play("Idle"); //通常時は走らない
            }
        }
    }

    /// <summary>
    /// Called externally each frame rather than through Unity's Update. Dead enemies do nothing,
    /// and debuffs stop ticking at 0 HP.
    /// </summary>
    public void OnUpdate()
    {
        //死んでたら処理しない
        if (enemyState == EnemyState.Die)
        {
            return;
        }

        //----------無敵時間----------//
        if (invincibleCount > 0)
        {
            invincibleCount -= Time.deltaTime;
        }

        //HPが0より大きかったら
        if (currentHP > 0)
        {
            BuffTime();
        }

        switch (enemyState)
        {
            // Moles move and burrow in the Move state. Entering Attack restores them to the
            // surface so they can be hit while firing.
            case EnemyState.Move:
                //クリスタルに接近
                Move();
                if(data.enemySpecialMove == EnemySpecialMove.Mole)
                {
                    MoleMove();
                }
                break;
            case EnemyState.Attack:
                //遠距離攻撃
                if (data.enemySpecialMove == EnemySpecialMove.Mole)
                {
                    MoleInit();
                }
                Attack();
                break;
            case EnemyState.AttackEndWait:
                AttackEndWait();
                break;
        }
    }

    /// <summary>
    /// クリスタルに近づく処理
    /// </summary>
    void Move()
    {
        //クリスタルが無ければ処理しない
        if (GM.Instance.crystal == null)
        {
            return;
        }


        //攻撃するタイプなら
        if (attackEnemy)
        {
            // Thunder halves how fast the interval drains, so a 4 s interval takes 8 s.
            float attackTime = 1f; //早くなる分、雷属性に攻撃しずらく
            if (thunderTimer > 0)
            {
                attackTime = 0.5f;
            }

            //攻撃インターバルを減らす
            attackIntervalCount -= Time.deltaTime * attackTime;

            //インターバルが切れたら状態を遠距離攻撃に変更
            if (attackIntervalCount <= 0)
            {
                // Returns before moving, so the enemy stands still from the frame the attack
                // begins.
                enemyState = EnemyState.Attack;
                return;
            }
        }

        //----------移動----------//
        float normalMoveSpeed = 1;
        //ステージ依存
        if (SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.StageSpeedUP))
        {
            normalMoveSpeed = 1.5f;
        }

        // Worked example: speed 2 with GetEnemySpeed 10 gives 2.2. Ice halves that to 1.1, and the
        // stage speed buff raises it to 1.65.
        float iceMoveSpeed = 1;
        if (iceTimer > 0)
        {
            iceMoveSpeed = 0.5f;
        }

        //移動速度の計算処理
        float rSpeed = speed * (1 + (CharaManager.Instance.GetEnemySpeed() * 0.01f)) * iceMoveSpeed * normalMoveSpeed;
        //クリスタルに向かなベクトル
        Vector3 direction = (targetPos - transform.position).normalized;
        // direction is normalized, so only rSpeed sets the pace toward targetPos.
        Vector3 move = direction * rSpeed * Time.deltaTime;

        // Adds a sideways sine sway on top of the forward step.
        if (data.frequency != 0) // 例: frequency = 1?? 揺れの数
        {
            waveTimer += Time.deltaTime;

            // サイン波で横方向のオフセットを作る
            Vector3 sideDir = Vector3.Cross(Vector3.up, direction).normalized; // directionに垂直
            float newOffset = Mathf.Sin(waveTimer * data.frequency) * data.amplitude;
            // Only the change from the previous offset is added, so lateral displacement stays
            // within ±amplitude instead of accumulating. Worked example: frequency 2, amplitude
            // 0.5 and waveTimer 0.785 give an offset of 0.5.
            float deltaSide = newOffset - sideOffset; // 前フレームとの差分だけ加算
            move += sideDir * deltaSide;

            sideOffset = newOffset;
        }

        transform.position += move;
    }

    /// <summary>
    /// While z is 3 or more, the sprite is flattened to 0.005 height, the collider is off and the
    /// mole object is shown, so the enemy cannot be hit. Below z 3 it surfaces through MoleInit.
    /// </summary>
    void MoleMove()
    {
        if (transform.position.z < 3)
        {
            MoleInit();
            return;
        }
        boxCollider.enabled = false;
        //モグラ
        spritePar.transform.localScale = new Vector3(1, 0.005f, 1);
        //モグラ出現
        SetActiveByName(EnemySpecialMove.Mole.ToString(), true);
    }
    void MoleInit()
    {
        boxCollider.enabled = true;
        //モグラ
        spritePar.transform.localScale = new Vector3(1, 1, 1);
        // The lookup name is the enum's name, so the list entry must be named exactly "Mole".
        SetActiveByName(EnemySpecialMove.Mole.ToString(), false);
    }
    /// <summary>
    /// targetNameだけ有効にして他を全部非アクティブにする
    /// targetNameがなかった場合は何もアクティブにならない
    /// </summary>
    /// <param name="targetName">残したいオブジェクト名</param>
    void SwitchActiveObjByName(string targetName)
    {
        // Entries with no object are skipped. Each remaining object is active only if its name
        // matches, so an unknown name deactivates all of them.
        foreach (var obj in enemySpecialObj)
        {
            if (obj.spObj == null)
            {
                continue;
            }
            bool isTarget = obj.name == targetName;

            obj.spObj.SetActive(isTarget);
        }
    }


    void SetActiveByName(string targetName, bool isActive)
    {
        // リストから Name が targetName のデータを探す
        var target = enemySpecialObj.Find(x => x.name == targetName);

        // もし見つかったら
        if (target != null && target.spObj != null)
        {
            // 引数 isActive の値に従って見た目を切り替えます
            target.spObj.SetActive(isActive);
        }
        else
        {
            // 見つからなかった時はデバッグログを出す（任意）
            Debug.LogWarning($"{targetName} という名前のオブジェクトは見つかりませんでした。");
        }
    }


    /// <summary>
    /// クリスタルに攻撃する処理
    /// </summary>
    void Attack()
    {
        //クリスタルが無ければ処理しない
        if (GM.Instance.crystal == null)
        {
            return;
        }

        // Attack() runs every frame of the Attack state. After the first call resets the interval,
        // later calls return here until the volley coroutine moves the enemy to AttackEndWait.
        if (attackIntervalCount > 0)
        {
            return;
        }

        if (bulletData == AttackAttribute.None)
        {
            return;
        }
        //インターバルをリセット
        attackIntervalCount = attackInterval;

        //デバフ無しなら
        if (fireTimer <= 0 && iceTimer <= 0 && thunderTimer <= 0)
        {
            // The attack clip is skipped while any debuff is active, so the debuff animation stays
            // visible.
            anime.Play("Attack");
        }

        if (data.attackType == AttackType.Burst)
        {
            attackCoro = StartCoroutine(BurstAttack());
        }
        if (data.attackType == AttackType.MultiShot)
        {
            attackCoro = StartCoroutine(MultiShot());
        }
        // Integer Random.Range(0, 2) yields 0 or 1, a 50/50 choice between the two volley styles.
        if (data.attackType == AttackType.Random)
        {
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                attackCoro = StartCoroutine(BurstAttack());
            }
            else
            {
                attackCoro = StartCoroutine(MultiShot());
            }
        }
    }

    IEnumerator BurstAttack()
    {
        // Aim is fixed once per volley, with an integer x offset from -3 to 2 added at the
        // crystal, and flattened to the ground plane.
        Vector3 attackDir = (GM.Instance.crystal.transform.position + new Vector3(UnityEngine.Random.Range(-3, 3), 0, 0) - transform.position).normalized;
        attackDir.y = 0;

        // 攻撃回数
        for (int i = 0; i < attackCount; i++)
        {
            //バトル中以外はリターン
            if (GM.Instance.NowState != GM.StateGame.Game)
            {
                // The loop stops as soon as the game leaves the Game state or the enemy's HP
                // reaches zero.
                yield break;
            }

            //死んでたらリターン
            if (currentHP <= 0)
            {
                yield break;
            }

            // 特殊攻撃のインターバル---
            specialInterval--;
            AttackAttribute attack = bulletData;

            if (specialInterval <= 0 && data.specialAttack != AttackAttribute.None)
            {
                specialInterval = startSpecialInterval;
                attack = data.specialAttack; //特殊攻撃に切り替え
            }

            // プールから取得
            var bObj = EnemyAttackPool.Instance.GetAttack(attack, transform.position + Vector3.up * 0.5f, Quaternion.LookRotation(attackDir));
            EnemyBullet b = bObj.GetComponent<EnemyBullet>();
            if (b)
            {
                b.Init(attackDir, normalAttack, 1f);
            }

            // 少し待つ（好みで変更可）
            yield return new WaitForSeconds(0.5f);
        }

        // The end wait begins only after the last shot's 0.5 s delay has passed.
        enemyState = EnemyState.AttackEndWait;
        attackEndWait = attackEndWaitCount;
    }

    /// <summary>
    /// Fires from five lateral slots (0, ±1.5, ±3) in turn. Each volley is randomly either
    /// staggered in z or flat.
    /// </summary>
    IEnumerator MultiShot()
    {
        float[] xPos = { 0f, 1.5f, -1.5f, 3f, -3f };
        float[] normal = new float[] { 0f, 0.15f, 0.15f, 0.3f, 0.3f };
        float[] reverse = new float[] { 0f, 0f, 0f, 0f, 0f };
        float[] zPos = (UnityEngine.Random.Range(0, 2) == 0) ? normal : reverse;


        Vector3 attackDir = (GM.Instance.crystal.transform.position + new Vector3(UnityEngine.Random.Range(-3, 3), 0, 0) - transform.position).normalized;
        attackDir.y = 0;

        int loopCount = xPos.Length;
        float normalWait = 0.15f;
        float specialWait = 0.5f;

        for (int i = 0; i < attackCount; i++)
        {
            //バトル中以外はリターン
            if (GM.Instance.NowState != GM.StateGame.Game)
            {
                yield break;
            }

            //死んでたらリターン
            if (currentHP <= 0)
            {
                yield break;
            }

            // ループ内位置
            int index = i % loopCount;



            // 特殊攻撃のインターバル---
            specialInterval--;
            // The normal shot here comes from data.enemyAttack, so the Hard-mode override of
            // bulletData does not change it.
            AttackAttribute attack = data.enemyAttack;

            if (specialInterval <= 0 && data.specialAttack != AttackAttribute.None)
            {
                specialInterval = startSpecialInterval;
                attack = data.specialAttack; //特殊攻撃に切り替え
            }

            // プールから取得
            var bObj = EnemyAttackPool.Instance.GetAttack(attack, transform.position + new Vector3(xPos[index], 0.5f, zPos[index]), Quaternion.LookRotation(attackDir));
            EnemyBullet b = bObj.GetComponent<EnemyBullet>();
            // Later shots hit weaker: shots 0–6 use 1, 0.95, 0.9, 0.85, 0.8, 0.7 and 0.6.
            var multiplier = powerMultiplier[Mathf.Min(i, powerMultiplier.Length - 1)];
            if (b)
            {
                b.Init(attackDir, normalAttack,1f, multiplier);
            }

            // 少し待つ（好みで変更可）
            if (i < attackCount - 1)
            {
                // Shots within a row wait 0.15 s, each completed row of five waits 0.5 s, and the
                // last shot waits nothing. Worked example: 7 shots take 4 × 0.15 + 0.5 + 0.15 =
                // 1.25 s.
                if ((i + 1) % loopCount == 0)
                {
                    // ループ末尾 → 0.5秒待つ
                    yield return new WaitForSeconds(specialWait);
                }
                else
                {
                    yield return new WaitForSeconds(normalWait);
                }
            }
        }
        enemyState = EnemyState.AttackEndWait;
        attackEndWait = attackEndWaitCount;
    }

    void AttackEndWait()
    {
        // When this reaches zero the enemy walks again, and the next volley waits a full
        // attackInterval, which Attack() reset when it fired.
        attackEndWait -= Time.deltaTime;

        if (attackEndWait <= 0)
        {
            enemyState = EnemyState.Move;
        }
    }

    /// <summary>
    /// Set only in EnemyInit from data.crystalDamage, with the rare and difficulty factors applied.
    /// </summary>
    public float CrystalDamage { get; private set; }

    /// <summary>
    /// ダメージを与える処理
    /// </summary>
    /// <param name="amount"></param>
    public void ApplyDamage(float amount, AttackAttribute attr, int level = 1, int myCount = 0, bool deBuff = false, float finalPower = 1f)
    {

        //死んでいたらリターン
        if (enemyState == EnemyState.Die)
        {
            return;
        }

        //----------デバフ状態を付与----------//
        if (AttributeRelation.IsInvalid(attr, data.attribute) && deBuff && invincibleCount <= 0)
        {
            // A debuff lands only if AttributeRelation.IsInvalid allows it, the caller passes
            // deBuff, and no lockout is running. The lockout blocks new debuffs for invincibleTime
            // but never the damage below.
            switch (attr)
            {
                case AttackAttribute.Fire:
                    //タイマーを設定
                    fireTimer = 2f;
                    anime.Play("Debuff");
                    buffEffect[0].SetActive(true);
                    // The cast truncates, so level 3 at finalPower 1.5 gives fireLevel 4.
                    fireLevel = (int)(level * finalPower); //level=1 finalPower=1で1 Lv5スレを取ったので5 Lv10 * 1.5で15
                    invincibleCount = invincibleTime; //デバフを付与したら+2秒無敵。何度も同じ敵にデバフを与えられないように
                    break;
                case AttackAttribute.Ice:
                    iceTimer = 2f;
                    anime.Play("DebuffIce");
                    buffEffect[1].SetActive(true);
                    invincibleCount = invincibleTime;
                    break;
                case AttackAttribute.Thunder:
                    thunderTimer = 2f;
                    anime.Play("DebuffIce");
                    invincibleCount = invincibleTime;
                    buffEffect[2].SetActive(true);
                    break;
            }
        }

        //----------実際に与えるダメージを計算----------//

        float multiplier = DamageCalculator.GetMultiplier(attr, data.attribute);
        // Damage is floored to a whole number after the attribute multiplier, so 7 × 1.5 gives 10.
        float finalDamage = Mathf.FloorToInt(amount * multiplier);

        bool critcal = false;

        //デバフダメージ以外は処理する
        if (attr != AttackAttribute.DeBuffDamage)
        {
            float elecPlus = 0f;
            if (thunderTimer > 0)
            {
                //雷デバフ中ならクリ確率UP
                elecPlus = 0.3f;
            }

            var stats = CharaManager.Instance.GetFinalCharaStats();
            //クリティカル処理
            if (UnityEngine.Random.value <= stats.criticalProbability + criticalMultiplier[Mathf.Min(myCount, criticalMultiplier.Length - 1)] + elecPlus && stats.criticalPower > 0)
            {
                finalDamage *= stats.criticalPower;
                critcal = true;
            }

            //ボスならクリティカルをより強くする
            if (GetCheckBoss)
            {
                // Against bosses this percentage bonus applies on every hit, not only critical
                // ones. Worked example: criticalPower 2 gives ×1.02.
                if (stats.criticalPower > 0)
                {
                    finalDamage *= (1 + (stats.criticalPower * 0.01f));
                }

                //ボスのクリティカル確率をUP
                if (UnityEngine.Random.value <= CharaManager.Instance.GetBossCriticalProbability() + criticalMultiplier[Mathf.Min(myCount, criticalMultiplier.Length - 1)])
                {
                    critcal = true;
                    finalDamage *= 2f;
                }
                var value = SingletonMonoBehaviour<CharaManager>.Instance.titlePlusData.BossAttackPower;
                if (value > 0)
                {
                    finalDamage *= (1.0f + value * 0.01f);
                }
            }
        }



        // Fractions round up to 1, but zero stays zero, so an attack with a zero multiplier still
        // deals no damage.
        if (finalDamage > 0 && finalDamage < 1)
        {
            finalDamage = 1;
        }
        // ----- ダメージを与える -----
        currentHP -= finalDamage;
        GameDataManager.Instance.AddDamage(finalDamage, critcal);

        var offset = Vector3.up;

        if (attr != AttackAttribute.DeBuffDamage)
        {
            // 被弾ヒットエフェクト
            SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(
                EffectType.Hit,
                transform.position + offset, Quaternion.identity);
        }

        // Damage numbers need the damageText setting and a positive value. Critical hits also feed
        // LevelUPItemManager with 0.1.
        if (GM.Instance.systemData.damageText && finalDamage > 0)
        {
            //クリティカルかどうかでテキストを変える
            if (critcal)
            {
                LevelUPItemManager.Instance.DamagePlusSupport(0.1f);
                GameObject poolObj = SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(
                    EffectType.DamageCritical,
                    transform.position + offset, Quaternion.identity);
                //スクリプトを取得してテキストを入れる
                if (poolObj.TryGetComponent<CFXR_ParticleText>(out var text))
                {
                    text.UpdateText(((int)finalDamage).ToString());
                }
            }
            else
            {
                GameObject poolObj = SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(
                    EffectType.Damage,
                    transform.position + offset, Quaternion.identity);
                //スクリプトを取得してテキストを入れる
                if (poolObj.TryGetComponent<CFXR_ParticleText>(out var text))
                {
                    text.UpdateText(((int)finalDamage).ToString());
                }
            }
        }

        // ----- UI更新 -----
        UIUpdate();

        // ----- HP0以下なら死亡 -----
        if (currentHP <= 0)
        {
            // Bosses in boss rush or Endless mode die immediately through EnemyDes; otherwise they
            // go through BossDes. StartCoroutine runs BossDes up to its first yield at once, so
            // the Die state is already set when this returns.
            if (GetCheckBoss)
            {
                //ボスラッシュ中、残機が無限ならボスの処理を変える
                if (bossRush || GameDataManager.Instance.GetGameMode() == GameMode.Endless)
                {
                    EnemyDes(); // ← ボス撃破
                    return;

                }
                else
                {
                    StartCoroutine(BossDes());
                    return;
                }
            }
            else
            {
                EnemyDes(); // ← 通常敵
            }
        }
    }




    /// <summary>
    /// ボスの死亡処理
    /// </summary>
    IEnumerator BossDes()
    {
        //死んでたら処理しない
        if (enemyState == EnemyState.Die)
        {
            yield break;
        }
        // Setting Die before the first yield stops later hits and other death routines during the
        // 1.8 s sequence.
        enemyState = EnemyState.Die;

        //ボスを倒したらスタートボタンを押せるように
        StartManager.Instance.Clear();

        UnregisterEnemy();


        SingletonMonoBehaviour<KillManager>.Instance.EnemyKill();
        //倒した回数をカウント
        GameDataManager.Instance.AddEnemyKill(data.enemyId);

        anime.Play("DebuffIce");

        yield return new WaitForSeconds(1f);



        waterMoveEffect.SetActive(false);

        //ドロップの判定をつける
        Vector3 effectOffset = Vector3.up;

        //経験値出現
        foreach (DroppedItem item in data.droppedItems)
        {
            // Drops come from droppedItems, plus one coin at the GetCoinDrop chance. A luck roll
            // duplicates the whole set and adds another coin.
            if (ItemManager.Instance.GetObject(transform.position + effectOffset, Quaternion.identity).TryGetComponent<Item>(out var i))
            {
                i.ItemInit(item.value, item.itemType);
            }
        }

        //コイン出現
        if (UnityEngine.Random.value <= CharaManager.Instance.GetCoinDrop())
        {
            if (ItemManager.Instance.GetObject(transform.position + effectOffset, Quaternion.identity).TryGetComponent<Item>(out var i))
            {
                i.ItemInit(1, ItemType.Coin);
            }
        }
        //幸運の確率で追加出現
        if (UnityEngine.Random.value <= CharaManager.Instance.GetFinalCharaStats().luck)
        {
            foreach (DroppedItem item in data.droppedItems)
            {
                if (ItemManager.Instance.GetObject(transform.position + effectOffset, Quaternion.identity).TryGetComponent<Item>(out var i))
                {
                    i.ItemInit(item.value, item.itemType);
                }
            }
            if (ItemManager.Instance.GetObject(transform.position + effectOffset, Quaternion.identity).TryGetComponent<Item>(out var iC))
            {
                iC.ItemInit(1, ItemType.Coin);
            }
        }





        //倒す演出
        yield return new WaitForSeconds(0.8f);

        // The effect is placed four units up, above the boss.
        SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(
                EffectType.BossDes,
                transform.position + effectOffset * 4,
                Quaternion.identity
            );
        //ボスデス音
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("爆発1");



        //演出、状態変化
        StartCoroutine(KnockbackCoroutine());
    }


    void UnregisterEnemy()
    {
        // Clearing the reference does not stop a running volley. The volley loops end through
        // their HP and game-state checks or when the GameObject is deactivated.
        if (attackCoro != null)
        {
            attackCoro = null;
        }
        EnemyManager.Instance.UnregisterEnemy(this);
    }


    /// <summary>
    /// Removes the enemy at once with only a hit effect: no drops, no kill count and no knockback.
    /// </summary>
    public void AllHide()
    {
        if (enemyState == EnemyState.Die)
        {
            return;
        }

        enemyState = EnemyState.Die;


        UnregisterEnemy();

        Vector3 offset = Vector3.up;

        SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(
        EffectType.Hit,
        transform.position + offset, Quaternion.identity);


        gameObject.SetActive(false);
    }


    /// <summary>
    /// Removes the enemy without knockback or kill count. It drops items at half their value,
    /// truncated, so a value of 5 becomes 2.
    /// </summary>
    public void Crystal()
    {
        if (enemyState == EnemyState.Die)
        {
            return;
        }

        enemyState = EnemyState.Die;

        waterMoveEffect.SetActive(false);

        UnregisterEnemy();

        Vector3 offset = Vector3.up;

        SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(
        EffectType.Hit,
        transform.position + offset, Quaternion.identity);


        foreach (DroppedItem item in data.droppedItems)
        {
            if (ItemManager.Instance.GetObject(transform.position + offset, Quaternion.identity).TryGetComponent<Item>(out var i))
            {
                i.ItemInit((int)(item.value * 0.5f), item.itemType);
            }
        }
        // The sound effect plays only for non-boss enemies.
        if (charaType != CharaType.Boss)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("ビシッとツッコミ2");
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// 敵が通常攻撃で死ぬ
    /// </summary>
    void EnemyDes()
    {
        //死んでたら処理しない
        if (enemyState == EnemyState.Die)
        {
            return;
        }

        enemyState = EnemyState.Die;

        waterMoveEffect.SetActive(false);

        UnregisterEnemy();


        ExpDrop();
        //レアなら追加でコインを出現
        if (rare)
        {
            CoinDrop();

            // The second rare coin uses luck plus 0.1, so 0.2 luck gives a 0.3 chance.
            if (UnityEngine.Random.value <= CharaManager.Instance.GetFinalCharaStats().luck + 0.1)
            {
                CoinDrop();
            }
        }

        //コイン出現。
        if (UnityEngine.Random.value <= CharaManager.Instance.GetCoinDrop())
        {
            CoinDrop();
        }

        if (UnityEngine.Random.value <= CharaManager.Instance.GetFinalCharaStats().luck)
        {
            ExpDrop();
            CoinDrop();
        }

        SingletonMonoBehaviour<KillManager>.Instance.EnemyKill();
        //倒した回数をカウント
        GameDataManager.Instance.AddEnemyKill(data.enemyId);

        //自分の大きさに比例してサポートアイテムの出現数が増える
        if (data.enemyType == EnemyType.Big)
        {
            // Big enemies add 2 to support power on death.
            LevelUPItemManager.Instance.PlusSupportPower(2);
        }


        //HPに応じて吹っ飛ぶ音の高さを変える
        if (charaType != CharaType.Boss)
        {
            float normalize = 500;
            float targetMin = 0.98f;
            float targetMax = 0.25f;
            // Higher HP lowers the pitch. Worked example: maxHP 250 with jitter 1 gives t 0.5 and
            // pitch 0.615; 500 HP or more gives about 0.25.
            float t = Mathf.Clamp01(maxHP * UnityEngine.Random.Range(0.9f, 1.1f) / normalize);

            float result = Mathf.Lerp(targetMin, targetMax, t);
            audioSource.pitch = result; //音の高さ指定
            audioSource.volume = GM.Instance.systemData.seVolume; //音量指定
            audioSource.Play(); //再生
        }

        //演出
        StartCoroutine(KnockbackCoroutine());
    }
    void ExpDrop()
    {
        Vector3 effectOffset = Vector3.up;
        // Boss rush replaces the data drops with a fixed 500 ExpPlus and 100 CoinPlus.
        if (bossRush)
        {
            if (ItemManager.Instance.GetObject(transform.position + effectOffset, Quaternion.identity).TryGetComponent<Item>(out var i))
            {
                //ボスラッシュ中はボスを倒したら経験値大量取得
                i.ItemInit(500, ItemType.ExpPlus);
            }
            if (ItemManager.Instance.GetObject(transform.position + effectOffset, Quaternion.identity).TryGetComponent<Item>(out var ic))
            {
                //ボスラッシュ中はボスを倒したらコイン大量取得
                ic.ItemInit(100, ItemType.CoinPlus);
            }
        }
        else
        {
            //経験値出現
            foreach (DroppedItem item in data.droppedItems)
            {
                if (ItemManager.Instance.GetObject(transform.position + effectOffset, Quaternion.identity).TryGetComponent<Item>(out var i))
                {
                    i.ItemInit(item.value, item.itemType);
                }
            }
        }
    }
    void CoinDrop()
    {
        Vector3 effectOffset = Vector3.up;
        if (ItemManager.Instance.GetObject(transform.position + effectOffset, Quaternion.identity).TryGetComponent<Item>(out var i))
        {
            //コイン生成
            i.ItemInit(1, ItemType.Coin);
        }
    }

    /// <summary>
    /// 吹き飛ばされる演出
    /// </summary>
    IEnumerator KnockbackCoroutine()
    {
        // The enemy flies off in a straight line over 1.2 s and is then deactivated. Each
        // horizontal axis gets 2–3 units, randomly positive or negative, times 11, plus 22 units
        // up. For example, x 2.5 travels 27.5 units.
        anime.Play("Die");

        //当たり判定を消す
        boxCollider.enabled = false;

        // 左右どちらかにX方向を設定
        float _xForce = UnityEngine.Random.value < 0.5f ? UnityEngine.Random.Range(-3f, -2f) : UnityEngine.Random.Range(2f, 3f);
        float _zForce = UnityEngine.Random.value < 0.5f ? UnityEngine.Random.Range(-3f, -2f) : UnityEngine.Random.Range(2f, 3f);

        Vector3 force = new Vector3(_xForce, 2f, _zForce) * 11;


        float duration = 1.2f;
        float elapsed = 0f;

        Vector3 startPos = transform.position;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // t can pass 1 slightly on the last frame, so the enemy may overshoot the endpoint by
            // a little.
            float t = elapsed / duration;

            // 時間に応じて吹き飛ぶ
            transform.position = startPos + force * t;

            yield return null;
        }

        // 消滅
        gameObject.SetActive(false);
    }

    /// <summary>
    /// エリア外に出たら死亡
    /// 接触判定
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerEnter(Collider other)
    {
        //死んでたら処理しない
        if (enemyState == EnemyState.Die)
        {
            return;
        }

        // Touching a "Fall" trigger counts as a kill through EnemyDes, with drops, kill count and
        // knockback.
        if (other.CompareTag("Fall"))
        {
            // 倒された判定
            EnemyDes();
        }
    }
}
