/*
 * Short-lived shockwave started when the crystal revives. SetInit stores the power, shows the
 * object and hides it again after 0.4 seconds. While the shockwave is shown, each trigger contact
 * deals that power to enemies, breaks Breakable objects whose breakPower does not exceed it, and
 * damages MapObj components.
 */
using System.Collections;
using UnityEngine;

public class CrystalBurst : MonoBehaviour
{
    private float power;

    public void SetInit(float p)
    {
        power = p;

        gameObject.SetActive(true);

        StartCoroutine(Hide());
    }

    private IEnumerator Hide()
    {
        yield return new WaitForSeconds(0.4f);

        gameObject.SetActive(false);

    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Enemy"))
        {
            if (other.TryGetComponent(out Enemy enemyObj))
            {
                enemyObj.ApplyDamage(power, AttackAttribute.Normal, 1);
            }
        }

        if (other.CompareTag("MapObj"))
        {
            if (other.TryGetComponent(out Breakable breakObj))
            {
                if (breakObj.breakPower <= power)
                {
                    breakObj.Hit();
                }
            }
            if (other.TryGetComponent(out MapObj mapObj))
            {
                mapObj.ApplyDamage(power, AttackAttribute.Normal);
            }
        }
    }
}
