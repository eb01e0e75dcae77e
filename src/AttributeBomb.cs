/*
 * Bomb hitbox. SetInit sets its damage, size and hit budget, and each triggered hit spends that
 * budget until the sphere collider turns off.
 */
using UnityEngine;
using static DataEnum;

public class AttributeBomb : MonoBehaviour {
	private float power;
	private int hitCount;

	[Header("当たり判定")]
    [SerializeField] private SphereCollider sphereCollider;

	[Header("レベルをチェックするアイテムデータ")]
    [SerializeField] private ItemData itemData;

	/// <summary>
	/// p is the base power and fPower the charge multiplier; a charge below 2 counts as 1. Damage
	/// is 30% of p, times 2.5 under Kei. Scale is 1.15^(charge level + item level), times mul,
	/// capped at 5, then halved. Example: fPower 2.4 and item level 3 give 1.15^5 ≈ 2.01, so the
	/// local scale is about 1.0.
	/// </summary>
	public void SetInit(float p, float fPower) {
        sphereCollider.enabled = true;

		float finalPower = fPower;
		if(finalPower < 2f) {
			finalPower = 1;
		}

		int level = SingletonMonoBehaviour<LevelUPItemManager>.Instance.GetItemLevel(itemData);

		var mul = 1f;
		if (SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.Kei)) {
			mul = 2.5f;
		}
		var divide = p * 0.3f;
		power = divide * mul;
		int lebel = (int)finalPower;
		int lebel2 = level;
		float scale = Mathf.Pow(1.15f, lebel + lebel2);
		scale = Mathf.Min(scale * mul, 5f);
		transform.localScale = Vector3.one * 0.5f * scale;

		CharaBase charaBase = SingletonMonoBehaviour<CharaManager>.Instance.GetFinalCharaStats();

		// The budget is the character's hitCount times the charge, truncated, plus 1, or plus 2
		// under Kei, since (int)2.5 is 2.
		hitCount = (int)(charaBase.hitCount * finalPower) + (int)mul;
	}

	void OnTriggerEnter(Collider other) {
		if (other.CompareTag("Enemy")) {
			if(other.TryGetComponent<Enemy>(out var e)) {
				e.ApplyDamage(power, DataEnum.AttackAttribute.DeBuffDamage, 1, 0, false, 1f);
				Des();
			}
		}
		if (other.CompareTag("Chest")) {
			if (other.TryGetComponent<Capsule>(out var c)) {
				if (!c.GetOpen) {
					c.ApplyDamage(power);
					Des();
				}
			}
		}
		if (other.CompareTag("MapObj")) {
			if (other.TryGetComponent<Breakable>(out var b)) {
				// A breakable is hit only when power reaches its breakPower, and that hit costs 2.
				if (b.breakPower <= power) {
					b.Hit();
					Des(2);
				}
			}

			if (other.TryGetComponent<MapObj>(out var Mp)) {
				Mp.ApplyDamage(power, AttackAttribute.Normal);
				Des();
			}
		}
	}

	/// <summary>
	/// Each hit spends num, with a 45% chance of spending it twice. When the budget runs out only
	/// the collider is disabled; SetInit turns it back on.
	/// </summary>
	void Des(int num = 1) {
		hitCount -= num;
		if(Random.value < 0.45) {
			hitCount -= num;
		}

		if(hitCount <= 0) {
			sphereCollider.enabled = false;
		}
	}
}
