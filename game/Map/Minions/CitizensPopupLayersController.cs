/*
 * Hands out sorting layers for citizen popups above a base of 17. Desire popups get slots two
 * layers apart, the quest popup the band after them, and talk popups the band after that. Only
 * desire layers are tracked as occupied.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Map.Minions
{
    public class CitizensPopupLayersController
    {
        const int m_BasePopupDesireLayer = 17;
        const int m_LayersInPopupQuestNumber = 2;
        const int m_LayersInPopupDesireNumber = 2;

        private readonly int m_ActiveDesiresMax = 1;

        private List<int> m_OccupiedLayers = new List<int>();

        public CitizensPopupLayersController(int aciveDesiresMax) {
            this.m_ActiveDesiresMax = aciveDesiresMax;
        }

        /// <summary>
        /// With a maximum of 1 only layer 17 is tried and layerMax is 19. With 3, layers 17, 19 and
        /// 21 are tried and layerMax is 23.
        /// </summary>
        public int GetLayerForDesirePopup() {
            int layerMax = m_BasePopupDesireLayer + m_ActiveDesiresMax * m_LayersInPopupDesireNumber;

            for (int layer = m_BasePopupDesireLayer; layer < layerMax; layer += m_LayersInPopupDesireNumber) {
                if (!this.m_OccupiedLayers.Contains(layer)) {
                    this.m_OccupiedLayers.Add(layer);

                    return layer;
                }
            }

            // When every slot is taken, layerMax is returned, which is the same layer as the quest
            // popup.
            Debug.LogError("Could not find unoccupied layer for desire popup, bad situation");

            return layerMax;
        }

        public int GetLayerForCitizenTalk() {
            // With a maximum of 1 this is 17 + 2 + 2 = 21, and the quest popup gets 19.
            return m_BasePopupDesireLayer + m_ActiveDesiresMax * m_LayersInPopupDesireNumber + m_LayersInPopupQuestNumber;
        }

        public int GetLayerForQuestPopup() {
            return m_BasePopupDesireLayer + m_ActiveDesiresMax * m_LayersInPopupDesireNumber;
        }

        public void ReleaseLayer(int layer) {
            this.m_OccupiedLayers.Remove(layer);
        }

        public void Clear() {
            this.m_OccupiedLayers.Clear();
        }
    }
}
