using UnityEngine;

public class ShotSound : MonoBehaviour
{
    [SerializeField] private AudioSource audioSource;

    [SerializeField] private bool startSE = true;
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        if (startSE)
        {
            ShotSE();
        }
    }

    public void ShotSE()
    {
        
        // Volume is read from settings at each play, so changes apply from the next shot.
        audioSource.volume = GM.Instance.systemData.seVolume;
        audioSource.Play();
    }
}
