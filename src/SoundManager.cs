/*
 * Plays looping BGM and one-shot effects, each found by clip name, at volumes taken from GM's
 * system data. nowBgm remembers the current track so that asking for it again doesn't restart it.
 * Update keeps the BGM volume in step every frame, while an effect's volume is set only when it
 * starts.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays BGM and sound effects by clip name, at the volumes in GM.systemData (set by OptionUI).
/// </summary>
public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
    [Header("BGM用と効果音用のAudioSource")]
    [SerializeField] private AudioSource bgmSource;
    [SerializeField] private AudioSource seSource;

    [Header("クリップ一覧（クリップ名で呼び出す）")]
    [SerializeField] private List<AudioClip> bgmClips = new List<AudioClip>();
    [SerializeField] private List<AudioClip> seClips = new List<AudioClip>();

    // 再生中のBGM名（停止中は null）
    private string nowBgm;

    /// <summary>
    /// Reads GM's systemData every frame, so that object must exist before the first Update.
    /// </summary>
    private void Update()
    {
        // オプションのスライダーを再生中のBGMに反映
        bgmSource.volume = SingletonMonoBehaviour<GM>.Instance.systemData.bgmVolume;
    }

    public void PlayBgm(string bgmName)
    {
        // 同じBGMが流れていたら最初からにしない
        if (nowBgm == bgmName)
        {
            return;
        }

        // The first clip whose name matches exactly wins.
        AudioClip clip = bgmClips.Find(c => c.name == bgmName);
        if (clip == null)
        {
            Debug.LogWarning("BGMが見つかりません: " + bgmName);
            return;
        }

        // nowBgm changes only once a clip is found, so an unknown name leaves the current track
        // playing.
        nowBgm = bgmName;
        bgmSource.clip = clip;
        bgmSource.loop = true;
        bgmSource.volume = SingletonMonoBehaviour<GM>.Instance.systemData.bgmVolume;
        bgmSource.Play();
    }

    public void StopBgm()
    {
        // Clearing the name lets the next PlayBgm of the same track start again from the top.
        nowBgm = null;
        bgmSource.Stop();
    }

    public void PlaySe(string seName)
    {
        AudioClip clip = seClips.Find(c => c.name == seName);
        if (clip == null)
        {
            Debug.LogWarning("SEが見つかりません: " + seName);
            return;
        }

        seSource.volume = SingletonMonoBehaviour<GM>.Instance.systemData.seVolume;
        seSource.PlayOneShot(clip);
    }
}
