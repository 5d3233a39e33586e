/*
 * Plays one audio clip on the attached AudioSource. Once the clip has stopped and its length has
 * elapsed, it unregisters the object from GameControllerBase.MusicEditor and destroys it.
 */
using UnityEngine;

namespace MatchGame
{
    public class SoundConstruction : MonoBehaviour
    {
        private AudioSource m_audioSource;
        private float m_soundlength;

        private string m_idSound;

        public string IDSound 
        {
            get { return m_idSound; }
        }

        /// <summary>
        /// With a null clip nothing is set or played and m_soundlength stays 0, so the next Update
        /// removes the object as soon as the source is not playing.
        /// </summary>
        public void SetAudioClip(AudioClip audioclip, string idSound, float volume, float pitch)
        {
            m_audioSource = this.GetComponent<AudioSource>();

            if (audioclip != null)
            {
                m_audioSource.clip = audioclip;
                m_audioSource.volume = volume;
                m_audioSource.pitch = pitch;

                m_soundlength = m_audioSource.clip.length;

                m_idSound = idSound;

                m_audioSource.Play();
            }
        }

        void Update()
        {
            // Removal needs both the source to have stopped and the time to have run out. For
            // example, clip.length ignores pitch, so a 2 s clip at pitch 2 stops playing after
            // about 1 s, yet the object waits the full 2 s.
            if (m_soundlength >= 0) 
            {
                m_soundlength -= Time.deltaTime;
            }

            if (m_audioSource.isPlaying) {
                return;
            }

            if (m_soundlength <= 0) {
                DeactiveElement ();
            }
        }
    

        public void DeactiveElement()
        {
            GameControllerBase.MusicEditor.RemoveDeActivateSound(gameObject);
            Destroy (gameObject);
        }
    }
}
