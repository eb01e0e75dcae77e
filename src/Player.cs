/*
 * Drives a player body that moves sideways. Update reads input and the ground under the player,
 * then picks an animation. FixedUpdate turns that input into a smoothed Rigidbody velocity, scaled
 * by buffs, debuffs, charging and water, and adds extra gravity. Both loops first ask
 * PlayerActionChack whether the player may act, which blocks them in non-play game states and for
 * a short window after a charge attack. Charging comes in through SetMoveSpeedMultiplier and ends
 * with ChargeAttack. TakeDamage opens an invincibility window with blinking, and TakeDebuff rolls
 * resistances before applying an effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Player : MonoBehaviour
{
    //移動や力を与える時に使う
    private Rigidbody rb;

    //入力
    private Vector3 input;

    /// <summary>
    /// Desired velocity, rebuilt in each FixedUpdate. Only its x axis comes from input, because y
    /// keeps the body's own vertical speed and z is forced to zero.
    /// </summary>
    private Vector3 targetVelocity;
    /// <summary>
    /// Rate fed into the Lerp in FixedUpdate. With 10 and a 0.02 s physics step, velocity closes
    /// 20% of the gap per step; on ice the rate is cut to a fifth, so only 4%.
    /// </summary>
    [Header ("加速・減速スムーズ係数")]
    [SerializeField]
    private float acceleration = 10f;

    [Header("キャラの名前")]
    [SerializeField]
    private CharaName charaName;
    /// <summary>
    /// Data of the character named in GM, refreshed by LevelUpdate.
    /// </summary>
    private CharacterData charaData;
    /// <summary>
    /// Total gravity multiple. FixedUpdate adds Physics.gravity times (gScale − 1), so 3 adds twice
    /// the normal pull on top of the built-in gravity.
    /// </summary>
    [SerializeField]
    private float gScale = 3f;

    [SerializeField]
    private PlayerSpriteChange playerSpriteChange;

    [Header ("アタックの管理")]
    [SerializeField]
    private AttackManager attackManager;

    /// <summary>
    /// Spawn point restored by PlayerInit.
    /// </summary>
    private Vector3 initPos = new Vector3(0f, 0f, 3f);

    /// <summary>
    /// Base speed taken from the final character stats in LevelUpdate; FixedUpdate multiplies it by
    /// every speed factor.
    /// </summary>
    private float moveSpeed;

    /// <summary>
    /// Looked up on first need in FixedUpdate's special-title branch and reused on later steps.
    /// </summary>
    private Crystal crystal;
    private Transform mainCameraTransform; 
    [Header ("キャラのアニメ")]
    [SerializeField]
    private Animator anime;
    [Header ("水に落ちたのエフェクト")]
    [SerializeField]
    private GameObject waterIn;
    [SerializeField]
    private ParticleSystem waterMove;
    [Header("カラバリ変更エフェクト")]
    [SerializeField] private ParticleSystem changeColor;

    /// <summary>
    /// Seconds during which ChangeAnime leaves the current animation alone; Update counts it down.
    /// </summary>
    private float speechAnimeWait;
    public void SetSpeechAnime(string st)
    {
    }

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        

        // メインカメラのTransformを取得
        if (Camera.main != null)
        {
            mainCameraTransform = Camera.main.transform;
        }

        // moveSpeed stays 0 until this has run.
        LevelUpdate();
    }

    /// <summary>
    /// Looks up the character named in GM and writes its base into CharaManager. It then reads the
    /// final stats for moveSpeed, swaps in the sprite set for the current color index, and lets the
    /// attack manager refresh.
    /// </summary>
    public void LevelUpdate()
    {
        CharaManager charaM = SingletonMonoBehaviour<CharaManager>.Instance;
        
        charaData = charaM.GetCharacterDataByName(SingletonMonoBehaviour<GM>.Instance.charaName);
        charaM.charaBase = charaData.charaBase;

        moveSpeed = charaM.GetFinalCharaStats().moveSpeed;
        
        SpriteChange(charaData.dataInfoBase.GetColorSprites(charaM .GetCurrentColorIndex));
        attackManager.LevelUpdateAtMane();

    }

    /// <summary>
    /// Hands the new sprite array to PlayerSpriteChange, plays the color-change particles and
    /// restarts Idle; the Animator is only touched while the object is active.
    /// </summary>
    public void SpriteChange(Sprite[] sp)
    {
        playerSpriteChange.SpriteChange(sp);
        changeColor.Play();
        if(gameObject.activeSelf)anime.Play("Idle");
    }

    /// <summary>
    /// Full reset for a new stage: clears every buff, stops motion and charging, and returns to
    /// initPos. It also restarts Idle from its first frame, clears gameOver so ChangeAnime runs
    /// again, and undoes any water slowdown and its looping sound.
    /// </summary>
    public void PlayerInit()
    {
        SingletonMonoBehaviour<BuffManager>.Instance.ClearAllBuffs();
        StageEndInit();
        this.transform.position = initPos;
        anime.Play("Idle", 0, 0);
        gameOver = false;

        waterSpeed = 1f;
        waterMove.Stop();
        if (waterSound != null) StopCoroutine(waterSound);
    }

    /// <summary>
    /// Shared by PlayerInit, GameOver and Clear. It zeroes velocity and ends charging, so chargeNow
    /// no longer holds ChangeAnime back.
    /// </summary>
    private void StageEndInit()
    {
        //デバフ系はリザルトの後でStartManagerが初期化
        rb.linearVelocity = Vector3.zero;
        //ブリンク解除
        chargeNow = false;
    }

    /// <summary>
    /// Set by GameOver so ChangeAnime cannot replace the GameOver animation; cleared only by
    /// PlayerInit.
    /// </summary>
    private bool gameOver = false;

    public void GameOver()
    {
        gameOver = true;
        SingletonMonoBehaviour<AttackManager>.Instance.GameOverInit();
        StageEndInit();
        anime.Play("GameOver", 0, 0);
    }

    /// <summary>
    /// Same reset as GameOver, but gameOver stays false and a different animation plays.
    /// </summary>
    public void Clear()
    {
        SingletonMonoBehaviour<AttackManager>.Instance.GameOverInit();
        StageEndInit();
        anime.Play("Wai", 0, 0);
    }

    /// <summary>
    /// Returns true when the player must not act this frame. During the post-attack window it also
    /// bleeds velocity by 5% per call; being called from both Update and FixedUpdate, the damping
    /// runs in both loops, while Update counts the timer down once a frame.
    /// </summary>
    private bool PlayerActionChack()
    {
       
        // The player is frozen while UIManager waits on a boss and in each GM state listed here;
        // Game and any state not listed let it act.
        if (SingletonMonoBehaviour<UIManager>.Instance.bossWait) return true;
        if (SingletonMonoBehaviour<GM>.Instance.NowState == GM.StateGame.Ready) return true;
        if (SingletonMonoBehaviour<GM>.Instance.NowState == GM.StateGame.Result) return true;
        if (SingletonMonoBehaviour<GM>.Instance.NowState == GM.StateGame.GameOver) return true;
        if (SingletonMonoBehaviour<GM>.Instance.NowState == GM.StateGame.Clear) return true;
        if (SingletonMonoBehaviour<GM>.Instance.NowState == GM.StateGame.ResultGameOver) return true;
        if (chargeAnimeTime >0f)
        {
            // Worked number: after 10 calls about 60% of the speed remains (0.95^10 ≈ 0.60).
            rb.linearVelocity *= 0.95f;
            return true;
        }
        
        return false;
    }

    //氷属性かどうか
    private bool IceCheck()
    {
        // Returns true only when ice floors should affect the player. An Ice or Fire attack
        // attribute, or owning any of the five listed items, makes it false.
        if (SingletonMonoBehaviour<CharaManager>.Instance.GetFinalCharaStats().attackAttribute == AttackAttribute.Ice) return false;
        if (SingletonMonoBehaviour<CharaManager>.Instance.GetFinalCharaStats().attackAttribute == AttackAttribute.Fire) return false;
        if (SingletonMonoBehaviour<LevelUPItemManager>.Instance.HasItem(SingletonMonoBehaviour<ActionShopManager>.Instance.iceItem)) return false;
        if (SingletonMonoBehaviour<LevelUPItemManager>.Instance.HasItem(SingletonMonoBehaviour<ActionShopManager>.Instance.fireItem)) return false;
        if (SingletonMonoBehaviour<LevelUPItemManager>.Instance.HasItem(SingletonMonoBehaviour<ActionShopManager>.Instance.HandWarmer)) return false;
        if (SingletonMonoBehaviour<LevelUPItemManager>.Instance.HasItem(SingletonMonoBehaviour<ActionShopManager>.Instance.WarmBlanket)) return false;
        if (SingletonMonoBehaviour<LevelUPItemManager>.Instance.HasItem(SingletonMonoBehaviour<ActionShopManager>.Instance.AngelRing)) return false;
        return true;
    }

    void Update()
    {
        if(speechAnimeWait >0f) { speechAnimeWait -= Time.deltaTime; }
        if(chargeAnimeTime >0f) { chargeAnimeTime -= Time.deltaTime; }
        if (PlayerActionChack()) return;
        if (SingletonMonoBehaviour<GM>.Instance.NowState == GM.StateGame.Game)
        {
            // A 0.2-long ray cast downward from 0.1 above the pivot, so it reaches 0.1 below it.
            // When nothing is hit, isOnIce keeps its previous value.
            if (IceCheck())
            {
                RaycastHit hit;
                if (Physics.Raycast(transform.position + Vector3.up * 0.1f, Vector3.down, out hit, 0.2f))
                {
                    isOnIce = hit.collider.CompareTag("Ice");
                }
            }
            else { isOnIce = false; }
        }
        else { isOnIce = false; }

        // Runs only on frames where PlayerActionChack allowed action, and before input is read.
        ChangeAnime();

        
        // The timer counts up only until it passes invincibleTime, after which TakeDamage accepts
        // hits. It starts at 0, so hits are also ignored until 0.6 s of active play have passed.
        if(invincibleLastTime <= invincibleTime)
        {
            invincibleLastTime += Time.deltaTime;
        }

        // Normalizing makes diagonal input no faster than straight input; a squared length of 0.01
        // or less counts as no input.
        Vector2 inputVector = SingletonMonoBehaviour<GM>.Instance.GetMoveDirection().normalized;
        if(inputVector.sqrMagnitude > 0.01f)
        {
            // oldInput keeps the last real direction and starts as left.
            oldInput = inputVector;
        }

        Vector2 finalInput;
        // Under De_Fire or StageFire the player keeps running: releasing the stick reuses oldInput
        // instead of stopping.
        if(SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.De_Fire) || 
            SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.StageFire))
        {
            finalInput = (inputVector.sqrMagnitude > 0.01f) ? inputVector : oldInput;
        }
        else
        {
            finalInput = inputVector;
        }

        // Stick y maps onto world z, but FixedUpdate later zeroes z, so only the x part moves the
        // body.
        input = new Vector3(finalInput.x, 0, finalInput.y).normalized;
        
    }

    /// <summary>
    /// Set by Update's ray test; FixedUpdate reads it to cut acceleration.
    /// </summary>
    private bool isOnIce;

    void FixedUpdate()
    {
        if (PlayerActionChack()) return;
        // Stun zeroes the input field and panic reverses its direction.
        if (SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.De_Stun)) input = Vector2.zero;
        if (SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.De_Panic)) input *= -1f;

        // Example: CandyBlue and HeartStar together give 1.7.
        float speedScale = 1f;
        if (SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.CandyBlue)) speedScale += 0.5f;
        if (SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.HeartStar)) speedScale += 0.2f;

        /*デバフ*/
        if(SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.De_Ice)||
            SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.StageIce))
        {
            // Without HandWarmer the current scale is halved, so 1.7 becomes 0.85. With it, the
            // scale is replaced by 0.5 + 0.03 × level capped at 1, dropping any candy bonus: level
            // 5 gives 0.65, and level 17 or more gives 1.
            const float baseSlow = 0.5f;
            float finalSlow = baseSlow;
            if(SingletonMonoBehaviour<LevelUPItemManager>.Instance.HasItem(SingletonMonoBehaviour<ActionShopManager>.Instance.HandWarmer))
            {
                int level = SingletonMonoBehaviour<LevelUPItemManager>.Instance.GetItemLevel(SingletonMonoBehaviour<ActionShopManager>.Instance.HandWarmer);
                float extraSlow = 0.03f * level;
                finalSlow += extraSlow;
                finalSlow = Mathf.Min(finalSlow, 1f);  //上限　　100% (これ以上速くならない）
                speedScale = finalSlow;
            }
            else
            {
                speedScale *= 0.5f;
            }
        }
        //石特殊
        if (SingletonMonoBehaviour<GameDataManager>.Instance.nowTitle == "Title014" && //石なら
            SingletonMonoBehaviour<GM>.Instance.NowState == GM.StateGame.Game)
        {
            if (crystal == null) crystal = SingletonMonoBehaviour<GM>.Instance.crystal.GetComponent<Crystal>();
            if(crystal != null)
            {
                // Applies only when the current title equals "Title014" during Game. At 100 HP or
                // less the scale drops by 0.25, at 50 or less by 0.5; after a plain ice halving to
                // 0.5, a crystal at 40 HP leaves 0, so there is no horizontal movement.
                if (crystal.GetHP <= 50) speedScale -= 0.5f;
                else if (crystal.GetHP <= 100) speedScale -= 0.25f;
            }
        }


        // Example: moveSpeed 5, scale 1, no charge and water 0.5 give 2.5 along x.
        targetVelocity = input * moveSpeed * speedScale * moveSpeedMultiplier * waterSpeed;
        // The vertical speed is copied back so that steering does not cancel gravity or the extra
        // force below.
        targetVelocity.y = rb.linearVelocity.y;
        targetVelocity.z = 0;

        float accel = (isOnIce) ? acceleration * 0.2f : acceleration;

        // Vector3.Lerp clamps the fraction to 1, so with a 0.02 s step an acceleration of 50 or
        // more would snap straight to the target.
        rb.linearVelocity = Vector3.Lerp(rb.linearVelocity, targetVelocity, accel * Time.fixedDeltaTime);

        // オリジナルの重力として影響を与える（重力を強める）
        rb.AddForce(Physics.gravity * (gScale - 1f), ForceMode.Acceleration);
        
    }

    /// <summary>
    /// Written only by SetMoveSpeedMultiplier and kept between 0.05 and 1; a value below 1 means
    /// the player is charging.
    /// </summary>
    private float moveSpeedMultiplier = 1f;

    private float maxChargeTime = 3f;  // 最大まで到達する時間
    private float chargeProgress = 0f;

    /// <summary>
    /// The animator speed runs from 1 with no charge to 6 at full charge.
    /// </summary>
    private float minAnimSpeed = 1f;
    private float maxAnimSpeed = 6f;

    
    /// <summary>
    /// Progress grows by Time.deltaTime / 3 per call below 1. Called once a frame at 60 fps, it
    /// fills after 180 calls (3 s), and at halfway the animator runs at 3.5×. Each Charge clip is
    /// started only if not already playing, so it is not restarted on every call. A value of 1 or
    /// more resets progress and speed but leaves chargeNow set.
    /// </summary>
    public void SetMoveSpeedMultiplier(float value)
    {
        moveSpeedMultiplier = Mathf.Clamp(value, 0.05f, 1f);
        if (moveSpeedMultiplier < 1f)
        {
            chargeProgress += Time.deltaTime / maxChargeTime;
            chargeProgress = Mathf.Clamp01(chargeProgress);

            if (chargeProgress >= 1f)
            {
                if (anime.GetCurrentAnimatorStateInfo(0).IsName("Charge2") == false) anime.Play("Charge2", 0, 0f);
            }
            else
            {
                if (anime.GetCurrentAnimatorStateInfo(0).IsName("Charge") == false) anime.Play("Charge", 0, 0f);
            }

            //アニメーション速度を「蓄積度」に応じて変化
            anime.speed = Mathf.Lerp(minAnimSpeed, maxAnimSpeed, chargeProgress);
            chargeNow = true;
        }
        else
        {
            anime.speed = 1f;
            chargeProgress = 0f;
        }
    }

    
    private Vector2 oldInput = Vector2.left;

    /// <summary>
    /// While true, ChangeAnime stays off, so Run or Idle cannot overwrite the Charge animations.
    /// </summary>
    private bool chargeNow;
    /// <summary>
    /// Ends the charge and opens a 0.5 s window in which PlayerActionChack freezes and damps the
    /// player. This reset happens in every state, but the Attack animation is skipped in the four
    /// end-of-stage states.
    /// </summary>
    public void ChargeAttack()
    {
        chargeProgress = 0f;
        chargeNow = false;
        chargeAnimeTime = 0.5f;

        if (SingletonMonoBehaviour<GM>.Instance.NowState == GM.StateGame.Result) return;
        if(SingletonMonoBehaviour<GM>.Instance.NowState == GM.StateGame.GameOver) return;
        if(SingletonMonoBehaviour<GM>.Instance.NowState == GM.StateGame.Clear) return;
        if(SingletonMonoBehaviour<GM>.Instance.NowState == GM.StateGame.ResultGameOver) return;
        anime.Play("Attack");
    }

    /// <summary>
    /// Seconds left in the post-attack window; counted down in Update.
    /// </summary>
    private float chargeAnimeTime;
    /// <summary>
    /// Picks an animation by priority. It does nothing while charging, after game over or during
    /// the speech wait; otherwise it plays Debuff while any debuff is active, then Run above 0.1
    /// speed (falling counts) and Idle below that.
    /// </summary>
    private void ChangeAnime()
    {
        if (chargeNow) return;
        if (gameOver) return;
        if (speechAnimeWait > 0f) return;
        if (SingletonMonoBehaviour<BuffManager >.Instance.IsAnyDebuffActive())
        {
            anime.Play("Debuff");
            return;
        }
 
        if (rb.linearVelocity.magnitude > 0.1)
        {
            anime.Play("Run");
        }
        else
        {
            anime.Play("Idle");
        }
    }


    [SerializeField]
    private SpriteRenderer spriteRenderer;
    [SerializeField]
    private PlayerBuffManager playerBuffManager;

    /// <summary>
    /// Length in seconds of the hit-immunity window, and also of the blinking.
    /// </summary>
    private float invincibleTime = 0.6f;//無敵時間
    private float invincibleLastTime;//継続時間
    public PlayerBuffManager GetPlayerBuffManager => playerBuffManager;

    /// <summary>
    /// None is ignored. The effect goes on only if AttributeRelation.IsInvalid returns true for the
    /// source attribute against the player's own. After that, a per-attribute resistance roll and a
    /// luck roll can each block it; a roll blocks when Random.value ≤ chance, so 0.3 fire
    /// resistance stops about 30% of fire debuffs.
    /// </summary>
    public void TakeDebuff(EffectID debuffEnum, AttackAttribute attr = AttackAttribute.None)
    {
        if (debuffEnum == EffectID.None) return;
        if (!AttributeRelation.IsInvalid(attr, SingletonMonoBehaviour<CharaManager>.Instance.GetFinalCharaStats().attackAttribute)) return;

        if (attr == AttackAttribute.Fire && UnityEngine.Random.value <= SingletonMonoBehaviour<CharaManager>.Instance.GetResistFire()) return;
        if (attr == AttackAttribute.Ice && UnityEngine.Random.value <= SingletonMonoBehaviour<CharaManager>.Instance.GetResistIce()) return;
        if (attr == AttackAttribute.Thunder && UnityEngine.Random.value <= SingletonMonoBehaviour<CharaManager>.Instance.GetResistThunder()) return;
        if (attr == AttackAttribute.Rock && UnityEngine.Random.value <= SingletonMonoBehaviour<CharaManager>.Instance.GetResistStun()) return;
        if (attr == AttackAttribute.Dark && UnityEngine.Random.value <= SingletonMonoBehaviour<CharaManager>.Instance.GetResistDark()) return;
        if (attr == AttackAttribute.Panic && UnityEngine.Random.value <= SingletonMonoBehaviour<CharaManager>.Instance.GetResistPanic()) return;
        if (attr == AttackAttribute.Poison && UnityEngine.Random.value <= SingletonMonoBehaviour<CharaManager>.Instance.GetResistPoison()) return;

        // The luck roll applies to every attribute, including None and Smoke, which have no
        // resistance roll.
        if (UnityEngine.Random.value <= SingletonMonoBehaviour<CharaManager>.Instance.GetFinalCharaStats().luck) return;

        //プレイヤー　サポーターデバフ時レベルアップ
        SingletonMonoBehaviour<SupportManager>.Instance.LevelUP();


        //岩　チャージ阻止　サポーターデバフ時レベルアップ
        if (attr == AttackAttribute.Rock)
        {
            // Rock cancels the charge and the attack it would have released.
            chargeNow = false;
            attackManager.GameOverInit();
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("間抜け6");
            SingletonMonoBehaviour<SupportManager>.Instance.LevelUP();
        }

        //炎　サポーターデバフ時レベルアップ
        if (attr == AttackAttribute.Fire)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("火炎魔法2");
            SingletonMonoBehaviour<SupportManager>.Instance.LevelUP();
        }


        //氷
        if (attr == AttackAttribute.Ice)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("氷魔法1");
            if (SingletonMonoBehaviour<LevelUPItemManager>.Instance.HasItem(SingletonMonoBehaviour<ActionShopManager>.Instance.WarmBlanket))
            {
                int warmLevel = SingletonMonoBehaviour<LevelUPItemManager>.Instance.GetItemLevel(SingletonMonoBehaviour<ActionShopManager>.Instance.WarmBlanket);
                // Heals 5% of CrystalHP() per item level, truncated to an integer: HP 1000 at
                // level 2 heals 100.
                float heal = SingletonMonoBehaviour<CrystalManager>.Instance.CrystalHP() * 0.05f * warmLevel;
                if (SingletonMonoBehaviour<CrystalManager>.Instance.nowCrystal != null)
                {
                    SingletonMonoBehaviour<CrystalManager>.Instance.nowCrystal.LevelUPRecovery((int)heal);  //少し回復する。
                }
            }

        }

        //雷
        if (attr == AttackAttribute.Thunder)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("雷魔法4");
        }

        //闇
        if (attr == AttackAttribute.Dark)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("間抜け5");
        }

        if (attr == AttackAttribute.Smoke)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("間抜け5");
        }

        if (attr == AttackAttribute.Panic)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("間抜け7");
        }

        if (attr == AttackAttribute.Poison)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("毒魔法1");
            SingletonMonoBehaviour<SupportManager>.Instance.LevelUP();
        }

        SetBuffEffect(debuffEnum);
    }

    /// <summary>
    /// Registers the effect with BuffManager, starts its visual on the player, and passes it to
    /// GM's crystal when there is one. Being public, it applies an effect without TakeDebuff's
    /// rolls.
    /// </summary>
    public void SetBuffEffect(EffectID debuffEnum)
    {
        SingletonMonoBehaviour<BuffManager>.Instance.ApplyBuff(debuffEnum);
        playerBuffManager.SetBuff(debuffEnum);

        if (SingletonMonoBehaviour<GM>.Instance.crystal != null)
            SingletonMonoBehaviour<GM>.Instance.crystal.GetComponent<Crystal>().SetDebuff(debuffEnum);
    }



    /// <summary>
    /// Ignored while the timer is still within invincibleTime; otherwise plays the hit sound and
    /// effect, restarts the timer and starts blinking.
    /// </summary>
    public void TakeDamage(int damageAmount)
    {
        if (invincibleLastTime <= invincibleTime)
        {
            return;
        }

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("ビシッとツッコミ2");
        SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(EffectType.PlayerDamage, transform.position + Vector3.up * 0.5f, Quaternion.identity);
        invincibleLastTime = 0f;
        BlinkingEffect();
    }

    /// <summary>
    /// DOKill comes first so a new hit replaces any running fade. The fade loops between opaque and
    /// clear with no end until the delayed call after invincibleTime kills it and restores full
    /// alpha. SetLink ties both tweens to this object's lifetime.
    /// </summary>
    private void BlinkingEffect()
    {
        if (spriteRenderer != null)
        {
            //点滅演出
            spriteRenderer.DOKill();
            spriteRenderer.DOFade(0, 0.1f)
                .SetEase(Ease.Flash, 1f)
                .SetLoops(-1, LoopType.Yoyo).SetLink(this.gameObject)
                .OnComplete(() =>
                {
                    spriteRenderer.DOKill();
                    spriteRenderer.DOFade(1, 0f);
                });

            //一定時間で解除
            DOVirtual.DelayedCall(invincibleTime, () =>
             {
                 spriteRenderer.DOKill();
                 spriteRenderer.DOFade(1, 0f);
             }).SetLink(this.gameObject);
        }
    }

    /// <summary>
    /// Sets the speed factor that FixedUpdate reads. With eff it also plays splash visuals and
    /// restarts the 0.7 s looping splash sound, stopping any earlier loop so two never run at once.
    /// </summary>
    public void WaterIn(float sp, bool eff = true)
    {
        waterSpeed = sp;

        if (eff)
        {
            waterMove.Play();
            Instantiate(waterIn, transform.position, Quaternion.identity);
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("ルアー着水");
            if (waterSound != null) StopCoroutine(waterSound);
            waterSound = StartCoroutine(WaterSount());
        }
    }

    private IEnumerator WaterSount()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.7f);
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("水をバシャッとかける1");
        }
    }


    /// <summary>
    /// Restores full speed and stops the water particles and the sound loop.
    /// </summary>
    public void WaterOut()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("ルアー着水");
        waterSpeed = 1f;
        waterMove.Stop();
        if (waterSound != null) StopCoroutine(waterSound);
    }

    /// <summary>
    /// Reuses waterSpeed, so water and net slowdowns don't stack: the later call wins, and either
    /// Out method restores 1.
    /// </summary>
    public void SpiderNetIn(float sp)
    {
        waterSpeed = sp;
    }

    public void SpiderNetOut()
    {
        waterSpeed = 1f;
    }
    private float waterSpeed = 1f;
    private Coroutine waterSound;
}
