/*
 * Produces colour elements and bears for cells whose content is chosen at random, both at level
 * load and on demand later. Colours are drawn by weight from RandomColorsSettings, and under a
 * match check a colour that would create a ready match is dropped and the draw is repeated. Cells
 * that may hold either a colour or a bear share a budget: InitBeforeLevelLoad sets the bear
 * maximum and the pool size from the registered cells, so registration has to come first. Each
 * GenerateRandomColorAndBearElement call uses up one pool entry. Init does nothing until
 * InitGlobalSettings has supplied a non-empty settings list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MatchGame
{
    public class RandomColorsController : MonoBehaviour
    {
        /// <summary>
        /// Pairs a cell with the description it was registered with; generation reads the row and
        /// column from the description.
        /// </summary>
        private struct RandomColorAndBearCellDescription
        {
            public CellView                            m_cell;
            public GameObjectsFactory.ElementDescription m_elementDescription;
        }

        /// <summary>
        /// Upper bound of bears for the level, set by InitBeforeLevelLoad.
        /// </summary>
        private int m_MaxRandomBearsCountOnLevel;

        /// <summary>
        /// Bears produced so far on this level.
        /// </summary>
        private int m_randomColorAndBearAlreadyGeneratedOnLevel;
        /// <summary>
        /// Colour-or-bear elements not yet generated; it drops by one on each draw and sets the
        /// range of the bear roll.
        /// </summary>
        private int m_randomColorAndBearInElements;
        private List<CellView>                      m_randomColors = new List<CellView>();
        /// <summary>
        /// Registered colour-or-bear cells whose stored type is not RandomColorAndBear; Init
        /// generates these.
        /// </summary>
        private List<RandomColorAndBearCellDescription> m_randomColorsAndBears       = new List<RandomColorAndBearCellDescription>();
        /// <summary>
        /// Registrations whose stored type is RandomColorAndBear; they count toward the pool but
        /// Init does not generate them. InitBeforeAddElement resets this list and Clear does not.
        /// </summary>
        private List<RandomColorAndBearCellDescription> m_posibleRandomColorsAndBears = new List<RandomColorAndBearCellDescription>();

        public List<GameObjectsFactory.RandomColorDescription> RandomColorsSettings { get; private set; }

        public int RandomColorElementsCount
        {
            get { return m_randomColors.Count; }
        }

        /// <summary>
        /// Sum of both registration lists.
        /// </summary>
        public int RandomColorAndBearElementsCount
        {
            get { return (m_randomColorsAndBears.Count + m_posibleRandomColorsAndBears.Count); }
        }

        public void AddRandomColor(CellView cell)
        {
            m_randomColors.Add(cell);
        }

        public void InitBeforeAddElement()
        {
            m_posibleRandomColorsAndBears = new List<RandomColorAndBearCellDescription>();
        }

        /// <summary>
        /// Puts a registration into one of the two lists according to the description's stored
        /// type.
        /// </summary>
        public void AddRandomColorAndBear(CellView cell, GameObjectsFactory.ElementDescription description)
        {
            var rdustruct = new RandomColorAndBearCellDescription();
            rdustruct.m_cell = cell;
            rdustruct.m_elementDescription = description;
            if (description.m_storedType != GameElementBase.ElementType.RandomColorAndBear)
            {
                m_randomColorsAndBears.Add(rdustruct);
            }
            else
            {
                m_posibleRandomColorsAndBears.Add(rdustruct);
            }
        }

        /// <summary>
        /// Copies the colour settings into a new list, so later removals never touch the caller's
        /// array. Null input yields an empty list, which makes Init return early.
        /// </summary>
        public void InitGlobalSettings(GameObjectsFactory.RandomColorDescription[] randomColorsSettings
            , GameObjectsFactory.RandomColorDescription[] randomColorAndBear)
        {
            if (randomColorsSettings != null)
            {
                RandomColorsSettings = new List<GameObjectsFactory.RandomColorDescription>(randomColorsSettings);              
            }
            else
            {
                RandomColorsSettings = new List<GameObjectsFactory.RandomColorDescription>(0);

            }
        }

        /// <summary>
        /// Resets the bear budget for a new level. The pool size is the sum of both registration
        /// lists at the moment of this call.
        /// </summary>
        public void InitBeforeLevelLoad(int maxRandomColorAndBearInConfig)
        {
            m_randomColorAndBearAlreadyGeneratedOnLevel = 0;
            m_MaxRandomBearsCountOnLevel = maxRandomColorAndBearInConfig;

            m_randomColorAndBearInElements = m_posibleRandomColorsAndBears.Count()
                                              + m_randomColorsAndBears.Count();
        }

        public void Init()
        {
            if (RandomColorsSettings == null)
            {
                return;
            }

            if (RandomColorsSettings.Count == 0)
            {
                return;
            }

            // Plain random colours are placed before the colour-or-bear cells, and both go through
            // the match check.
            InitRandomColorsOnLevel();
            InitRandomColorsAndBearOnLevel();
        }

        private void InitRandomColorsAndBearOnLevel()
        {
            var fieldController = GameControllerBase.GameFieldController;
            for (var i = 0; i < m_randomColorsAndBears.Count; i++)
            {
                var t = m_randomColorsAndBears[i].m_elementDescription;
                var cellView = fieldController.GetCellView(t.m_Row, t.m_Column);
                cellView.ElementView = GenerateRandomColorAndBearElement(t.m_Row, t.m_Column, true);
            }
        }

        private void InitRandomColorsOnLevel()
        {
            foreach (var cell in m_randomColors)
            {
                // A fresh copy for each cell, because a match-checked draw removes colours from
                // the list it is given.
                List<GameObjectsFactory.RandomColorDescription> tmp = new List<GameObjectsFactory.RandomColorDescription>(RandomColorsSettings);
                cell.ElementView = GenerateColor6Element(cell.CellModel.m_row, cell.CellModel.m_column, tmp, true);
            }
        }

        /// <summary>
        /// Draws from the shared settings without a match check, so the shared list is never
        /// modified.
        /// </summary>
        public GameElementBaseView GenerateRandomColorElement(int row, int column)
        {
            return GenerateColor6Element(row, column, RandomColorsSettings);
        }

        /// <summary>
        /// Once the number of bears generated exceeds the maximum, only colours are produced.
        /// Otherwise a bear is made when a draw from Rand.Logic.Next(0, pool - 1) falls below the
        /// number of bears still allowed, and the pool drops by one either way. For example, with
        /// maximum 3, one bear made and pool 6, the draw is compared with 2. A bear is placed into
        /// the cell here; a colour element is only returned.
        /// </summary>
        public GameElementBaseView GenerateRandomColorAndBearElement(int row, int column, bool checkmatch)
        {
            if (m_randomColorAndBearAlreadyGeneratedOnLevel > m_MaxRandomBearsCountOnLevel)
            {
                return GenerateColor6Element(row, column, new List<GameObjectsFactory.RandomColorDescription>(RandomColorsSettings), checkmatch);
            }

            var countOfBearLeftUntilMoveToconfigSetting = m_MaxRandomBearsCountOnLevel - m_randomColorAndBearAlreadyGeneratedOnLevel;
            var makeBear = Rand.Logic.Next(0, m_randomColorAndBearInElements - 1) < countOfBearLeftUntilMoveToconfigSetting;
            m_randomColorAndBearInElements--;

            if (makeBear)
            {
                m_randomColorAndBearAlreadyGeneratedOnLevel++;
                var cell = GameControllerBase.GameFieldController.GetCellView(row, column);
                return CreateBearInCell(cell);
            }
            else
            {
                return GenerateColor6Element(row, column, new List<GameObjectsFactory.RandomColorDescription>(RandomColorsSettings), checkmatch);
            }
        }

        /// <summary>
        /// Weighted pick: the weights are laid end to end and the random value selects the band
        /// that holds it. For example, weights 5, 3, 2 give a total of 10, and a value of 6 misses
        /// [0,5) and lands in [5,8), choosing the second colour. An empty list throws
        /// ArgumentException, which is how running out of colours under the match check surfaces.
        /// </summary>
        private GameElementBaseView GenerateColor6Element(int row, int column, IList<GameObjectsFactory.RandomColorDescription> settings, bool isCheckMatch = false)
        {
            if (settings.Count == 0)
            {
                throw new ArgumentException("RandomColorsController: We can not install any of the settings to avoid a ready match");
            }

            var maxWeight = settings.Sum(setting => setting.m_weight);
            var randomValue = Rand.Logic.Next(0, maxWeight);

            var lowBorder = 0;
            var higherBorder = settings[0].m_weight;

            for (int i = 0; i < settings.Count; i++)
            {
                if (randomValue >= lowBorder && randomValue < higherBorder)
                {
                    var element = GameControllerBase.GameObjectsFactory.CreateGameElement(new GameObjectsFactory.ElementDescription
                    {
                        m_Row = row,
                        m_Column = column,
                        m_type = GameElementBase.ElementType.Color6,
                        m_pos = GameControllerBase.GameObjectsFactory.FromCellPosToXYpos(row, column),
                        m_colour = settings[i].m_color
                    });

                    if (!isCheckMatch)
                    {
                        return element;
                    }

                    // Match check: the candidate is placed in the cell so Matcher.FindMatch can
                    // see it. If a match forms, that colour is removed from the list, the
                    // candidate is cleaned out of the cell and the draw repeats with the shorter
                    // list. Otherwise the previous element view is restored and the candidate is
                    // returned for the caller to assign.
                    var cell = GameControllerBase.GameFieldController.GetCellView(row, column);
                    var tmp = cell.ElementView;
                    cell.ElementView = element;

                    if (Matcher.FindMatch() != null)
                    {
                        settings.RemoveAt(i);
                        cell.ForceCleanElementInCell(true);
                        return GenerateColor6Element(row, column, settings, true);
                    }

                    cell.ElementView = tmp;
                    return element;
                }

                lowBorder += settings[i].m_weight;
                higherBorder += settings[i + 1].m_weight;
            }

            return null;
        }

        /// <summary>
        /// Creates a bear at the cell's position and assigns it to the cell before returning it.
        /// </summary>
        private GameElementBaseView CreateBearInCell(CellView cell)
        {
            var elementDescription = new GameObjectsFactory.ElementDescription
            {
                m_type = GameElementBase.ElementType.Bear,
                m_pos = GameControllerBase.GameObjectsFactory.FromCellPosToXYpos(cell.CellModel.m_row, cell.CellModel.m_column),
                m_Row = cell.CellModel.m_row,
                m_Column = cell.CellModel.m_column
            };
            return cell.ElementView = GameControllerBase.GameObjectsFactory.CreateGameElement(elementDescription);
        }

        /// <summary>
        /// Walks from the end down, swapping each position n with an index drawn by
        /// Rand.Logic.Next(0, n); a list of zero or one item stays unchanged.
        /// </summary>
        private static void Shuffle<T>(List<T> list)
        {
            if (list.Count == 0)
            {
                return;
            }

            var n = list.Count;
            while (n > 1)
            {
                n--;
                var k = Rand.Logic.Next(0, n);
                var value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        /// <summary>
        /// Destroys the registered plain random cells, then resets the lists, the settings and the
        /// bear budget. Because RandomColorsSettings becomes null, Init returns early until
        /// InitGlobalSettings runs again.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < m_randomColors.Count; i++)
            {
                UnityEngine.GameObject.Destroy(m_randomColors[i]);
            }

            m_randomColors.Clear();
            m_randomColorsAndBears.Clear();
            RandomColorsSettings = null;

            m_randomColorAndBearAlreadyGeneratedOnLevel = 0;
            m_MaxRandomBearsCountOnLevel = 0;
            m_randomColorAndBearInElements = 0;
        }
    }
}
