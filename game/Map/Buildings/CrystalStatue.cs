/*
 * Controls a particle cloud around a statue, with its on or off state kept in game state under a
 * fixed key. The clouds are hidden at start if they were removed earlier. Otherwise they are
 * removed automatically five seconds after start when no puzzle is current or the current puzzle
 * is "s04".
 */
using Quests;
using UnityEngine;

namespace Map.Buildings
{
    public class CrystalStatue : MonoBehaviour
    {
        public ParticleSystem m_Clouds;

        private const string CloudsKey = "crystal-statue_has_clouds";
        
        private void Start()
        {
            if (!Game.State.current.Get(CloudsKey, true))
            {
                m_Clouds.gameObject.SetActive(false);
            }

            Debug.Log("SO MUCH HARDCODE. Переработать. 4xy");
            Tween.Delay(5f, () =>
            {
                if (Singleton<GameQuestsSingleton>.Instance.QuestsManager.CurrentPuzzle == null
                    || Singleton<GameQuestsSingleton>.Instance.QuestsManager.CurrentPuzzle != null &&
                    Singleton<GameQuestsSingleton>.Instance.QuestsManager.CurrentPuzzle.ID == "s04")
                {
                    if (m_Clouds.gameObject.activeInHierarchy)
                    {
                        RemoveClouds();
                    }
                }
            }).Start();
        }

        public void RemoveClouds()
        {
            // Turning looping off lets the current particles play out, and the object is disabled
            // two seconds later; the saved flag is cleared at once.
            ParticleSystem.MainModule mainModule = m_Clouds.main;
            mainModule.loop = false;

            Tween.Delay(2f, () =>
            {
                m_Clouds.gameObject.SetActive(false);
            }).Start();

            Game.State.current.Set(CloudsKey, false);
        }
    }
}
