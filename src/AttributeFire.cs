/*
 * Elemental hitbox for fire, ice or thunder. SetInit sets damage and size from the base power, the
 * charge multiplier and an item level, with a 1.2x bonus when the element matches the current
 * character. Triggers hurt enemies and unopened chests, and AnimeHide deactivates the object.
 */
using UnityEngine;
using static DataEnum;

public class AttributeFire : MonoBehaviour
{
	private int level = 1;

    [Header("属性 --- 炎、氷、雷"), SerializeField]private AttackAttribute attackAttribute;
    private float power;

    private float finalPower;

	[Header("レベルをチェックするアイテムデータ")]
    [SerializeField] private ItemData itemData;

    /// <summary>
    /// Charges below 2 count as 1. Damage is 20% of p times mul. The charge part of the size is
    /// (int)(finalPower*mul), so 2.5 with the bonus gives 3. Scale is 1.15^(that + item level),
    /// capped at 5, and unlike the bomb it is not halved.
    /// </summary>
    public void SetInit(float p, float fPower) {
        finalPower = fPower;
        if (finalPower < 2f) {
            finalPower = 1;
        }
        level = SingletonMonoBehaviour<LevelUPItemManager>.Instance.GetItemLevel(itemData);

        var mul = 1f;
        if (attackAttribute == DataEnum.AttackAttribute.Fire && SingletonMonoBehaviour<GM>.Instance.charaName == CharaName.Fire) {
            mul = 1.2f;
        }
        if (attackAttribute == DataEnum.AttackAttribute.Ice && SingletonMonoBehaviour<GM>.Instance.charaName == CharaName.Ice) {
            mul = 1.2f;
        }
        if (attackAttribute == DataEnum.AttackAttribute.Thunder && SingletonMonoBehaviour<GM>.Instance.charaName == CharaName.Plug) {
            mul = 1.2f;
        }
        power = p * 0.2f * mul;
        int lebel = (int)(finalPower * mul);
        int lebel2 = level;
        float scale = Mathf.Pow(1.15f, lebel + lebel2);
        scale = Mathf.Min(scale, 5f);
        transform.localScale = Vector3.one * scale;
    }

    void OnTriggerEnter(Collider other) {
        if (other.CompareTag("Enemy")) {
            if (other.TryGetComponent<Enemy>(out var e)) {
                // Damage goes through only when AttributeRelation.IsInvalid returns true for this
                // element against the enemy's attribute. Unlike the bomb there is no hit budget,
                // so the collider keeps hitting.
                if (AttributeRelation.IsInvalid(attackAttribute, e.GetAttribute)) {
                    e.ApplyDamage(power, attackAttribute, level, 0, true, finalPower);
                }
            }
        }
		if (other.CompareTag("Chest")) {
			if (other.TryGetComponent<Capsule>(out var c)) {
				if (!c.GetOpen) {
					c.ApplyDamage(power);
				}
			}
		}
	}


    public void AnimeHide() {
        this.gameObject.SetActive(false);
    }
}
