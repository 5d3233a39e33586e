/*
 * Plays short sound effects by id. Init builds an id lookup from the inspector list. PlaySound
 * throttles each id by its minimum interval and evicts one tracked sound object when too many are
 * live. It then instantiates the sound prefab under the root and configures its SoundConstruction
 * with a randomly varied volume and pitch. Created objects are tracked by GameObject until
 * RemoveDeActivateSound drops them, and both a global mute flag and a per-sound off flag skip
 * playback.
 */
using System.Collections.Generic;
using UnityEngine;
using static MatchGame.GameControllerBase;
using MatchGame;
using System.Linq;
using Newtonsoft.Json.Linq;
using DG.Tweening;

namespace MatchGame
{
public class MusicEditor : MonoBehaviour
{
        public enum SoundTimer {Custom, SoundLenth}
	        [System.Serializable]
	        public class SoundDesciption
	        {
	                [Tooltip("Audio soundOFF")]
	                public bool m_soundOff;
	                [Tooltip("Audio element Id")] 
	                public string m_id;
	                [Tooltip("Audio Clip")]
	                public AudioClip m_clip;
		        [Tooltip("Макс Время за которое может создаться звук в сцене")] 
		        public float m_deltaT = 0.01f;
		        [Tooltip("текущее Время после создания последнего элемента")]
		        public float m_CurrentdeltaT;
	                [Tooltip("Громкость звука")]
	                public float m_SoundVolume = 1f;
	                [Tooltip("добавляем вариативность для громкости звука")]
	                public float m_volumeVariation;
	                [Tooltip("Pitch")]
	                public float m_SoundPitch = 1f;
	                [Tooltip("добавляем вариативность для pitch звука")]
	                public float m_PitchVariation;
			[Tooltip("вкл/выкл доп. настройки")]
			public bool m_ShowExtraFields;

			SoundTimer m_soundTimer;
	        }
		[Tooltip("Root GameOBject in the Scene")]
		public Transform m_root;
		[Tooltip("Sound Prefab")]
		public GameObject m_soundPrefab;
		[Tooltip("max Count Sounds in the Scene")]
		[SerializeField]
		public int m_MaxSoundIntheScene = 5;
		[Space(10)]
		[Header("Sounds Array")]
		[SerializeField]
		public List<SoundDesciption> m_soundDesciptions = new List<SoundDesciption>();
		private Dictionary<string, SoundDesciption> m_AllMusic;
		/// <summary>
		/// Sound objects currently tracked, keyed by their GameObject; the scene limit is checked
		/// against this count.
		/// </summary>
		private Dictionary<GameObject, SoundConstruction> m_DeactivateSoundElement = new Dictionary<GameObject, SoundConstruction>();
		
		bool m_isSfxMuted = false;

		public bool IsSfxMuted
		{
			get { return m_isSfxMuted; }
		}
 
		public int GetCountSound()
		{
			return m_DeactivateSoundElement.Count;
		}
		
	   public void Init()
	   {
	        // Builds the lookup only once. PlaySound reads it, so Init must run first, and
	        // duplicate ids make Dictionary.Add throw.
	        if(m_AllMusic == null)
	        {
	                m_AllMusic = new Dictionary<string, SoundDesciption>();
	                if(m_soundDesciptions.Count > 0)
	                {
	                        for(int i = 0; i < m_soundDesciptions.Count; i++)
	                        {
	                                m_soundDesciptions[i].m_CurrentdeltaT = 0f;
	                                m_AllMusic.Add(m_soundDesciptions[i].m_id, m_soundDesciptions[i]);
	                        }
	                }
	        }
	   }
          public void PlaySound(string id)
          {
                  if (m_isSfxMuted)
                  {
                          return;
                  }
                  
                  if(!m_AllMusic.ContainsKey(id)) return;
                  
                  if (m_AllMusic[id].m_soundOff) {
                          return;
                  }
                  
		  // With m_deltaT 0.01, a play at 2.000 s blocks further plays of this id until Time.time
		  // passes 2.010 s.
		  if (Time.time - m_AllMusic[id].m_CurrentdeltaT > m_AllMusic[id].m_deltaT)
		  {
			// The comparison is strict: with a limit of 5, eviction starts once six objects are
			// tracked, taking whichever entry the dictionary enumerates first.
			if (m_DeactivateSoundElement.Count > m_MaxSoundIntheScene)
			{
				m_DeactivateSoundElement.Values.First().DeactiveElement();
			}
	                
			m_AllMusic[id].m_CurrentdeltaT = Time.time;
			CreateSoundObject(m_AllMusic[id].m_id, m_AllMusic[id].m_clip);
        		  }
        }

        private void CreateSoundObject(string id, AudioClip clip)
        {
                GameObject soundGameobject = Instantiate(m_soundPrefab, m_root);
                m_DeactivateSoundElement.Add(soundGameobject, CreateSoundParams(soundGameobject, m_AllMusic[id].m_id, m_AllMusic[id].m_clip));
        }

        private SoundConstruction CreateSoundParams(GameObject soundObject, string id, AudioClip clip)
        {
                // The prefab must carry a SoundConstruction component; otherwise GetComponent
                // returns null and the call below throws.
                SoundConstruction soundParams = soundObject.GetComponent<SoundConstruction>();

                soundParams.SetAudioClip(m_AllMusic[id].m_clip, 
                        m_AllMusic[id].m_id, 
                        Vary(m_AllMusic[id].m_SoundVolume, m_AllMusic[id].m_volumeVariation), 
                        Vary(m_AllMusic[id].m_SoundPitch, m_AllMusic[id].m_PitchVariation));

                return soundParams;
        }

        public void RemoveDeActivateSound(GameObject soundGameobject)
        {
                m_DeactivateSoundElement.Remove(soundGameobject);
        }

        public void SetMuteSfx(bool value)
        {
                m_isSfxMuted = value;
        }

        public void VictoryMatch()
        {
        }
        
        public float Vary ( float theFloat, float variance  )
        {
                // Spreads the value by a fraction either way. For example, 1.0 with variance 0.1
                // gives a random value between 0.9 and 1.1, and variance 0 returns the value
                // unchanged.
                var topEnd		= theFloat * ( 1 + variance ) ;
                var bottomEnd 	= theFloat * ( 1 - variance ) ;

                return UnityEngine.Random.Range( bottomEnd, topEnd );
        }
}
}
