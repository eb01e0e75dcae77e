/*
 * Restarts the Attack animation every thornTime seconds. StartParticle and TrapEnd play and stop
 * the optional particle system.
 */
using UnityEngine;

public class SpikeTrapController : MonoBehaviour
{
    public Animator spikeAnimator;
    [SerializeField]
    private float thornTime;
    private float thornTimeCount;
    [SerializeField]
    private ParticleSystem particle;

    void Start()
    {
        thornTimeCount = thornTime;
    }

    void Update()
    {
        thornTimeCount -= Time.deltaTime;
        if(thornTimeCount <= 0f)
        {
            thornTimeCount = thornTime;
            // Playing from normalized time 0 restarts the clip even while it is still running.
            spikeAnimator.Play("Attack", 0, 0f);
        }
    }

    public void StartParticle()
    {
        if(particle != null)
        {
            particle.Play();
        }
    }

    public void TrapEnd()
    {
        if(particle != null)
        {
            particle.Stop();
        }
    }
}
