/*
 * A trigger zone that, only in the Game state, pushes every collider with a Rigidbody along the
 * wind direction each physics step. EnemyAttack colliders are skipped unless enemyBullet is set.
 * When enemy is set, Enemy-tagged colliders are also moved directly at windStrength × multiplier
 * per second, and told they are in water when waterIn is set.
 */
using UnityEngine;

public class WindGimmick : MonoBehaviour
{
    [Header("風の設定")]
    public float windStrength = 10f;

    [Header("風の方向（ローカル座標のZ方向＝正面に吹く）")]
    public bool useForwardDirection = true;


    [Header("敵も影響を受けるか、どれくらいの影響か　windStrengthの乗算")]
    public bool enemy;
    public bool enemyBullet;

    [Header("カスタムの風向き（useForwardDirectionがfalseの時有効）")]
    public Vector3 customDirection = Vector3.right;

    public float multiplier = 0.2f;

    [Header("水の時、エフェクトを出す")]
    public bool waterIn;

    void OnTriggerStay(Collider other)
    {
        if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Game)
        {
            //検索を切る
            return;
        }

        if (!enemyBullet && other.CompareTag("EnemyAttack"))
        {
            return;
        }

        // GetComponent looks only on the collider's own object, so a Rigidbody on a parent is not
        // found here.
        Rigidbody rb = other.GetComponent<Rigidbody>();
        if (rb != null)
        {
            Vector3 direction = useForwardDirection ? transform.forward : customDirection.normalized;
            // Force mode divides by mass, so heavier bodies drift less under the same
            // windStrength.
            rb.AddForce(direction * windStrength, ForceMode.Force);
        }

        if (enemy && other.CompareTag("Enemy"))
        {
            Vector3 direction = useForwardDirection ? transform.forward : customDirection.normalized;

            // windStrength * multiplierを基準に計算
            float actualPush = windStrength * multiplier;
            // With the defaults this moves an enemy 10 × 0.2 = 2 units per second, on top of any
            // force applied above if it has a Rigidbody.
            other.transform.position += direction * actualPush * Time.deltaTime;

            if(waterIn && other.TryGetComponent<Enemy>(out Enemy enemy))
            {
                enemy.WaterIn();
            }
        }

    }
}
