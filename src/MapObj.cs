/*
 * A destructible map object. Its hit points are scaled at startup by game mode and stage, and each
 * hit shows hit and damage effects. When its hit points reach zero it disables its colliders,
 * spawns item drops from the ItemManager pool using the droppedItems entries, and updates
 * counters. It then plays a destruction effect and destroys itself.
 */
using CartoonFX;
using UnityEngine;

public class MapObj : MonoBehaviour
{
    public float hp = 100f;

    [SerializeField]
    private DroppedItem[] droppedItems;

    [SerializeField]
    private Collider[] coll;

    [SerializeField]
    private Transform insPos;


    private void Start()
    {
        GameDataManager GDM = SingletonMonoBehaviour<GameDataManager>.Instance;
        int loopCount = SingletonMonoBehaviour<ItemManager>.Instance.loopCount;

        float gameScale = 1f;
        if (GDM.GetGameMode() == GameMode.Hard)
            gameScale = 2.5f;

        // Endless mode replaces the factor rather than adding to it; with loopCount 2 it is 1.5 +
        // 1.0 = 2.5.
        if(GDM.GetGameMode() == GameMode.Endless)
            gameScale = 1.5f + (0.5f * loopCount);

        // This bonus stacks on whichever mode factor was chosen, so Hard on this stage gives 2.5 +
        // 2 = 4.5.
        if(GDM.CurrentEdition == StageEdition.Cosmos && GDM.CurrentStageNum == 11)
        {
            gameScale += 2f;
        }

        hp *= gameScale;
    }

    public void ApplyDamage(float amount, AttackAttribute attr)
    {
        //属性で炎は1.2倍
        if(attr == AttackAttribute.Fire)
        {
            // A 50-point fire hit therefore removes 60 hp and displays 60.
            amount *= 1.2f;
        }

        hp -= amount;
        if (SingletonMonoBehaviour<GM>.Instance.systemData.damageText)
        {
            GameObject particletext = SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(EffectType.Damage, transform.position + Vector3.up, Quaternion.identity);
            if (particletext.TryGetComponent<CFXR_ParticleText>(out CFXR_ParticleText ParticleText))
            {
                // The cast truncates the shown number, so 12.9 damage displays as 12.
                ParticleText.UpdateText(((int)amount).ToString());
            }
        }

        SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(EffectType.Hit, insPos.transform.position, Quaternion.identity);

        if (hp <= 0)
        {

            // Disabling the colliders first stops further collisions before Destroy takes effect
            // at the end of the frame; null entries are skipped.
            foreach (Collider col in coll)
            {
                if (col != null)
                    col.enabled = false;
            }

            //消えたらアイテムをだす
            foreach (DroppedItem item in droppedItems)
            {
                if (SingletonMonoBehaviour<ItemManager>.Instance.GetObject(insPos.transform.position, Quaternion.identity).TryGetComponent<Item>(out Item itemObj))
                {
                    itemObj.ItemInit(item.value, item.itemType);
                }
            }

            // A second, identical set of drops spawns when a random roll in [0, 1] is at or below
            // the character's luck. Luck 0.25 gives about a one-in-four chance, and luck of 1 or
            // more always doubles the drops.
            if (Random.value <= SingletonMonoBehaviour<CharaManager>.Instance.GetFinalCharaStats().luck)
            {
                foreach (DroppedItem item in droppedItems)
                {
                    if (SingletonMonoBehaviour<ItemManager>.Instance.GetObject(insPos.transform.position, Quaternion.identity).TryGetComponent<Item>(out Item itemObj))
                    {
                        itemObj.ItemInit(item.value, item.itemType);
                    }
                }
            }

            // This extra single coin spawns one unit above the object's own position, not at
            // insPos.
            if (SingletonMonoBehaviour<CharaManager>.Instance.titlePlusData.objCoin)
            {
                if (SingletonMonoBehaviour<ItemManager>.Instance.GetObject(transform.position + Vector3.up, Quaternion.identity).TryGetComponent<Item>(out Item itemObj))
                {
                    itemObj.ItemInit(1, ItemType.Coin);
                }
            }

            // Each destruction adds one to the object count and one to support power.
            SingletonMonoBehaviour<GameDataManager>.Instance.AddObjCount();
            SingletonMonoBehaviour<LevelUPItemManager>.Instance.PlusSupportPower(1);

            SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(EffectType.MapItemDes, insPos.transform.position, Quaternion.identity);

            Destroy(this.gameObject);
        }
    }
}
