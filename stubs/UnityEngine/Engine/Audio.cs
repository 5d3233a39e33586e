// Stand-in for the Unity engine: AudioSource and AudioClip; playing keeps time against Time.time and makes no sound.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a clip's size and tracks playback time against Time.time, so isPlaying and time follow
    /// the clip's length and pitch while no sound is produced.
    /// </summary>
    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        bool m_playing;
        float m_playStart;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }

        // Playing lasts the clip's length scaled by pitch (forever when looping).
        public bool isPlaying
        {
            get
            {
                if (!m_playing) return false;
                if (!loop && (clip == null || pitch == 0f || (Time.time - m_playStart) * Math.Abs(pitch) >= clip.length)) m_playing = false;
                return m_playing;
            }
        }
        public float time { get { return m_playing && clip != null && clip.length > 0f ? ((Time.time - m_playStart) * Math.Abs(pitch)) % clip.length : 0f; } }

        public void Play() { if (clip == null) return; m_playing = true; m_playStart = Time.time; }
        public void Stop() { m_playing = false; }
        /// <summary>
        /// Pause works like Stop here, so time reads 0 afterwards, where Unity keeps the position
        /// for resuming.
        /// </summary>
        public void Pause() { m_playing = false; }
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
    }
}
