/*
 * Fills the info panel of a map object: the title is translated from the object's name term, and
 * an optional level line changes the panel height and text positions before RepositionHUDs runs.
 */
namespace Map.MapObjectHUD
{
    /// <summary>
    /// Информация об объекте на карте (открывается по тапу)
    /// </summary>
    public class Info : Base
    {
        #region Inspector

        public TMPro.TextMeshPro titleLabel;
        public TMPro.TextMeshPro levelLabel;
        public I2.Loc.Localize title;
        public I2.Loc.Localize level;

        #endregion

        #region Base

        public override void UpdateHUD()
        {
            titleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(mapObject.NameTerm);

            // The level line is shown only for upgradeable, non-decoration objects with several
            // levels; && binds before ||, so it is also hidden when showLevel is off, or when a
            // broken object is at level 0 or has fewer than three levels.
            bool showLevel = mapObject.upgradeable && mapObject.levels.Length > 1 && !mapObject.isDecoration;
            if (!mapObject.showLevel || mapObject.broken && (mapObject.currentLevel.level == 0 || mapObject.levels.Length < 3))
            {
                showLevel = false;
            }

            LocalizeLevel();

            float spriteSize = 0.62f;

            level.gameObject.SetActive(showLevel);

            if (showLevel)
            {
                level.OnLocalize();

                float levelSize = 0.55f;
                // With the level line the height is 0.52 + 0.55 = 1.07, the title sits at y 0.26
                // and the level at y -0.275.
                spriteSize = 0.52f;
                height = spriteSize + levelSize;

                title.transform.localPosition = new UnityEngine.Vector3(0, spriteSize / 2);
                level.transform.localPosition = new UnityEngine.Vector3(0, -levelSize / 2);
            }
            else
            {
                title.transform.localPosition = UnityEngine.Vector3.zero;
                height = spriteSize;
            }

            RepositionHUDs(mapObject);
        }

        #endregion

        public void LocalizeLevel()
        {
            if (mapObject != null)
            {
                int lvl = mapObject.currentLevel.level;
                // The translated level_x pattern receives the level number, and the resulting text
                // becomes both the Localize term and the label text.
                level.Term = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("level_x"), lvl);
                levelLabel.text = level.Term;
            }
        }
    }
}
