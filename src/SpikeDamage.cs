/*
 * Damages a player standing in the trigger at intervals counted in physics steps and optionally
 * applies a debuff. The counter resets on exit, so the next entry hits at once.
 */
using UnityEngine;
public class SpikeDamage : MonoBehaviour
{
    [SerializeField]
    private int damageAmount = 10;

    [SerializeField]
    private EffectID debuffEnum;

    private int damageWait;


    void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // damageWait starts at 0, so the first stay step deals damage; after that, a hit lands
            // on every fifth OnTriggerStay call.
            damageWait--;
            if (other.TryGetComponent<Player>(out Player player) && damageWait <= 0)
            {
                damageWait = 5;
                player.TakeDamage(damageAmount);
                if(debuffEnum != EffectID.None)
                {
                    player.TakeDebuff(debuffEnum, AttackAttribute.None);
                }
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            damageWait = 0;
        }
    }
}
