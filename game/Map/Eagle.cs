/*
 * Plays the eagle_click sound effect when the eagle is clicked.
 */
using UnityEngine;

namespace Map
{
    public class Eagle : MonoBehaviour
    {
        public void OnClick()
        {
            SoundManager.PlaySFX("eagle_click");
        }
    }
}
