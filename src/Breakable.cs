/*
 * Scales a breakable object's breakPower once at Start, based on game mode and stage. On Hit it
 * plays an effect, spawns its drop list from the ItemManager pool, updates counters and destroys
 * desObj. A luck roll in Hit can spawn the whole drop list a second time.
 */
using JetBrains.Annotations;
using UnityEngine;

public class Breakable : MonoBehaviour
{
    /// <summary>
    /// Start scales this in place, so the inspector value is the base before any multiplier.
    /// </summary>
    public float breakPower = 10f;

    [SerializeField] private AttackAttribute attackAttribute = AttackAttribute.None;
    [SerializeField] private int hitCount = 1;
    public AttackAttribute GetAttackAttribute
    {
        get { return attackAttribute; }
    }
    public int GetHitCount
    {
        get { return hitCount; }
    }

    [SerializeField] GameObject desObj;
    [SerializeField, Header("エフェクトの生成位置")] EffectType effectType = EffectType.MapItemDes;
    [SerializeField] Vector3 effectPos = Vector3.up * 0.5f;
    [SerializeField] bool bigObj = false;

    [SerializeField] DroppedItem[] droppedItems;

    [SerializeField, Header("ステージギミックの岩の時、マネージャーに")] RollRock rollRock;

    void Start()
    {
        GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        int loop = SingletonMonoBehaviour<ItemManager>.Instance.loopCount;

        if (bigObj)
        {
            // bigObj doubles the base before the mode multiplier is applied: 10 becomes 20, then
            // Hard's 2.5 gives 50.
            breakPower *= 2f;
        }

        float hpMulti = 1f;
        if (gdm.GetGameMode() == GameMode.Hard)
        {
            hpMulti = 2.5f;
        }
        if (gdm.GetGameMode() == GameMode.Endless)
        {
            // Endless grows with ItemManager.loopCount: loop 0 gives 1.5 and loop 2 gives 2.5.
            hpMulti = 1.5f + 0.5f * loop;
        }
        if (gdm.CurrentEdition == StageEdition.Cosmos &&
            gdm.CurrentStageNum == 11)
        {
            // This is added after the mode choice rather than multiplied, so Endless loop 2 on
            // this stage gives 4.5.
            hpMulti += 2f;
        }

        breakPower *= hpMulti;
    }

    public void Hit()
    {
        SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(effectType, transform.position + effectPos, Quaternion.identity);

        foreach (DroppedItem droppedItem in droppedItems)
        {
            // Each entry takes a pooled object from ItemManager at the effect position, and
            // ItemInit registers and launches it.
            if (SingletonMonoBehaviour<ItemManager>.Instance.GetObject(transform.position + effectPos, Quaternion.identity).TryGetComponent(out Item item))
            {
                item.ItemInit(droppedItem.value, droppedItem.itemType);
            }
        }

        // Random.value lies between 0 and 1, so a luck of 0.2 repeats the whole drop list about
        // one time in five.
        if (Random.value <= SingletonMonoBehaviour<CharaManager>.Instance.GetFinalCharaStats().luck)
        {
            foreach (DroppedItem droppedItem in droppedItems)
            {
                if (SingletonMonoBehaviour<ItemManager>.Instance.GetObject(transform.position + effectPos, Quaternion.identity).TryGetComponent(out Item item))
                {
                    item.ItemInit(droppedItem.value, droppedItem.itemType);
                }
            }
        }

        SingletonMonoBehaviour<GameDataManager>.Instance.AddObjCount();
        SingletonMonoBehaviour<LevelUPItemManager>.Instance.PlusSupportPower(1);

        if (rollRock != null)
        {
            // Removes the rolling rock from StageRock's list before its object is destroyed.
            SingletonMonoBehaviour<StageRock>.Instance.UnregisterProjectile(rollRock);
        }

        Destroy(desObj);
    }
}
