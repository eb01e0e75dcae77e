/*
 * Sets the assigned Animator's playback speed once, at startup, from the serialized animeSpeed
 * value.
 */
using UnityEngine;

public class ChangeAnimeSpeed : MonoBehaviour
{
    [Header("データの表示")]
    [SerializeField]
    private float animeSpeed = 1f;
    [SerializeField]
    private Animator anime;

    void Start()
    {
        anime.speed = animeSpeed;
    }
}
