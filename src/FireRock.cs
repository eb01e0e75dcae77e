/*
 * Repeats a fire burst every coolTime seconds while the game is in the Game state. The particle
 * effect starts, the collision object turns on after 0.3 s and stays on for 2 s, and then the
 * effect stops.
 */
using System.Collections;
using UnityEngine;

public class FireRock : MonoBehaviour
{
    [SerializeField] private ParticleSystem effect;
    [SerializeField] private GameObject collObj;
    [SerializeField] private float coolTime;
    private float coolTimeCount;

    void Start()
    {
        coolTimeCount = coolTime;

    }

    void Update()
    {
        if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Game)
        {
            return;
        }

        // The countdown pauses outside the Game state because Update returns before reaching this
        // line.
        coolTimeCount -= Time.deltaTime;

        if (coolTimeCount <= 0)
        {
            coolTimeCount = coolTime;
            StartCoroutine(SetEffect());
        }
    }

    IEnumerator SetEffect()
    {
        effect.Play();

        yield return new WaitForSeconds(0.3f);
        collObj.SetActive(true);
        yield return new WaitForSeconds(2f);
        collObj.SetActive(false);

        effect.Stop();
    }
}
