/*
 * Drives a pooled drop item. ItemInit registers it with ItemManager, settles its final type and
 * value, sets its sprite and launches it with a random impulse. ItemManager then calls OnUpdate
 * each frame, which damps the flight, starts attraction when the player is within attractionRadius
 * or 0.6 s after launch, and moves the item toward the player until Pickup applies its reward.
 * Both Pickup and the Ready or GameOver states unregister and deactivate the item so the pool can
 * reuse it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Item : MonoBehaviour
{
    [SerializeField, Header("アイテムのタイプからテクスチャを変更")] ItemType itemType = ItemType.Exp;
    [SerializeField] Sprite[] itemSprite;
    [SerializeField] SpriteRenderer spriteRenderer;

    [SerializeField, Header("初期ジャンプ設定")] private float initialJumpForce = 5f;
    [SerializeField] private int randomHorizontalRange = 2;

    [SerializeField, Header("追跡設定")] private float attractionRadius = 3f;
    [SerializeField] private float attractionSpeed = 8f;
    [SerializeField] private float pickupDistance = 0.5f;

    /// <summary>
    /// Reward amount, read as experience, HP or coins depending on itemType.
    /// </summary>
    private int expNum = 100;

    // コンポーネント
    private Rigidbody rb;
    private Transform playerTransform;

    private bool isAttracting = false;

    /// <summary>
    /// Resets a reused object to gravity on, attraction off, non-kinematic and at rest, so the
    /// launch impulse starts from zero speed.
    /// </summary>
    private void AllInit()
    {
        rb = GetComponent<Rigidbody>();

        if (rb != null)
            rb.useGravity = true;

        isAttracting = false;

        // 追跡せずに発射させるので、一旦閉じる
        rb.isKinematic = false;
        // リセット
        rb.linearVelocity = Vector3.zero;
    }

    public void ItemInit(int eNum, ItemType iType)
    {
        SingletonMonoBehaviour<ItemManager>.Instance.RegisterItem(this);

        AllInit();

        if (SingletonMonoBehaviour<GM>.Instance.player != null)
            playerTransform = SingletonMonoBehaviour<GM>.Instance.player.transform;

        expNum = eNum;
        itemType = iType;
        // Exp and Coin each get a luck roll that upgrades them to their Plus type at double value,
        // for example 10 becomes 20.
        if (itemType == ItemType.Exp && Random.value <= SingletonMonoBehaviour<CharaManager>.Instance.GetFinalCharaStats().luck)
        {
            itemType = ItemType.ExpPlus;
            expNum *= 2;
        }
        if (itemType == ItemType.Coin && Random.value <= SingletonMonoBehaviour<CharaManager>.Instance.GetFinalCharaStats().luck)
        {
            itemType = ItemType.CoinPlus;
            expNum *= 2;
        }

        if (SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.CandyGold))
        {
            // The CandyGold buff turns any item type into ExpPlus and raises its value by half
            // with truncation, so 20 becomes 30 and 15 becomes 22.
            itemType = ItemType.ExpPlus;
            expNum = (int)(expNum * 1.5f);
        }

        // The sprite array is indexed by the enum value, so its order must match ItemType.
        spriteRenderer.sprite = itemSprite[(int)itemType];

        InitialJump();

        StartCoroutine(GetWait());
    }

    IEnumerator GetWait()
    {
        // After 0.6 s the item chases the player at any distance and turns kinematic, so gravity
        // no longer pulls it while MovePosition moves it.
        yield return new WaitForSeconds(0.6f);
        // 吸着解禁
        isAttracting = true;

        if (rb != null) rb.isKinematic = true; 
    }

    // 通常更新
    public void OnUpdate()
    {
        if (SingletonMonoBehaviour<GM>.Instance.NowState == GM.StateGame.Ready || SingletonMonoBehaviour<GM>.Instance.NowState == GM.StateGame.GameOver)
        {
            SingletonMonoBehaviour<ItemManager>.Instance.UnregisterItem(this);
            gameObject.SetActive(false);
            return;
        }

        // Applies only during free flight: X and Z speed keep 90% each frame, and Y is held
        // between -10 and 10.
        if (!isAttracting && !rb.isKinematic)
        {
            // 空中移動中は物理的な摩擦/減速を Update 内で手動再現（Rigidbodyの自然な飛びを助ける）
            Vector3 currentVelocity = rb.linearVelocity;
            // 空中での自然な減速を再現
            currentVelocity.x *= 0.9f;
            currentVelocity.z *= 0.9f;
            // Y軸の最大落下/上昇速度を制限（オプション）
            currentVelocity.y = Mathf.Clamp(currentVelocity.y, -10f, 10f);
            rb.linearVelocity = currentVelocity;
        }

        if (playerTransform != null)
        {
            // Within attractionRadius the chase can start before the 0.6 s timer ends, while the
            // body is still non-kinematic.
            if (!isAttracting && Vector3.Distance(transform.position, playerTransform.position) <= attractionRadius)
            {
                isAttracting = true;
            }

            if (isAttracting)
            {
                AttractToPlayer();
            }
        }
    }

    /// <summary>
    /// 発射時にランダムな方向へジャンプさせる
    /// </summary>
    private void InitialJump()
    {
        if (rb == null) return;

        rb.isKinematic = false;

        // ランダムな横方向の力を生成
        float randomX = Random.Range(-randomHorizontalRange, randomHorizontalRange);
        // Random.Range with int arguments excludes the maximum, so with a range of 2 each axis
        // gets -2, -1, 0 or 1.
        float randomZ = Random.Range(-randomHorizontalRange, randomHorizontalRange);

        // X軸（スポーン位置から見て左右）とY軸（上）とZ軸（スポーン位置から見て前後）にランダムな値をセット
        Vector3 initialVelocity = new Vector3(
            randomX,                 // X方向にランダムな速度
            initialJumpForce,        // Y方向の上向きの速度
            randomZ                  // Z方向にランダムな速度
        );

        // 初期速度を設定してジャンプさせる
        rb.AddForce(initialVelocity, ForceMode.Impulse);
    }

    /// <summary>
    /// プレイヤーの方向へ物体を移動させる
    /// </summary>
    private void AttractToPlayer()
    {
        if (rb == null) return;

        // プレイヤーの中心に向かわせつつ、地面に潜らないようにオフセットを設定
        Vector3 offset = Vector3.up * 0.8f;

        // プレイヤーの位置（オフセット込み）から、物体の現在位置を引いて、移動方向を計算
        Vector3 direction = (playerTransform.position + offset - transform.position).normalized;

        // 新しい位置を計算
        Vector3 newPosition = transform.position + direction * attractionSpeed * Time.fixedDeltaTime;

        // Rigidbodyを使用して位置を更新
        rb.MovePosition(newPosition);

        // 拾い上げ判定
        if (Vector3.Distance(transform.position, playerTransform.position + offset) <= pickupDistance)
        {
            Pickup();
        }
    }

    private void Pickup()
    {
        SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(EffectType.ItemGet, transform.position, Quaternion.identity);

        // pExp carries the title bonus and feeds experience and HP rewards, while coin rewards use
        // expNum instead.
        int pExp = expNum;

        // 固有称号のEXP増加
        if (SingletonMonoBehaviour<CharaManager>.Instance.titlePlusData.expPlus > 0)
        {
            // expPlus is a percentage and the result is truncated: 100 with expPlus 10 gives 110.
            pExp = (int)(pExp * (1f + SingletonMonoBehaviour<CharaManager>.Instance.titlePlusData.expPlus * 0.01f));
        }

        float mulExp = 1.0f;
        float mul = 1.0f;

        GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        ItemManager im = SingletonMonoBehaviour<ItemManager>.Instance;

        if (gdm.GetGameMode() == GameMode.Hard)
        {
            mul = 2.0f;
            mulExp = 1.5f;
        }
        if (gdm.GetGameMode() == GameMode.Endless)
        {
            // In Endless, loop 2 gives 1.6, so 110 experience with the Shion buff's factor of 3
            // becomes 528.
            mulExp = 1.2f + 0.2f * im.loopCount;
        }

        float buffMulExp = 1f;

        // シオンしてたら3倍
        if (SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.Shion))
        {
            buffMulExp = 3f;
        }

        if (itemType == ItemType.Coin || itemType == ItemType.CoinPlus)
        {
            if (SingletonMonoBehaviour<CharaManager>.Instance.titlePlusData.SekiyuOu && UnityEngine.Random.value <= 0.03f)
            {
                // A 3% roll doubles the coin value before the payout below; (int)mul makes Hard
                // pay twice the coins.
                expNum *= 2;
            }
        }

        if (itemType == ItemType.Exp)
        {
            SingletonMonoBehaviour<LevelUPItemManager>.Instance.DistributeExp(pExp * mulExp * buffMulExp);
        }
        if (itemType == ItemType.ExpPlus)
        {
            SingletonMonoBehaviour<LevelUPItemManager>.Instance.DistributeExp(pExp * mulExp * buffMulExp);
        }
        if (itemType == ItemType.HP)
        {
            // HP items heal the crystal by pExp, without the mode or buff multipliers.
            SingletonMonoBehaviour<GM>.Instance.crystal.GetComponent<Crystal>().LevelUPRecovery(pExp);
        }
        if (itemType == ItemType.HPPlus)
        {
            SingletonMonoBehaviour<GM>.Instance.crystal.GetComponent<Crystal>().LevelUPRecovery(pExp);
        }
        if (itemType == ItemType.Coin)
        {
            SingletonMonoBehaviour<CoinManager>.Instance.CoinPlus(expNum * (int)(mul));
        }
        if (itemType == ItemType.CoinPlus)
        {
            SingletonMonoBehaviour<CoinManager>.Instance.CoinPlus(expNum * (int)(mul));
        }
        if (itemType == ItemType.CandyBlue)
        {
            SingletonMonoBehaviour<CandyManager>.Instance.AddCandy(CandyType.Blue);
        }
        if (itemType == ItemType.CandyRed)
        {
            SingletonMonoBehaviour<CandyManager>.Instance.AddCandy(CandyType.Red);
        }
        if (itemType == ItemType.CandyGold)
        {
            SingletonMonoBehaviour<CandyManager>.Instance.AddCandy(CandyType.Gold);
        }
        if (itemType == ItemType.HeartStar)
        {
            SingletonMonoBehaviour<CandyManager>.Instance.AddCandy(CandyType.HeartStar);
        }
        if (itemType == ItemType.Vacation)
        {
            SingletonMonoBehaviour<GameDataManager>.Instance.SetVacation();
        }

        if (itemType == ItemType.Coin || itemType == ItemType.CoinPlus)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("パパッ");
        }
        else
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("パッ");
        }

        SingletonMonoBehaviour<ItemManager>.Instance.UnregisterItem(this);
        gameObject.SetActive(false);
    }
}
