/*
 * Serializable volume and mute settings; Reset restores full volume 1 and unmutes.
 */
using UnityEngine;

[System.Serializable]
public class SoundVolume
{
    public float bgm = 0.5f;   
    public float se = 0.5f;    
    public bool mute;         

    public void Reset()
    {
        bgm = 1f;
        se = 1f;
        mute = false;
    }
}
