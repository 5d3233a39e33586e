/*
 * Slides a level-required banner vertically with tweens and localizes its text with the level
 * inserted.
 */
using I2.Loc;
using UnityEngine;

namespace Map
{
    public class LevelRequiredMessage : MonoBehaviour 
    {
        public Localize message;
        
        private int level;
        
        public void Show(int level)
        {
            this.level = level;
            // Stopping running tweens first keeps a new slide from fighting an unfinished one.
            Tween.Stop(this);

            if (gameObject.activeSelf)
            {
                // When the banner is already visible, it moves back up to 321 before sliding down
                // again, so it visibly re-enters.
                Tween.Move(this, 0.15f).ToY(321).OnComplete(() => Tween.Move(this, 0.3f).ToY(-321).Start()).Start();
            } else
            {
                gameObject.SetActive(true);
                transform.localPosition = new Vector3(0, 321);
                Tween.Move(this, 0.3f).ToY(-321).Start();
            }
            
            message.SetTerm("map_level_required");
        }

        public void Hide()
        {
            Tween.Stop(this);
            if (gameObject.activeSelf)
            {
                Tween.Move(this, 0.2f).ToY(251).OnComplete(() => gameObject.SetActive(false)).Start();
            }
        }
        
        public void LocalizeWindowTitle()
        {
            // Replaces the {0} placeholder in the current translation with the stored level,
            // wrapped in the markup shown.
            Localize.MainTranslation = string.Format(Localize.MainTranslation, "[FFcc00]" + level + "[-]");
        }
        
    }
}
