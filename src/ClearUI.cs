/*
 * Deactivates its own object in AnimeEnd and plays sounds chosen by index from a serialized list,
 * ignoring indexes past its end.
 */
using UnityEngine;

public class ClearUI : MonoBehaviour
{
    [Header("鳴らす音")]
    [SerializeField]
    private string[] seName;

    public void AnimeEnd()
    {
        gameObject.SetActive(false);
    }

    public void ShotSound(int num)
    {
        if(seName.Length <= num)
        { 
            return; 
        }
        SoundManager.Instance.PlaySe(seName[num]);
    }
}
