/*
 * A trigger volume that slows what enters it. A Player-tagged collider with a Player component
 * gets WaterIn with the slowdown factor and the inEffect flag on entry, and WaterOut on exit. A
 * PlayerAttack-tagged collider with a Projectile gets the matching projectile calls.
 */
using UnityEngine;

public class Water : MonoBehaviour
{
    [SerializeField]
    private float waterSlowdownFactor = 0.8f;

    [Header("エフェクトの表示。水中ならFalse")]
    [SerializeField]
    private bool inEffect = true;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && other.TryGetComponent<Player>(out Player player))
        {
            //水に触れたら遅くなる
            player.WaterIn(waterSlowdownFactor, inEffect);
        }

        // Projectiles receive only the factor; inEffect applies to the player call alone.
        if (other.CompareTag("PlayerAttack") && other.TryGetComponent<Projectile>(out Projectile projectile))
        {
            //水に触れたら遅くなる
            projectile.WaterIn(waterSlowdownFactor);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player") && other.TryGetComponent<Player>(out Player player))
        {
            //通常に戻す
            player.WaterOut();
        }

        if (other.CompareTag("PlayerAttack") && other.TryGetComponent<Projectile>(out Projectile projectile))
        {
            //通常に戻す
            projectile.WaterOut();
        }
    }
}
