// Stand-in for UnityEngine's AudioSource and AudioClip: nothing is heard; each sound the game starts is printed as
// "sound: <object> <clip> <volume>" (Play prints the source's volume, PlayOneShot volume * volumeScale; a new volume
// of a playing source prints "sound: <object> <clip> <volume> (volume)", as it is heard from then on). As in Unity,
// a disabled source or one on an inactive object plays nothing (a warning is printed).
using System;
using System.Globalization;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Length in seconds (settable here; a placeholder clip lasts 1 s).</summary>
        public float length { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Loop;
        private bool playing;
        private double playStart;

        public AudioClip clip
        {
            get => m_Clip;
            set => m_Clip = value;
        }

        public float volume
        {
            get => m_Volume;
            set
            {
                float v = Math.Clamp(value, 0f, 1f);
                bool heard = v != m_Volume && isPlaying;
                m_Volume = v;
                if (heard) Console.WriteLine("sound: " + gameObject.name + " " + m_Clip.name + " " + v.ToString("0.###", CultureInfo.InvariantCulture) + " (volume)");
            }
        }

        public float pitch
        {
            get => m_Pitch;
            set => m_Pitch = value;
        }

        public bool loop
        {
            get => m_Loop;
            set => m_Loop = value;
        }

        public bool isPlaying =>
            playing && m_Clip != null && isActiveAndEnabled &&
            (m_Loop || Engine.unscaledClock - playStart < m_Clip.length / Math.Max(Math.Abs(m_Pitch), 1e-3f));

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (m_Clip == null) return;
            playing = true;
            playStart = Engine.unscaledClock;
            Print(m_Clip, m_Volume);
        }

        public void Stop() => playing = false;

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (clip == null) return;
            Print(clip, m_Volume * volumeScale);
        }

        private void Print(AudioClip c, float v) =>
            Console.WriteLine("sound: " + gameObject.name + " " + c.name + " " + v.ToString("0.###", CultureInfo.InvariantCulture));

        private void OnDisable() => playing = false;
    }
}
