/*
 * Fills a collection-reward popup. The icon sprite is loaded from Resources by the item ID, and
 * the label reads the translated "id_get" term, a colon, and the translation of the ID plus
 * "_name".
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace uGui
{
    public class CollectionGrabWindow : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("Decoration item image")]
        Image _iconImage;

        [SerializeField]
        [Tooltip("Button for continue")]
        Button _tapToContinueButton;

        [SerializeField]
        [Tooltip("Tittle text for collection name")]
        Text _collectionName;

        public void Init(string collectionItemId, Action onTapContinue)
        {

          Sprite iconSprite = Resources.Load<Sprite>("WindowsUnityGUI/Sprites/ContentItems/Collections/" + collectionItemId);
          _iconImage.sprite = iconSprite;
          // Clearing old listeners first means a reused window calls only the latest
          // onTapContinue; a null callback makes the tap do nothing.
          _tapToContinueButton.onClick.RemoveAllListeners();
          _tapToContinueButton.onClick.AddListener(() => 
          {
            if (onTapContinue != null)
            {
              onTapContinue();
            }
          });

          string collectionName = I2.Loc.LocalizationManager.GetTermTranslation(collectionItemId + "_name");
          string getID = I2.Loc.LocalizationManager.GetTermTranslation("id_get");
          _collectionName.text = getID + ": " + collectionName;
        }
    }
}
