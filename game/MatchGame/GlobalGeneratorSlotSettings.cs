using System;
using System.Collections.Generic;
using UnityEngine;


namespace MatchGame
{
    /// <summary>
    /// Turn-based drop override for generator slots, listing the elements that may fall in place of
    /// random ones.
    /// </summary>
    [Serializable]
    public class GlobalGeneratorSlotSettings
    {
        /// <summary>
        /// This settings will be applied for this turn
        /// </summary>
        [Tooltip("Game turn where this settings will be active")]
        public int m_turnToApply = 0;

        [Header("Elements")]
        /// <summary>
        /// Element that can drops on this level instead of random
        /// </summary>
        public List<GlobalGeneratorSlotSettingsElement> m_DropElements;

        /// <summary>
        /// Finds the entry in m_DropElements matching the given slot element. Stone, Balloon,
        /// Weight, MultilevelStone, SandBank and CrystalBall match on type alone; Color6, Flower
        /// and ChipMoves also need the same m_colour, and Super needs the same m_SuperType. Any
        /// other type never matches. The first match in list order wins.
        /// </summary>
        public bool HasElement(GeneratorSlotSettingsElement elementSettings, out GlobalGeneratorSlotSettingsElement globalElement)
        {
            // m_DropElements must be assigned; an empty list skips straight to the not-found
            // result.
            if (m_DropElements.Count != 0)
            {
                foreach (var element in m_DropElements)
                {
                    if (elementSettings.m_type == element.m_type)
                    {
                        switch (elementSettings.m_type)
                        {
                            case GameElementBase.ElementType.Stone:
                            case GameElementBase.ElementType.Balloon:
                            case GameElementBase.ElementType.Weight:
                            case GameElementBase.ElementType.MultilevelStone:
                            case GameElementBase.ElementType.SandBank:
                            case GameElementBase.ElementType.CrystalBall:
                                globalElement = element;
                                return true;

                            case GameElementBase.ElementType.Color6:
                                if (elementSettings.m_colour == element.m_colour)
                                {
                                    globalElement = element;
                                    return true;
                                }
                                // A colour mismatch falls through to the next list entry rather
                                // than failing, so a later entry of the same type can still match.
                                break;

                            case GameElementBase.ElementType.Flower:
                                if (elementSettings.m_colour == element.m_colour)
                                {
                                    globalElement = element;
                                    return true;
                                }
                                break;

                            case GameElementBase.ElementType.Super:
                                if (elementSettings.m_SuperType == element.m_SuperType)
                                {
                                    globalElement = element;
                                    return true;
                                }
                                break;

                            case GameElementBase.ElementType.ChipMoves:
                                if (elementSettings.m_colour == element.m_colour)
                                {
                                    globalElement = element;
                                    return true;
                                }
                                break;
                        }
                    }
                }
            }

            // The out value is null whenever false is returned.
            globalElement = null;
            return false;
        }
    }

    /// <summary>
    /// One droppable element and its spawn limits. Only the fields that HasElement compares take
    /// part in matching; m_Box and m_chipMovesLevel do not.
    /// </summary>
    [Serializable]
    public class GlobalGeneratorSlotSettingsElement
    {
        /// <summary>
        /// Type of element
        /// </summary>
        [Tooltip("Type of this element")]
        public GameElementBase.ElementType m_type;

        /// <summary>
        /// Color of element if element type is color
        /// </summary>
        [Tooltip("Type of colour, Only if element type is colour")]
        public GameElementColor.Color m_colour;

        /// <summary>
        /// Type of super element if element is super
        /// </summary>
        [Tooltip("Type of super element, Only if element type is super")]
        public GameElementSuper.SuperElementType m_SuperType;

        /// <summary>
        /// Type of box on element
        /// </summary>
        [Tooltip("Type of box, Only if element type is box")]
        public BoxModel.BoxLevels m_Box;

        /// <summary>
        /// Type of Chip moves on element
        /// </summary>
        [Tooltip("Type of Chip moves")]
        public GameElementChipMoves.ChipMovesLevels m_chipMovesLevel;

        /// <summary>
        /// The tooltips allow -1 for no limit, but the Range attribute keeps Inspector values
        /// between 1 and 50. The m_GameMaxDrop default of -1 stands only until the field is edited
        /// in the Inspector.
        /// </summary>
        [Header("Spawn factors for game colors")]

        /// <summary>
        /// Maximum amount of elements on this level - if 1 then element can be spawned only as one element on the board
        /// </summary>
        [Tooltip("Maximum amount of this element in board\n-1 means infinity")]
        [Range(1, 50)]
        public int m_Max = 1;

        /// <summary>
        /// Maximum amount of elements to spawn during the game - for example if 3 this element can falls only 3 times on the board
        /// </summary>
        [Tooltip("Maximum amount of this element to drop during the game\n-1 means infinity")]
        [Range(1, 50)]
        public int m_GameMaxDrop = -1;
    }
}
