/*
 * A trigger zone that slows a Player-tagged collider carrying a Player component via SpiderNetIn
 * with the slowdown factor on entry, and restores it via SpiderNetOut on exit.
 */
using UnityEngine;
public class SpiderNet : MonoBehaviour
{
    [SerializeField]
    private float waterSlowdownFactor = 0.8f;


    private void Start()
    {
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && other.TryGetComponent<Player>(out Player player))
        {
            //蜘蛛の巣に触れたら遅くなる
            player.SpiderNetIn(waterSlowdownFactor);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player") && other.TryGetComponent<Player>(out Player player))
        {
            //通常に戻す
            player.SpiderNetOut();
        }
    }
}
