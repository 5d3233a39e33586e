/*
 * Inspector-editable data that decides what a generator slot drops. A GeneratorSlotSettings holds
 * the drop elements active from a given turn, and GetWeightedRandomObjectType picks one per drop
 * step. It first honors an element whose ForceOrderId equals the step, then zeroes elements that
 * have hit a global cap, and draws among the rest by weight. An element can also be limited to
 * every Nth step, where InitPeriod rerolls N between MinDropSteps and MaxDropSteps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MatchGame
{
    /// <summary>
    /// Describes one droppable element; which of the type-specific fields apply depends on m_type.
    /// </summary>
    [Serializable]
    public class GeneratorSlotSettingsElement
    {
        #region Settings for exactly one element
        [Tooltip("MaxDropSteps")] [Range(0, 100)]
        public int MaxDropSteps;
        
        [Tooltip("MinDropSteps")] [Range(0, 100)]
        public int MinDropSteps;

        [Tooltip("ForceOrderId")] [Range(0, 100)] 
        public int ForceOrderId;
        
        [Tooltip("Type of this element")]
        public GameElementBase.ElementType m_type;

        [Tooltip("Type of colour, Only if element type is colour")]
        public GameElementColor.Color m_colour;

        [Tooltip("Type of colour, Only if element type is colour")]
        public GameElementSuper.SuperElementType m_SuperType;

        [Tooltip("Type of box, Only if element type is box")]
        public BoxModel.BoxLevels m_BoxLevel;

        [Tooltip("Type of chip turn")]
        public GameElementChipMoves.ChipMovesLevels m_ChipLevel;

        [Tooltip("Type of stone")]
        public GameElementMultilevelStone.StoneLevels m_StoneLevel;

        [Tooltip("Type of Flower")]
		public GameElementFlower.FLowerGrade m_FlowerGrade;

        /// <summary>
        /// Set on each pick by CompareMaxCount; true removes the element from the weighted draw.
        /// </summary>
        [HideInInspector]
		public bool m_isMaxCount;
        
        /// <summary>
        /// Period in drop steps chosen by InitPeriod; zero means there is no period restriction.
        /// </summary>
        private int _currentPeriodValue;
        
        [Header("Spawn factors for game colors")]
        [Tooltip("Weight")] [Range(0, 100)]
        public int m_Weight = 50;
        
        #endregion

        #region Element Container Description

        public GameObjectsFactory.GeneratorContainerElementDescription ContainerDescription { get; set; }

        #endregion
        
        /// <summary>
        /// Called by GeneratorController.Regenerate for every drop element. With both bounds at
        /// zero, the previous period is kept unchanged.
        /// </summary>
        public void InitPeriod()
        {
            if (MaxDropSteps == 0 && MinDropSteps == 0)
            {
                return;
            }

            _currentPeriodValue = Rand.Logic.Next(MinDropSteps, MaxDropSteps + 1);
        }

        /// <summary>
        /// Effective weight for this step: zero once CompareMaxCount has capped the element or the
        /// step is off-period, otherwise m_Weight.
        /// </summary>
        public int Weight(int currentGeneratorStep)
        {
            return (!m_isMaxCount && IsStepInRange(currentGeneratorStep)) ? m_Weight : 0;
        }

        public bool IsStepInRange(int currentGeneratorStep)
        {
            if ((MaxDropSteps == 0 && MinDropSteps == 0) || _currentPeriodValue == 0)
            {
                return true;
            }
            
            // Example: a period of 3 lets the element drop on steps 3, 6 and 9, while steps 1, 2
            // and 4 give it zero weight.
            return currentGeneratorStep % _currentPeriodValue == 0;
        }
    }
    
    /// <summary>
    /// One set of drop elements. GeneratorModel chooses the set whose m_turnToApply is the latest
    /// one already reached.
    /// </summary>
    [Serializable]
    public class GeneratorSlotSettings
    {
        [Tooltip("Game turn where this settings will be active")]
        public int m_turnToApply;

        [Header("Elements")]
        public List<GeneratorSlotSettingsElement> m_DropElements;

        
        private int _currentPeriodValue;

        /// <summary>
        /// False for an empty drop list, in which case the slot drops nothing.
        /// </summary>
        public bool CanGenerate()
        {
            return m_DropElements.Count != 0;
        }
		
        //Взвешенная вероятность
        public GeneratorSlotSettingsElement GetWeightedRandomObjectType(int currentGeneratorStep)
        {
            if (!CanGenerate())
            {
                return null;
            }

            // A forced element wins regardless of weight, cap or period. ForceOrderId defaults to
            // 0 and GeneratorView starts steps at 1, so 0 never forces.
            foreach (GeneratorSlotSettingsElement element in m_DropElements) {
                if (element.ForceOrderId == currentGeneratorStep) {
                    return element;
                }
            }
            
            // Refreshes m_isMaxCount on every element before any weight is read.
            CompareMaxCount();
            
            int sumWeight = 0;
            foreach (GeneratorSlotSettingsElement element in m_DropElements) {
                sumWeight += element.Weight(currentGeneratorStep);
            }

            // Every element is capped or off-period, so nothing drops this step.
            if (sumWeight == 0) {
                return null;
            }

            int indexRnd = Rand.Logic.Next(0, sumWeight);
            
            // Walks cumulative ranges [min, max), one per element. Example: weights 50, 0 and 30
            // sum to 80; a roll of 60 misses [0,50), misses [50,50), and lands in [50,80), the
            // third element.
            int minWeight = 0;
            int maxWeight = m_DropElements[0].Weight(currentGeneratorStep);

            for (var i = 0; i < m_DropElements.Count; i++) {
                if (indexRnd >= minWeight && indexRnd < maxWeight) {
                    return m_DropElements[i];
                }

                minWeight += m_DropElements[i].Weight(currentGeneratorStep);
                maxWeight += m_DropElements[i+1].Weight(currentGeneratorStep);
            }

            return null;
        }

        /// <summary>
        /// Marks elements that reached a limit in the global settings active for the current turn.
        /// m_Max is checked against the field's count of that element, and m_GameMaxDrop against
        /// how many the generators already dropped; -1 disables either limit. Elements absent from
        /// the global settings are never capped.
        /// </summary>
        private void CompareMaxCount()
        {
            if (GameControllerBase.GeneratorController.m_globalSettings.Count == 0)
            {
                return;
            }
            GlobalGeneratorSlotSettings globalSetting = FindSuitableGlobalGenerator();
            if (globalSetting == null)
            {
                return;
            }

            foreach (GeneratorSlotSettingsElement element in m_DropElements)
            {
                string key = GameFieldControllerStatsKeyGenerator.GenerateKey(element);
                int generatedCount = GameControllerBase.GameFieldController.Stats.GetCountFromStatistic(key);
                int generatorControllerCount = GameControllerBase.GeneratorController.Stats.GetCountFromStatistic(key);
                element.m_isMaxCount = false;
                if (globalSetting.HasElement(element, out GlobalGeneratorSlotSettingsElement globalElement))
                {
                    // Example: m_Max of 4 with 4 of the element counted on the field caps it, even
                    // when m_GameMaxDrop is -1.
                    if ((generatedCount >= globalElement.m_Max && globalElement.m_Max != -1) ||
                        (generatorControllerCount >= globalElement.m_GameMaxDrop && globalElement.m_GameMaxDrop != -1))
                    {
                        element.m_isMaxCount = true;
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as GeneratorModel.UpdateSettings: returns the latest global entry whose
        /// m_turnToApply is at or before the current turn, or null if none is.
        /// </summary>
        private GlobalGeneratorSlotSettings FindSuitableGlobalGenerator()
        {
            GlobalGeneratorSlotSettings suitableSettings = null;
            for (int i = 0; i < GameControllerBase.GeneratorController.m_globalSettings.Count; ++i) {
                if (GameControllerBase.GeneratorController.m_globalSettings[i].m_turnToApply <= GameControllerBase.Instance.CurrentTurn) {
                    if (suitableSettings == null || (suitableSettings != null && suitableSettings.m_turnToApply < GameControllerBase.GeneratorController.m_globalSettings[i].m_turnToApply)) {
                        suitableSettings = GameControllerBase.GeneratorController.m_globalSettings[i];
                    }
                }
            }

            return suitableSettings;
        }
    }
}
