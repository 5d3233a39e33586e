/*
 * Builds the string keys used for the field statistics and for matching targets. Most overloads
 * format an enum type name and a variant as "Type_Variant", for example "Color6_Red" or
 * "MultilevelStone_Level2". Blockers use fixed prefixes such as "Box_" and "Ice_", and some
 * element types use their bare name. The two description overloads dispatch on a type field to
 * these overloads and return an empty string for types they do not handle, so keys built from
 * settings, targets and live elements line up when they describe the same thing.
 */
namespace MatchGame
{
    public static class GameFieldControllerStatsKeyGenerator
    {
        public static string GenerateKey(GameElementColor.Color color)
        {
            return string.Format("{0}_{1}", GameElementBase.ElementType.Color6, color);
        }

        public static string GenerateKey(GameElementMultilevelStone.StoneLevels level)
        {
            return string.Format("{0}_{1}", GameElementBase.ElementType.MultilevelStone, level);
        }

        /// <summary>
        /// The chip-moves level is not part of the key, so every level of one colour shares a key,
        /// the same one GenerateKey(GameElementChipMoves) gives for that colour.
        /// </summary>
        public static string GenerateKey(GameElementChipMoves.ChipMovesLevels chipMovesLevel, GameElementColor.Color color)
        {
            return string.Format("{0}_{1}", GameElementBase.ElementType.ChipMoves, color);
        }

        public static string GenerateKey(GameElementDiamond.DiamondLevels diamondLevel)
        {
            return string.Format("{0}_{1}", GameElementBase.ElementType.Diamond, diamondLevel);
        }

        public static string GenerateKey(GameElementSecretsBox secretsBox)
        {
            // The suffix is whatever GetColorForMatch returns, formatted as text.
            return string.Format("{0}_{1}", GameElementBase.ElementType.SecretsBox, secretsBox.GetColorForMatch());
        }

        public static string GenerateKey(GraniteModel.GraniteLevels graniteLevel)
        {
            return string.Format("{0}_{1}", GameElementBase.ElementType.Granite, graniteLevel);
        }

        public static string GenerateKey(GameElementCrowd.CrowdLevels level)
        {
            return string.Format("{0}_{1}", GameElementBase.ElementType.Crowd, level);
        }

        public static string GenerateKey(GameElementSuper.SuperElementType superElement)
        {
            return string.Format("{0}_{1}", GameElementBase.ElementType.Super, superElement);
        }

        public static string GenerateKey(GameElementChipMoves chipMovesModel)
        {
            return string.Format("{0}_{1}", GameElementBase.ElementType.ChipMoves, chipMovesModel.Color);
        }

        public static string GenerateKey(GameElementGift gift, int count)
        {
            // The gift object itself is formatted, followed by the count, with no element type
            // prefix.
            return string.Format("{0}_{1}", gift, count);
        }

        public static string GenerateKey(GameElementBase.ElementType elementType)
        {
            // Only the listed single-variant types have a bare-name key such as "Weight"; any
            // other type throws InvalidOperationException.
            switch (elementType)
            {
                case GameElementBase.ElementType.Balloon:
                case GameElementBase.ElementType.Weight:
                case GameElementBase.ElementType.StarBonus:
                case GameElementBase.ElementType.Lamp:
                case GameElementBase.ElementType.Stone:
                case GameElementBase.ElementType.MultilevelStone:
                case GameElementBase.ElementType.Granite:
                case GameElementBase.ElementType.Diamond:
                case GameElementBase.ElementType.Sand:
                case GameElementBase.ElementType.CrystalBall:
                case GameElementBase.ElementType.Gun:
                case GameElementBase.ElementType.PearlBank:
                case GameElementBase.ElementType.Bee:
                case GameElementBase.ElementType.Bear:
                case GameElementBase.ElementType.ChipMoves:
                case GameElementBase.ElementType.SandBank:
                case GameElementBase.ElementType.Flower:
                case GameElementBase.ElementType.Gift:
                case GameElementBase.ElementType.Crowd:
                    return string.Format("{0}", elementType);

                default:
                    throw new System.InvalidOperationException("Unable to generate key: wrong element type.");
            }
        }

        public static string GenerateKey(GameElementBase.ElementType type, GameElementColor.Color color)
        {
            return string.Format("{0}_{1}", type, color);
        }

        public static string GenerateKey(CarpetModel.CarpetLevels carpetLevel)
        {
            return string.Format("Carpet_{0}", carpetLevel);
        }

