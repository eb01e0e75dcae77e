/*
 * An enemy projectile whose power serves as both its damage and its hit points. Init registers it
 * with the bullet manager, which then calls OnUpdate every frame to turn it toward its direction
 * of travel. ApplyDamage wears power down, and CrystalHide unregisters and deactivates the bullet;
 * CrystalHide also runs after the bullet strikes a crystal. UIUpdate keeps the power text and fill
 * bar in step.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EnemyBullet : MonoBehaviour
{
    [HeaderAttribute("属性ごとに生成オブジェクトが違う")]
    [SerializeField] AttackAttribute attribute;
    float power = 0;
    float powerMax;
    [HeaderAttribute("基本")]
    [SerializeField] Rigidbody rb;
    [HeaderAttribute("向きを変える")]
    [SerializeField] Transform rotObj;
    [HeaderAttribute("HPのテキスト")]
    [SerializeField] TMP_Text hpText;
    [SerializeField] Image hpValue;
    [SerializeField] GameObject hpObj;

    public float GetPower => power;
    public AttackAttribute GetAttackAttribute => attribute;

    //生成されて呼ばれる
    public void Init(Vector3 vel, AttackPattern attackPattern, float finalPower, float powerMultiplier = 1f)
    {
        SingletonMonoBehaviour<EnemyBulletManager>.Instance.RegisterProjectile(this);

        rb.linearVelocity = vel * attackPattern.speed;
        // powerMax keeps the starting power for the fill ratio: pattern power 10, multiplier 1 and
        // finalPower 2 give 20, and at 5 remaining the bar is a quarter full.
        power = attackPattern.power * powerMultiplier * finalPower;
        powerMax = power;
        // finalPower scales the x and z axes, attackScale scales only x, and y stays 1.
        rotObj.transform.localScale = new Vector3(1f * attackPattern.attackScale * finalPower,
            1, 1f * finalPower);
        UIUpdate();
    }

    void UIUpdate()
    {
        if (hpText != null)
        {
            hpText.text = ((int)power).ToString();
        }

        if (hpValue != null)
        {
            hpValue.fillAmount = power / powerMax;
        }

        //０になったら何も表示しない
        if (power <= 0)
        {
            if (hpText != null)
            {
                hpText.text = "";
            }
            if (hpValue != null)
            {
                hpObj.SetActive(false);
            }
        }
        else
        {
            if (hpValue != null)
            {
                hpObj.SetActive(true);
            }
        }
    }

    //rotation用
    float turnSpeed = 10f;
    //メインのスクリプトから呼ばれる
    public void OnUpdate()
    {
        // The HP display's parent is reset to world-aligned rotation every frame, so it stays
        // upright while rotObj turns.
        hpObj.transform.parent.transform.rotation = Quaternion.Euler(Vector3.zero);

        Vector3 horizontalVelocity = new Vector3(rb.linearVelocity.x, 0, rb.linearVelocity.z);
        // Below this speed the turn is skipped, which avoids calling LookRotation on a near-zero
        // vector.
        if (horizontalVelocity.magnitude > 0.01f)
        {
            Quaternion targetRotation = Quaternion.LookRotation(horizontalVelocity);
            rotObj.rotation = Quaternion.Slerp(rotObj.rotation, 
                targetRotation, Time.deltaTime * turnSpeed);
        }
    }

    //攻撃を受けたときの処理
    public void ApplyDamage(float amount)
    {
        //クリスタ爆弾に当たっても無視。
        if (attribute == AttackAttribute.BossBullet && power > amount)
        {
            // A boss bullet ignores any hit weaker than its remaining power, so only one hit at
            // least equal to its power removes it: with power 50, a hit of 30 is ignored and a hit
            // of 60 takes it to -10.
            return;
        }

        power -= amount;

        
        Vector3 effectPos = Vector3.up;
        SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect
        (EffectType.Hit, transform.position + effectPos , Quaternion.identity);
        

        //もしHPが０以下になったら非表示に
        if (power <= 0)
        {
            // On the killing hit, both the effect above and CrystalHide's own effect play.
            CrystalHide();
        }

        //UIを更新
        UIUpdate();
    }

    //死亡して非表示にする
    public void CrystalHide()
    {
        Vector3 effectPos = Vector3.up;
        SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect
        (EffectType.Hit, transform.position + effectPos, Quaternion.identity);


        //登録を解除
        SingletonMonoBehaviour<EnemyBulletManager>.Instance.UnregisterProjectile(this);
        gameObject.SetActive(false);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Crystal"))
        {
            if (other.TryGetComponent<Crystal>(out Crystal c))
            {
                //クリスタに攻撃
                c.EnemyAttack(power);

                //クリスタがまだ生きていたら
                if (c.GetHP > 0)
                {
                    // The debuff is applied only if the crystal survives; the bullet is removed in
                    // either case.
                    SingletonMonoBehaviour<GM>.Instance.player.GetComponent<Player>().
                         TakeDebuff(SingletonMonoBehaviour<EnemyManager>.Instance.GetEffectID(attribute), attribute);
                }

                CrystalHide();
            }
        }
    }
}
