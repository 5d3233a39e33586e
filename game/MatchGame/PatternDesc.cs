/*
 * Defines the board shapes a match can form and the super element each shape rewards. Each shape
 * is a 5x5 boolean mask held by a PatternDesc, together with its cell count and its reward.
 * Several masks are written out once, and their other orientations come from chaining
 * Common.RotateMatrixClockwise. All PatternDesc instances live in static fields of
 * PatternsDescription and are gathered into m_Match3Patterns, so they are shared, mutable state.
 * PreparePatterns first restores every listed pattern's reward from its default. It then uses
 * Convert to set to None each reward whose type comes from a description that is not active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;

namespace MatchGame
{
    /// <summary>
    /// One match shape: a mask of required cells, the number of cells in it, and two rewards.
    /// m_defaultReward is fixed at construction. m_SuperSellReward is the reward currently in
    /// effect, which PatternsDescription.PreparePatterns can switch to None.
    /// </summary>
    public class PatternDesc
    {
        /// <summary>
        /// A true entry marks a cell that belongs to the shape. The constructor stores the array by
        /// reference, so a mask passed to two patterns is shared between them.
        /// </summary>
        public bool[,] m_Cells;
        /// <summary>
        /// Count of cells in the shape. In every pattern built in this file it equals the number of
        /// true entries in m_Cells: for example 3 for small_h, and 7 for the sphere_of_fire masks
        /// (a line of five plus two cells below its centre).
        /// </summary>
        public int arraySize;
        /// <summary>
        /// The constructor does not set this, so it starts at 0.
        /// </summary>
        public int m_priority;
        /// <summary>
        /// The reward in effect. Each PreparePatterns call resets it to m_defaultReward and may
        /// then clear it to None.
        /// </summary>
        public GameElementSuper.SuperElementType m_SuperSellReward;
        /// <summary>
        /// Nothing in this file writes this after construction, which is what lets PreparePatterns
        /// restore m_SuperSellReward from it.
        /// </summary>
        public GameElementSuper.SuperElementType m_defaultReward;

        public PatternDesc(int array, GameElementSuper.SuperElementType reward, bool[,] cells)
        {
            arraySize = array;
            m_Cells = cells;
            // Both rewards start out equal and only diverge after PreparePatterns clears the one
            // in effect.
            m_SuperSellReward = m_defaultReward = reward;
        }

        /// <summary>
        /// Collects super types only from descriptions whose m_IsActive is false; descriptions with
        /// m_IsActive true are skipped. A lightning bonus expands into both its _h and _v types, so
        /// one SmallLightning description yields two entries, and a bonus type with no case adds
        /// nothing. Duplicates are kept: two inactive FireRing descriptions give [FireRing,
        /// FireRing].
        /// </summary>
        public static GameElementSuper.SuperElementType[] Convert(GameObjectsFactory.TutorialGlobalSettingsDescription.TutorialBonusActivityDescription[] descriptions)
        {
            List<GameElementSuper.SuperElementType> types = new List<GameElementSuper.SuperElementType>();
            foreach (var desc in descriptions)
            {
                if(desc.m_IsActive)
                    continue;

                switch (desc.m_BonusType)
                {
                    case BonusActivityModel.BonusType.SmallLightning:
                        types.Add(GameElementSuper.SuperElementType.SmallLightning_h);
                        types.Add(GameElementSuper.SuperElementType.SmallLightning_v);
                        break;
                    case BonusActivityModel.BonusType.FireRing:
                        types.Add(GameElementSuper.SuperElementType.FireRing);
                        break;
                    case BonusActivityModel.BonusType.FireSpark:
                        types.Add(GameElementSuper.SuperElementType.FireSpark);
                        break;
                    case BonusActivityModel.BonusType.BigLightning:
                        types.Add(GameElementSuper.SuperElementType.BigLightning_h);
                        types.Add(GameElementSuper.SuperElementType.BigLightning_v);
                        break;
                    case BonusActivityModel.BonusType.FireSphere:
                        types.Add(GameElementSuper.SuperElementType.SphereOfFire);
                        break;
                }
            }

            return types.ToArray();
        }
    }

    /// <summary>
    /// Static catalogue of every pattern. Static field initializers run in the order they are
    /// written, so each rotated mask and each PatternDesc is declared after the fields it reads.
    /// Moving m_Match3Patterns above any pattern it lists, or a rotated mask above its source,
    /// would leave null entries.
    /// </summary>
    public class PatternsDescription
    {
        /// <summary>
        /// A plus shape of nine cells. It is not wrapped in a PatternDesc and is not part of
        /// m_Match3Patterns.
        /// </summary>
        public static bool[,] Standart = new bool[5, 5]
        {
            {false, false, true, false, false},
            {false, false, true, false, false},
            {true, true, true, true, true},
            {false, false, true, false, false},
            {false, false, true, false, false},
        };

        /// <summary>
        /// A run of three cells centred on the middle line.
        /// </summary>
        private static bool[,] smallMatrix_h = new bool[5, 5]
        {
            {false, false, false, false, false},
            {false, false, false, false, false},
            {false, true, true, true, false},
            {false, false, false, false, false},
            {false, false, false, false, false},
        };

        /// <summary>
        /// A run of three cells flush with the left edge of the middle line. The three rotations
        /// below give three more placements of a three-cell run.
        /// </summary>
        private static bool[,] smallMatrix_hLeft = new bool[5, 5]
        {
            {false, false, false, false, false},
            {false, false, false, false, false},
            {true, true, true, false, false},
            {false, false, false, false, false},
            {false, false, false, false, false},
        };

        /// <summary>
        /// smallMatrix_v is one rotation of the centred run. The vl fields form a chain in which
        /// each is built from the previous one, so vl270 is three rotations away from
        /// smallMatrix_hLeft.
        /// </summary>
        private static bool[,] smallMatrix_v = Common.RotateMatrixClockwise(smallMatrix_h);
        private static bool[,] smallMatrix_vl90 = Common.RotateMatrixClockwise(smallMatrix_hLeft);
        private static bool[,] smallMatrix_vl180 = Common.RotateMatrixClockwise(smallMatrix_vl90);
        private static bool[,] smallMatrix_vl270 = Common.RotateMatrixClockwise(smallMatrix_vl180);

        /// <summary>
        /// All six three-cell patterns carry the reward None, so their m_SuperSellReward is None
        /// both before and after PreparePatterns.
        /// </summary>
        public static PatternDesc small_h = new PatternDesc(3, GameElementSuper.SuperElementType.None, smallMatrix_h);

        public static PatternDesc small_v = new PatternDesc(3, GameElementSuper.SuperElementType.None, smallMatrix_v);

        public static PatternDesc small_hleft = new PatternDesc(3, GameElementSuper.SuperElementType.None, smallMatrix_hLeft);

        public static PatternDesc small_hleft90 = new PatternDesc(3, GameElementSuper.SuperElementType.None, smallMatrix_vl90);
        public static PatternDesc small_hleft180 = new PatternDesc(3, GameElementSuper.SuperElementType.None, smallMatrix_vl180);
        public static PatternDesc small_hleft270 = new PatternDesc(3, GameElementSuper.SuperElementType.None, smallMatrix_vl270);

        /// <summary>
        /// A run of four cells, flush with the left edge of the middle line.
        /// </summary>
        private static bool[,] small_lightningMatrix_g = new bool[5, 5]
        {
            {false, false, false, false, false},
            {false, false, false, false, false},
            {true, true, true, true, false},
            {false, false, false, false, false},
            {false, false, false, false, false},
        };

        /// <summary>
        /// Three successive rotations of the four-cell run, each built from the one before.
        /// </summary>
        private static bool[,] small_lightningMatrix_v = Common.RotateMatrixClockwise(small_lightningMatrix_g);
        private static bool[,] small_lightningMatrix_v180 = Common.RotateMatrixClockwise(small_lightningMatrix_v);
        private static bool[,] small_lightningMatrix_v270 = Common.RotateMatrixClockwise(small_lightningMatrix_v180);

        /// <summary>
        /// Rewards alternate along the rotation chain. The unrotated and twice-rotated masks give
        /// SmallLightning_h, and the once- and thrice-rotated masks give SmallLightning_v. Convert
        /// adds both types for one SmallLightning description, so all four patterns are cleared
        /// together.
        /// </summary>
        private static PatternDesc small_lightning_g = new PatternDesc(4, GameElementSuper.SuperElementType.SmallLightning_h, small_lightningMatrix_g);
        private static PatternDesc small_lightning_v = new PatternDesc(4, GameElementSuper.SuperElementType.SmallLightning_v, small_lightningMatrix_v);
        private static PatternDesc small_lightning_v180 = new PatternDesc(4, GameElementSuper.SuperElementType.SmallLightning_h, small_lightningMatrix_v180);
        private static PatternDesc small_lightning_v270 = new PatternDesc(4, GameElementSuper.SuperElementType.SmallLightning_v, small_lightningMatrix_v270);

        /// <summary>
        /// A T shape of five cells: three across the middle line, with a two-cell stem below its
        /// centre.
        /// </summary>
        private static bool[,] fire_ringMatrix_T = new bool[5, 5]
        {
            {false, false, false, false, false},
            {false, false, false, false, false},
            {false, true, true, true, false},
            {false, false, true, false, false},
            {false, false, true, false, false},
        };

        private static bool[,] fire_ringMatrix90_T = Common.RotateMatrixClockwise(fire_ringMatrix_T);
        private static bool[,] fire_ringMatrix180_T = Common.RotateMatrixClockwise(fire_ringMatrix90_T);
        private static bool[,] fire_ringMatrix270_T = Common.RotateMatrixClockwise(fire_ringMatrix180_T);

        /// <summary>
        /// All eight T and corner patterns reward FireRing, so a single inactive FireRing
        /// description clears every one of them.
        /// </summary>
        private static PatternDesc fire_ring_T = new PatternDesc(5, GameElementSuper.SuperElementType.FireRing, fire_ringMatrix_T);

        private static PatternDesc fire_ring90_T = new PatternDesc(5, GameElementSuper.SuperElementType.FireRing, fire_ringMatrix90_T);

        private static PatternDesc fire_ring180_T = new PatternDesc(5, GameElementSuper.SuperElementType.FireRing, fire_ringMatrix180_T);

        private static PatternDesc fire_ring270_T = new PatternDesc(5, GameElementSuper.SuperElementType.FireRing, fire_ringMatrix270_T);

        /// <summary>
        /// A corner shape of five cells: three running right from the centre and two below it,
        /// meeting at the centre cell.
        /// </summary>
        private static bool[,] fire_ringMatrix_G = new bool[5, 5]
        {
            {false, false, false, false, false},
            {false, false, false, false, false},
            {false, false, true, true, true},
            {false, false, true, false, false},
            {false, false, true, false, false},
        };

        private static bool[,] fire_ringMatrix90_G = Common.RotateMatrixClockwise(fire_ringMatrix_G);
        private static bool[,] fire_ringMatrix180_G = Common.RotateMatrixClockwise(fire_ringMatrix90_G);
        private static bool[,] fire_ringMatrix270_G = Common.RotateMatrixClockwise(fire_ringMatrix180_G);

        private static PatternDesc fire_ring_G = new PatternDesc(5, GameElementSuper.SuperElementType.FireRing, fire_ringMatrix_G);

        private static PatternDesc fire_ring90_G = new PatternDesc(5, GameElementSuper.SuperElementType.FireRing, fire_ringMatrix90_G);

        private static PatternDesc fire_ring180_G = new PatternDesc(5, GameElementSuper.SuperElementType.FireRing, fire_ringMatrix180_G);

        private static PatternDesc fire_ring270_G = new PatternDesc(5, GameElementSuper.SuperElementType.FireRing, fire_ringMatrix270_G);

        /// <summary>
        /// The full five-cell middle line. This mask maps to BigLightning_v, and its single
        /// rotation maps to BigLightning_h.
        /// </summary>
        private static bool[,] big_lightningMatrix_v = new bool[5, 5]
        {
            {false, false, false, false, false},
            {false, false, false, false, false},
            {true, true, true, true, true},
            {false, false, false, false, false},
            {false, false, false, false, false},
        };

        private static bool[,] big_lightningMatrix_h = Common.RotateMatrixClockwise(big_lightningMatrix_v);
        public static PatternDesc big_lightning_v = new PatternDesc(5, GameElementSuper.SuperElementType.BigLightning_v, big_lightningMatrix_v);
        private static PatternDesc big_lightning_h = new PatternDesc(5, GameElementSuper.SuperElementType.BigLightning_h, big_lightningMatrix_h);

        /// <summary>
        /// Six cells: a column of four running from the second line down to the bottom, plus a
        /// two-cell arm to the right of the centre.
        /// </summary>
        private static bool[,] fire_sparkMatrix_r = new bool[5, 5]
        {
            {false, false, false, false, false},
            {false, false, true, false, false},
            {false, false, true, true, true},
            {false, false, true, false, false},
            {false, false, true, false, false},
        };

        private static bool[,] fire_sparkMatrixMatrix90_r = Common.RotateMatrixClockwise(fire_sparkMatrix_r);
        private static bool[,] fire_sparkMatrixMatrix180_r = Common.RotateMatrixClockwise(fire_sparkMatrixMatrix90_r);
        private static bool[,] fire_sparkMatrixMatrix270_r = Common.RotateMatrixClockwise(fire_sparkMatrixMatrix180_r);

        /// <summary>
        /// arraySize is 6 for all eight spark patterns, which matches the column of four plus the
        /// arm of two.
        /// </summary>
        public static PatternDesc fire_spark0_r = new PatternDesc(6, GameElementSuper.SuperElementType.FireSpark, fire_sparkMatrix_r);

        public static PatternDesc fire_spark90_r = new PatternDesc(6, GameElementSuper.SuperElementType.FireSpark, fire_sparkMatrixMatrix90_r);

        public static PatternDesc fire_spark180_r = new PatternDesc(6, GameElementSuper.SuperElementType.FireSpark, fire_sparkMatrixMatrix180_r);

        public static PatternDesc fire_spark270_r = new PatternDesc(6, GameElementSuper.SuperElementType.FireSpark, fire_sparkMatrixMatrix270_r);

        /// <summary>
        /// The same six-cell form, but the column runs from the top line to the fourth. The arm
        /// therefore joins the column at its third cell rather than its second.
        /// </summary>
        private static bool[,] fire_sparkMatrix_l = new bool[5, 5]
        {
            {false, false, true, false, false},
            {false, false, true, false, false},
            {false, false, true, true, true},
            {false, false, true, false, false},
            {false, false, false, false, false},
        };

        private static bool[,] fire_sparkMatrixMatrix90_l = Common.RotateMatrixClockwise(fire_sparkMatrix_l);
        private static bool[,] fire_sparkMatrixMatrix180_l = Common.RotateMatrixClockwise(fire_sparkMatrixMatrix90_l);
        private static bool[,] fire_sparkMatrixMatrix270_l = Common.RotateMatrixClockwise(fire_sparkMatrixMatrix180_l);

        private static PatternDesc fire_spark0_l = new PatternDesc(6, GameElementSuper.SuperElementType.FireSpark, fire_sparkMatrix_l);

        private static PatternDesc fire_spark90_l = new PatternDesc(6, GameElementSuper.SuperElementType.FireSpark, fire_sparkMatrixMatrix90_l);

        private static PatternDesc fire_spark180_l = new PatternDesc(6, GameElementSuper.SuperElementType.FireSpark, fire_sparkMatrixMatrix180_l);

        private static PatternDesc fire_spark270_l = new PatternDesc(6, GameElementSuper.SuperElementType.FireSpark, fire_sparkMatrixMatrix270_l);

        /// <summary>
        /// Seven cells: the full middle line plus two cells below its centre.
        /// </summary>
        private static bool[,] sphere_of_fireMatrix = new bool[5, 5]
        {
            {false, false, false, false, false},
            {false, false, false, false, false},
            {true, true, true, true, true},
            {false, false, true, false, false},
            {false, false, true, false, false},
        };

        private static bool[,] sphere_of_fireMatrix90 = Common.RotateMatrixClockwise(sphere_of_fireMatrix);
        private static bool[,] sphere_of_fireMatrix180 = Common.RotateMatrixClockwise(sphere_of_fireMatrix90);
        private static bool[,] sphere_of_fireMatrix270 = Common.RotateMatrixClockwise(sphere_of_fireMatrix180);

        private static PatternDesc sphere_of_fire0 = new PatternDesc(7, GameElementSuper.SuperElementType.SphereOfFire, sphere_of_fireMatrix);

        private static PatternDesc sphere_of_fire90 = new PatternDesc(7, GameElementSuper.SuperElementType.SphereOfFire, sphere_of_fireMatrix90);

        private static PatternDesc sphere_of_fire180 = new PatternDesc(7, GameElementSuper.SuperElementType.SphereOfFire, sphere_of_fireMatrix180);

        private static PatternDesc sphere_of_fire270 = new PatternDesc(7, GameElementSuper.SuperElementType.SphereOfFire, sphere_of_fireMatrix270);



        /// <summary>
        /// The set that PreparePatterns updates. A PatternDesc left out of this array keeps its
        /// default reward whatever the descriptions say. The public fields such as small_h refer to
        /// these same instances, so they see the changes.
        /// </summary>
        public static PatternDesc[] m_Match3Patterns = new PatternDesc[]
        {
            small_h,
			small_v,
			small_hleft90,
			small_hleft180,
			small_hleft270,
			small_hleft,

		    small_lightning_v,
			small_lightning_g,
			small_lightning_v180,
		    small_lightning_v270,
			
            fire_ring_G,
			fire_ring90_G,
			fire_ring180_G,
		    fire_ring270_G,

            fire_ring_T, 
			fire_ring90_T,
			fire_ring180_T,
			fire_ring270_T,

			big_lightning_v,
			big_lightning_h,

			fire_spark0_r,
			fire_spark90_r,
			fire_spark180_r,
			fire_spark270_r,

			fire_spark0_l,
			fire_spark90_l,
			fire_spark180_l,
			fire_spark270_l,

			sphere_of_fire0,
			sphere_of_fire90,
			sphere_of_fire180,
			sphere_of_fire270,
        };

        /// <summary>
        /// Recomputes m_SuperSellReward for every listed pattern from scratch. For example, with
        /// one inactive BigLightning description, Convert returns [BigLightning_h, BigLightning_v].
        /// Both big_lightning patterns then get None, while the fire ring patterns keep FireRing.
        /// </summary>
        public static void PreparePatterns(GameObjectsFactory.TutorialGlobalSettingsDescription.TutorialBonusActivityDescription[] descriptions)
        {
            // The reset comes first so that a reward cleared by an earlier call is restored when
            // its description is now active.
            foreach (var patternDesc in m_Match3Patterns)
            {
                patternDesc.m_SuperSellReward = patternDesc.m_defaultReward;
            }
            var types = PatternDesc.Convert(descriptions);
            foreach (var elementSuperType in types)
            {
                foreach (var patternDesc in m_Match3Patterns)
                {
                    // The test compares against the reward in effect, which equals the default
                    // right after the reset. A pattern is therefore cleared by any listed type
                    // equal to its default.
                    if (patternDesc.m_SuperSellReward == elementSuperType)
                    {
                        patternDesc.m_SuperSellReward = GameElementSuper.SuperElementType.None;
                    }
                }
            }
        }
    }
}
