/*
 * Runs a capsule that moves or sits on the stage, takes damage, shows its HP, and once emptied
 * plays an opening sequence that spawns drop items over time. Stage-placed capsules scale their HP
 * in Start, while pooled ones are set up by CapsuleInit, which may also instantiate a side capsule
 * from StageManager's weighted table. Update moves the capsule along negative Z while the game is
 * in the Game state. ApplyDamage refreshes the HP display and, once HP reaches zero, starts the
 * ItemIns coroutine. Side capsules are destroyed when finished; the others are only deactivated so
 * they can be reused.
 */
using JetBrains.Annotations;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Capsule : MonoBehaviour
{
    /// <summary>
    /// Set when ItemIns starts, after which Update and OnTriggerEnter ignore the capsule;
    /// CapsuleInit clears it for reuse.
    /// </summary>
    bool open = false;
    public bool GetOpen => open;

    [SerializeField, Header("移動速度 --- 設置のときは0に")] float moveSpeed = 3f;
    [SerializeField] float hp = 30f;
    /// <summary>
    /// Denominator of the HP bar fill, kept equal to the scaled starting HP.
    /// </summary>
    float hpMax = 30f;

    [SerializeField, Header("ステージに配置してあるカプセルか")] private bool setStageCapsule = false;
    [SerializeField, Header("キャンディはおまけなし")] private bool candy;
    [SerializeField] Animator anime;

    [SerializeField, Header("HPのテキスト")] TMP_Text hpText;
    [SerializeField] Image hpValue;
    [SerializeField] GameObject hpObj;
    [SerializeField, Header("ドロップアイテム")] DroppedItem[] droppedItems;
    [SerializeField, Header("幸運でおまけ")] DroppedItem[] luckItem;

    void Start()
    {
        if (setStageCapsule)
        {
            GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
            int loop = SingletonMonoBehaviour<ItemManager>.Instance.loopCount;

            float hpMulti = 1f;
            if (gdm.GetGameMode() == GameMode.Hard)
            {
                hpMulti = 2.5f;
            }
            if (gdm.GetGameMode() == GameMode.Endless)
            {
                hpMulti = 1.5f + 0.5f * loop;
            }
            if (gdm.CurrentEdition == StageEdition.Cosmos &&
                gdm.CurrentStageNum == 11)
            {
                hpMulti += 2f;
            }

            // Uses the same multipliers as CapsuleInit, applied to the inspector hp: 30 in Hard
            // gives 75. Only stage-placed capsules take this path.
            hpMax = hp * hpMulti;
            hp = hpMax;
        }

        if (anime != null)
        {
            anime.Play("Idle");
        }

        UIUpdate();
    }

    /// <summary>
    /// Resets a reused capsule: HP becomes capsuleHP times the mode multiplier (Hard 2.5, Endless
    /// 1.5 plus 0.5 per loop, plus 2 on Cosmos stage 11), then the bar is refreshed.
    /// </summary>
    public void CapsuleInit(float capsuleHP)
    {
        open = false;

        GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        int loop = SingletonMonoBehaviour<ItemManager>.Instance.loopCount;

        float hpMulti = 1f;
        if (gdm.GetGameMode() == GameMode.Hard)
        {
            hpMulti = 2.5f;
        }
        if (gdm.GetGameMode() == GameMode.Endless)
        {
            hpMulti = 1.5f + 0.5f * loop;
        }
        if (gdm.CurrentEdition == StageEdition.Cosmos &&
            gdm.CurrentStageNum == 11)
        {
            hpMulti += 2f;
        }

        hp = capsuleHP * hpMulti;
        hpMax = hp;

        // A side capsule is spawned only while the GameDataManager side-menu flag is set.
        if (SingletonMonoBehaviour<GameDataManager>.Instance.GetSideMenu)
        {
            SpawnSideObject();
        }

        if (anime != null)
        {
            anime.Play("Idle");
        }

        UIUpdate();
    }

    /// <summary>
    /// Picks one sideTable entry by weight. With weights 1 and 3 the total is 4, and a draw of 2.5
    /// passes the first cumulative value of 1 and stops at 4, choosing the second entry. A null
    /// prefab still uses up the pick but spawns nothing.
    /// </summary>
    void SpawnSideObject()
    {
        float totalWeight = 0f;
        foreach (var entry in SingletonMonoBehaviour<StageManager>.Instance.sideTable)
        {
            totalWeight += entry.weight;
        }
        float randomValue = Random.Range(0f, totalWeight);
        float cumulativeWeight = 0f;
        foreach (var entry in SingletonMonoBehaviour<StageManager>.Instance.sideTable)
        {
            cumulativeWeight += entry.weight;
            if (randomValue <= cumulativeWeight)
            {
                if (entry.prefab != null)
                {
                    // -1 か 1 を取得
                    float sideValue = (Random.Range(0, 2) == 0) ? -1 : 1;

                    // Places the spawned object 3.5 units to the left or right and 0.6 units up.
                    GameObject obj = Instantiate(entry.prefab, transform.position + new Vector3(3.5f * sideValue, 0.6f, 0), Quaternion.identity);
                    if (obj.TryGetComponent(out Capsule capsule))
                    {
                        // Marks it so it is destroyed, rather than deactivated, when it opens or
                        // reaches the crystal.
                        capsule.SetSide();
                    }
                }
                break;
            }
        }
    }

    bool sideMenu = false;
    public void SetSide()
    {
        sideMenu = true;
    }

    private void UIUpdate()
    {
        if (hpText != null)
        {
            // The integer cast truncates, so 29.7 HP shows as 29.
            hpText.text = ((int)hp).ToString();
        }

        if (hpValue != null)
        {
            hpValue.fillAmount = hp / hpMax;
        }

        if (hp <= 0)
        {
            if (hpText != null)
            {
                hpText.text = "";
            }

            if (hpObj != null)
            {
                hpObj.SetActive(false);
            }
        }
        else
        {
            // Truncation would show 0 for a capsule still alive at, say, 0.4 HP, so the text is
            // forced to 1.
            if (hp < 1 && hpText != null)
            {
                hpText.text = "1";
            }

            if (hpObj != null)
            {
                hpObj.SetActive(true);
            }
        }
    }

    void Update()
    {
        if (open)
            return;

        // Outside the Game state, pooled capsules are hidden at once; stage-placed ones survive
        // the Ready state and are hidden in any other state.
        if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Game)
        {
            if (!setStageCapsule)
            {
                gameObject.SetActive(false); 
            } else
            {
                if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Ready)
                {
                    gameObject.SetActive(false);
                }
            }
            return;
        }

        // Moves toward negative Z at moveSpeed units per second, so a speed of 0 keeps the capsule
        // in place.
        Vector3 to = new Vector3(0, 0, -1) * moveSpeed * Time.deltaTime;
        transform.position += to;
    }


    void OnTriggerEnter(Collider other)
    {
        if (open)
            return;

        // Reaching the crystal removes the capsule without dropping anything.
        if (other.CompareTag("Crystal"))
        {
            SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(EffectType.BossIns, transform.position + Vector3.up, Quaternion.identity);

            if (sideMenu)
            {
                Destroy(gameObject);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }

    public void ApplyDamage(float p)
    {
        float power = p;

        float chestPower = SingletonMonoBehaviour<CharaManager>.Instance.GetChestPower();
        // chestPower is a percentage bonus: p of 10 with chestPower 20 gives 12, and the Gacchan
        // buff below triples that to 36.
        float d = power * (1f + chestPower * 0.01f);

        // ガッチャンしてたら3倍
        if (SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.Gacchan))
        {
            d *= 3f;
        }

        hp -= d;

        UIUpdate();

        SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(EffectType.Hit, transform.position + Vector3.up, Quaternion.identity);

        if (hp <= 0)
        {
            StartCoroutine(ItemIns());
        }
    }

    /// <summary>
    /// Runs the opening sequence across frames: sets open, plays animation, sound and effects, then
    /// spawns one item per droppedItems entry 0.15 s apart. After that come a luck-gated set from
    /// luckItem and an optional coin, before the chest is counted and the capsule is removed.
    /// </summary>
    IEnumerator ItemIns()
    {
        open = true;

        if (anime != null)
        {
            anime.Play("Open");
        }

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("ペタッ");

        SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(EffectType.Chest, transform.position + Vector3.up, Quaternion.identity);
        SingletonMonoBehaviour<LevelUPItemManager>.Instance.PlusSupportPower(2);

        yield return new WaitForSeconds(0.1f);

        foreach (DroppedItem droppedItem in droppedItems)
        {
            if (SingletonMonoBehaviour<ItemManager>.Instance.GetObject(transform.position + Vector3.up, Quaternion.identity).TryGetComponent(out Item item))
            {
                item.ItemInit(droppedItem.value, droppedItem.itemType);
            }

            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("パパッ");

            yield return new WaitForSeconds(0.15f);
        }

        // Candy capsules never give the luck bonus. Otherwise a Random.value at or below luck
        // (about one time in ten for a luck of 0.1) spawns every luckItem entry.
        if (Random.value <= SingletonMonoBehaviour<CharaManager>.Instance.GetFinalCharaStats().luck && !candy)
        {
            foreach (DroppedItem droppedItem in luckItem)
            {
                if (SingletonMonoBehaviour<ItemManager>.Instance.GetObject(transform.position + Vector3.up, Quaternion.identity).TryGetComponent(out Item item))
                {
                    item.ItemInit(droppedItem.value, droppedItem.itemType);
                }

                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("パパッ");

                yield return new WaitForSeconds(0.15f);
            }
        }

        // A title bonus adds one coin item.
        if (SingletonMonoBehaviour<CharaManager>.Instance.titlePlusData.objCoin)
        {
            if (SingletonMonoBehaviour<ItemManager>.Instance.GetObject(transform.position + Vector3.up, Quaternion.identity).TryGetComponent(out Item item))
            {
                item.ItemInit(1, ItemType.Coin);
            }
        }

        yield return new WaitForSeconds(0.1f);

        SingletonMonoBehaviour<GameDataManager>.Instance.AddChestCount();
        
        SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(EffectType.BossIns, transform.position + Vector3.up, Quaternion.identity);
        // Side capsules were instantiated, so they are destroyed; all others are deactivated for
        // reuse.
        if (sideMenu)
        {
            Destroy(gameObject);
            yield break;
        }
        gameObject.SetActive(false);
    }
}