        public static string GenerateKey(BoxModel.BoxLevels boxLevel)
        {
            return string.Format("Box_{0}", boxLevel);
        }

        public static string GenerateKey(IceModel.IceLevels iceLevel)
        {
            return string.Format("Ice_{0}", iceLevel);
        }

        public static string GenerateKey(ChainModel.ChainLevels chainLevel)
        {
            return string.Format("Chain_{0}", chainLevel);
        }

        public static string GenerateKey(FenceModel.FenceType fenceType)
        {
            return string.Format("Fence_{0}", fenceType);
        }

        /// <summary>
        /// Uses the same "Ice_" prefix as the IceLevels overload, followed by the description's
        /// level.
        /// </summary>
        public static string GenerateKey(GameObjectsFactory.IceDescription iceDescr)
        {
            return string.Format("Ice_{0}", iceDescr.m_Level);
        }

        public static string GenerateKey(GeneratorSlotSettingsElement elementSettings)
        {
            // Stays empty for unhandled slot types, which are only logged as errors, so callers
            // get an empty key rather than an exception.
            string key = string.Empty;

            switch (elementSettings.m_type)
            {
                case GameElementBase.ElementType.Super:
                key = GenerateKey(elementSettings.m_SuperType);
                break;
                case GameElementBase.ElementType.Color6:
                key = GenerateKey(elementSettings.m_colour);
                break;
                
                case GameElementBase.ElementType.ChipMoves:
                key = GenerateKey(elementSettings.m_ChipLevel, elementSettings.m_colour);
                break;

                case GameElementBase.ElementType.MultilevelStone:
                key = GenerateKey(elementSettings.m_StoneLevel);
                break;

                case GameElementBase.ElementType.Flower:
                // Flowers are keyed by type and colour, for example "Flower_Red", unlike the bare
                // "Flower" key that targets use.
                key = GenerateKey(elementSettings.m_type, elementSettings.m_colour);
                break;
                
                case GameElementBase.ElementType.Stone:
                case GameElementBase.ElementType.Balloon:
                case GameElementBase.ElementType.Weight:
                case GameElementBase.ElementType.Lamp:
                case GameElementBase.ElementType.CrystalBall:
                case GameElementBase.ElementType.Bear:
                case GameElementBase.ElementType.SandBank:
                key = GenerateKey(elementSettings.m_type);
                break;

            
                case GameElementBase.ElementType.Box:
                // The slot's box level picks the key, for example "Box_Level1".
                key = GenerateKey(elementSettings.m_BoxLevel);
                break;
                
            
                default:
                UnityEngine.Debug.LogError("Can't init this key!! Check Generator slot settings for actual version");
                break;
            }

            return key;
        }

        public static string GenerateKey(GameObjectsFactory.TargetDescription descr)
        {
            string key = string.Empty;

            switch (descr.m_type)
            {
                // These targets use the bare type name, matching the bare-name element keys where
                // the names agree.
                case TargetBase.Type.Balloon:
                case TargetBase.Type.Stone:
                case TargetBase.Type.Weight:
                case TargetBase.Type.LightStar:
                case TargetBase.Type.Diamond:
                case TargetBase.Type.Sand:
                case TargetBase.Type.CrystalBall:
                case TargetBase.Type.PearlBank:
                case TargetBase.Type.Bear:
                case TargetBase.Type.Flower:
                    key = string.Format("{0}", descr.m_type);
                    break;
                case TargetBase.Type.Color6:
                    key = GenerateKey(descr.m_color);
                    break;
                case TargetBase.Type.Unicorn:
                    key = "Unicorn";
                    break;
                case TargetBase.Type.Box:
                    // Box, multilevel stone and carpet targets always point at the level-1 key,
                    // for example "Box_Level1" and "Carpet_Level1".
                    key = GenerateKey(BoxModel.BoxLevels.Level1);
                    break;
                case TargetBase.Type.MultilevelStone:
                    key = GenerateKey(GameElementMultilevelStone.StoneLevels.Level1);
                    break;
                case TargetBase.Type.Carpet:
                    key = GenerateKey(CarpetModel.CarpetLevels.Level1);
                    break;
                default:
                    // Unknown target types are only logged and give an empty key.
                    UnityEngine.Debug.Log(string.Format("I've got no type: {0}", descr.m_type));
                    break;
            }

            return key;
        }
    }
}
