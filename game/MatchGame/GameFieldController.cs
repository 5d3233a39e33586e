/*
 * Builds and owns the match grid. LoadLevel looks for level JSON in persistent data, then
 * resources, then on disk. LoadFromJsonData parses it into a fixed 9 by 12 array of CellView
 * objects and hands generators, catchers, chains, fences, portals, ice, targets and transporters
 * to the matching controllers on GameControllerBase; AlignGameField then shifts the field
 * container to balance empty border rows and columns. Other code reads cells through the
 * bounds-checked getters or visits them in row-major order. StartShuffleField swaps elements
 * between random pairs of movable cells and queues animation tasks, and ClearLevel destroys the
 * views and drops the grid before the next load.
 */
namespace MatchGame
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Adapters;
    using static Rand;
    using UnityEngine;

    public class GameFieldController : MonoBehaviour
    {
        /// <summary>
        /// Copied from m_isFieldBuilt at the end of each successful load path; ClearLevel sets it
        /// back to false.
        /// </summary>
        private bool m_isLevelLoaded;
        /// <summary>
        /// Set to false at the start of LoadFromJsonData and to true only as its last step, so any
        /// early exit leaves it false.
        /// </summary>
        private bool m_isFieldBuilt;
        /// <summary>
        /// Grid indexed [row, column]; it is null after ClearLevel, so every reader needs a built
        /// level.
        /// </summary>
        private CellView[,] m_GameLevel;
        /// <summary>
        /// Catcher views per cell; entries stay null where the level has no catcher on that side.
        /// </summary>
        private CatcherView[,] m_TopCatchers;
        private CatcherView[,] m_BottomCatchers;

        private int m_rows;
        private int m_columns;
        /// <summary>
        /// Recreated on each JSON load and filled with element type names, the level description
        /// and a Carpet entry for each carpeted cell.
        /// </summary>
        public LevelElementsForPools ElementPool;

        /// <summary>
        /// Container position captured on the first alignment; every later shift is measured from
        /// it.
        /// </summary>
        private Vector2 m_GameFieldPosition = Vector2.zero;
        private bool m_IsStartingGameFieldPositionInited = false;
        private readonly GameFieldControllerStats m_GameFieldControllerStats = new GameFieldControllerStats();

        /// <summary>
        /// True only after a load path finished with the field built.
        /// </summary>
        public bool IsLevelLoaded { get { return this.m_isLevelLoaded; } }
        public GameFieldControllerStats Stats { get { return this.m_GameFieldControllerStats; } }

        public bool IsGameFieldWithoutColorElements
        {
            get
            {
                // True only when no cell holds a Color6 element; the scan stops at the first one
                // found.
                for (var i = 0; i < this.m_rows; ++i)
                {
                    for (var j = 0; j < this.m_columns; ++j)
                    {
                        if (Common.IsColor6InCell(this.m_GameLevel[i, j]))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
        }

        public void ShuffleField()
        {
            // The shuffle does not run here: StartShuffleField is passed to the no-combinations
            // dialog as its callback.
            DialogAdapter.ShowNoCombinationsDialog(LocalizationAdapter.GetString("match3.nomatch.message"), LocalizationAdapter.GetString("match3.nomatch.content"),
                this.StartShuffleField);
            return;
        }

        // ReSharper disable once InconsistentNaming
        private bool CanSwapCell(CellView cell)
        {
            // A cell takes part in a shuffle only if it is not a hole, holds an element, is not
            // under a blocker and its element allows shuffling; because the empty check comes
            // first, ElementView is read only for a cell that holds an element.
            if (cell.CellModel.IsHole())
            {
                return false;
            }

            if (cell.IsCellEmpty)
            {
                return false;
            }

            if (GameControllerBase.BlockerController.IsCellUnderBlocker(cell))
            {
                return false;
            }

            if (!cell.ElementView.ElementModel.CanShuffled())
            {
                return false;
            }

            return true;
        }

        private void StartShuffleField()
        {
            CellView cellFrom;
            CellView cellTo;

            // Swapping is locked before any element is moved.
            GameControllerBase.SwapElementsController.Lock();

            var row = 0;
            var column = 0;
            GameControllerBase.GameFieldController.GetLevelDimensions(ref row, ref column);

            var canSwapCells = new List<CellView>();
            var startingCells = new List<CellView>();
            var endingCells = new List<CellView>();

            // Candidates are collected in row-major order, and each cell's position in this list
            // later sets an animation delay.
            for (var i = 0; i < row; i++)
            {
                for (var j = 0; j < column; j++)
                {
                    var cell = this.GetCellView(i, j);
                    if (this.CanSwapCell(cell))
                    {
                        canSwapCells.Add(cell);
                    }
                }
            }

            // The list is split into a first half of starting cells and a second half of ending
            // cells; with an odd count the middle cell is left out and only animated in place. For
            // 7 candidates, maximumPairs is 3, indices 0 to 2 are starts, index 3 is the excess
            // cell and endIndex becomes 4, so ends come from indices 4 to 6.
            var maximumPairs = canSwapCells.Count / 2;
            var startIndex = 0;
            var endIndex = maximumPairs;
            CellView excessCell = null;
            if (canSwapCells.Count % 2 == 1)
            {
                excessCell = canSwapCells[maximumPairs];
                endIndex = maximumPairs + 1;
            }
            
            for (var i = 0; i < maximumPairs; i++)
            {
                // Redraws until the cell has not been chosen before, so every start is distinct.
                do
                {
                    cellFrom = canSwapCells[Logic.Next(startIndex, maximumPairs)];
                }
                while (startingCells.FindIndex(c => c.IsEqual(cellFrom)) != -1);
                startingCells.Add(cellFrom);
                
                // Ending cells are drawn the same way, starting at endIndex, which skips the
                // excess cell.
                do
                {
                    cellTo = canSwapCells[Logic.Next(endIndex, canSwapCells.Count)];
                }
                while (endingCells.FindIndex(c => c.IsEqual(cellTo)) != -1);
                endingCells.Add(cellTo);
            }

            // Pairs the i-th start with the ends in reverse draw order, swaps the two ElementView
            // references, then queues one ShuffleElementTask for each cell.
            for (var i = 0; i < maximumPairs; i++)
            {
                cellFrom = startingCells[i];
                cellTo = endingCells[maximumPairs - 1 - i];
                // Positions in canSwapCells set the stagger: each cell's task waits 0.01 times its
                // partner's index, so a partner at index 5 gives a delay of 0.05.
                var indexFrom = canSwapCells.FindIndex(c => c.IsEqual(cellFrom));
                var indexTo = canSwapCells.FindIndex(c => c.IsEqual(cellTo));

                var swap = cellFrom.ElementView;
                cellFrom.ElementView = cellTo.ElementView;
                cellTo.ElementView = swap;
                var delay = 0.01f;

                GameControllerBase.TaskManager.AddTask(
                    new ShuffleElementTask(
                        cellTo,
                        cellTo.gameObject.transform.localPosition,
                        null,
                        null,
                        delay * indexFrom));

                GameControllerBase.TaskManager.AddTask(
                    new ShuffleElementTask(
                        cellFrom,
                        cellFrom.gameObject.transform.localPosition,
                        null,
                        null,
                        delay * indexTo));
            }

            // The unpaired cell keeps its element and gets a task with delay 0.01 times
            // maximumPairs, which is its own index.
            if (excessCell != null)
            {
                GameControllerBase.TaskManager.AddTask(
                    new ShuffleElementTask(
                        excessCell,
                        excessCell.gameObject.transform.localPosition,
                        null,
                        null,
                        0.01f * maximumPairs));
            }
            
            // Runs the queued tasks, with StartFallElements passed as the callback.
            GameControllerBase.TaskManager.ProcessTask(MatchLogic.Instance.StartFallElements);
        }
        
        public CellBase GetCellModel(int row, int column)
        {
            // Out-of-range indices log an error and return null; in range, the stored cell view's
            // model is returned.
            if (!this.IsDimencionsNoOutOfRange(row, column))
            {
                Debug.LogError("GameFieldController: given level dimensions is out of range");
                return null;
            }

            return this.m_GameLevel[row, column].CellModel;
        }

        public CellView GetCellView(int row, int column)
        {
            // Unlike GetCellModel, indices outside the grid return null without logging.
            if (!this.IsDimencionsNoOutOfRange(row, column))
            {
                return null;
            }

            return this.m_GameLevel[row, column];
        }

        public void CreatePassageAcrossField( Action<CellView, int, int> onSelectCell )
        {
            // Visits every cell row by row, holes included, passing the cell together with its row
            // and column.
            for (int row = 0; row < this.m_rows; row++)
            {
                for (int column = 0; column < this.m_columns; column++)
                {
                    onSelectCell.Invoke( this.GetCellView( row, column ), row, column );
                }
            }
        }

        public GameElementBaseView GetCellElementViewBase(int row, int column)
        {
            // Applies the same bounds check and error log as GetCellModel, then returns whatever
            // ElementView the cell holds.
            if (!this.IsDimencionsNoOutOfRange(row, column))
            {
                Debug.LogError("GameFieldController: given level dimensions is out of range");
                return null;
            }

            return this.m_GameLevel[row, column].ElementView;
        }

        
        public List<GameElementBaseView> GetElementsForFlySuns()
        {
            // Collects possible fly-sun targets, skipping holes, empty cells, elements whose model
            // refuses a fly sun and elements that are already highlighted.
            var result = new List<GameElementBaseView>();

            for (int row = 0; row < this.m_rows; row++)
            {
                for (int column = 0; column < this.m_columns; column++)
                {
                    var cell = this.GetCellView(row, column);
                    if (cell.CellModel.IsHole())
                    {
                        continue;
                    }
                    
                    if (cell.IsCellEmpty)
                    {
                        continue;
                    }

                    if (!cell.ElementView.ElementModel.CanFlySunToElement())
                    {
                        continue;
                    }

                    if (cell.ElementView.IsHighlighted)
                    {
                        continue;
                    }

                    result.Add(cell.ElementView);
                }
            }

            return result;
        }

        public int GetGameCellsCount()
        {
            // Counts the non-hole cells across the whole array; m_GameLevel must not be null, as
            // it is after ClearLevel.
            var result = 0;
            foreach (var cell in this.m_GameLevel)
            {
                if (!cell.CellModel.IsHole())
                {
                    result++;
                }
            }

            return result;
        }

        public void GetLevelDimensions(ref int rows, ref int columns)
        {
            // Writes the current dimensions into the caller's variables; after a JSON load these
            // are 9 and 12.
            rows = this.m_rows;
            columns = this.m_columns;
        }

        public void ClearLevel()
        {
            // Resets stats and the loaded flag, destroys every child of the cell, game-object and
            // carpet roots, then drops the grid; m_isFieldBuilt, the catcher arrays and
            // ElementPool keep their values.
            this.m_GameFieldControllerStats.ClearStat();
            this.m_isLevelLoaded = false;
            // Children are gathered into a list first and destroyed afterwards, instead of during
            // the transform enumeration.
            var childs = new List<GameObject>();
            foreach (Transform child in UiController.Instance.m_cellViewRoot.transform)
            {
                childs.Add(child.gameObject);
            }

            childs.ForEach(child => Destroy(child));

            childs = new List<GameObject>();
            foreach (Transform child in UiController.Instance.m_GameObjectsView.transform)
            {
                childs.Add(child.gameObject);
            }

            childs.ForEach(child => Destroy(child));

            childs = new List<GameObject>();
            foreach (Transform child in UiController.Instance.m_CarpetsView.transform)
            {
                childs.Add(child.gameObject);
            }

            childs.ForEach(child => Destroy(child));

            this.m_GameLevel = null;
        }

        public void LoadLevel(string filename)
        {
            // While a replay is being recorded, each load draws a fresh seed for Logic from Rand.
            if (MonoSingleton<ReplayManager>.Instance.IsRecording)
            {
                Logic.seed = Rand.Range(1, int.MaxValue);
            }

            string path;
            // With an empty name the lookup order is the path stored under last_saved_level in
            // PlayerPrefs, then temporaryJson.json in persistent data.
            if (string.IsNullOrEmpty(filename))
            {
                Debug.Log("Try load level as file in PlayerPrefs");
                path = PlayerPrefs.GetString("last_saved_level");
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    Debug.Log($"Loaded level from PlayerPrefs: {path}");
                    this.LoadFromFile(path);
                    // A load counts only if the JSON built the field, so a bad file leaves
                    // IsLevelLoaded false.
                    this.m_isLevelLoaded = this.m_isFieldBuilt;
                    return;
                }

                Debug.Log("Try load level as file as 'temporaryJson.json'");
                path = Application.persistentDataPath + "/temporaryJson.json";
                if (File.Exists(path))
                {
                    Debug.Log($"Loaded level from 'temporaryJson.json': {path}");
                    this.LoadFromFile(path);
                }
            }
            else
            {
                // With a name the lookup order is
                // persistentDataPath/ab_testing_LEVELs/<name>.json, then the level config from
                // resources, then the name used as a plain file path.
                var path1 = Path.Combine(Application.persistentDataPath, "ab_testing_LEVELs");
                path1 = Path.Combine(path1, $"{filename}.json");

                if (File.Exists(path1))
                {
                    this.LoadFromFile(path1);
                    this.m_isLevelLoaded = this.m_isFieldBuilt;
                    return;
                }

                Debug.Log("Try load level as json in resources");
                path = $"Match3Levels/{filename}";

                // The level ID is set from the resource path before the config is fetched, so a
                // name like pack/level3 gives the ID level3.
                GameControllerBase.Instance.m_levelID = Path.GetFileName(path);
                var file = ResourceLoadHelper.GetInstance().LoadMatchLevelsConfig(filename);
                if (file != null)
                {
                    TestAdapter.OnLevelLoad(path);
                    Debug.Log($"Loaded level from level settings: '{path}'");
                    this.LoadFromJsonData(file.text);
                    this.m_isLevelLoaded = this.m_isFieldBuilt;
                    return;
                }

                Debug.Log("Try load level as file in filesystem");
                if (File.Exists(filename))
                {
                    Debug.Log($"Loaded level from file in filesystem: {filename}");
                    this.LoadFromFile(filename);
                    this.m_isLevelLoaded = this.m_isFieldBuilt;
                    return;
                }
            }

            // Every branch that did not return early ends here with an error log.
            Debug.LogError($"can't find level with name '{filename}'");
        }

        private void LoadFromFile(string filePath)
        {
            // Notifies the test adapter, sets the level ID to the bare file name and parses the
            // whole file as JSON.
            TestAdapter.OnLevelLoad(filePath);
            GameControllerBase.Instance.m_levelID = Path.GetFileName(filePath);
            var json = File.ReadAllText(filePath);
            this.LoadFromJsonData(json);
        }

        private void LoadFromJsonData(string json)
        {
            GameObjectsFactory.GameFieldDescription descr;
            // Cleared first, so every early return below leaves the field marked unbuilt.
            this.m_isFieldBuilt = false;
            try
            {
                // JsonUtility parse errors are caught and logged, and the method returns with the
                // previous grid untouched.
                descr = JsonUtility.FromJson<GameObjectsFactory.GameFieldDescription>(json);
            }
            catch ( Exception )
            {
                Debug.LogError("Bad file format");
                return;
            }
            // The grid size is fixed at 9 rows by 12 columns and is not read from the JSON;
            // DeleteAllVisualStates uses the same numbers.
            this.m_columns = 12;
            this.m_rows = 9;
            this.ElementPool = new LevelElementsForPools();
            
            // The four required sections must all be present. Otherwise nothing is built and
            // m_isFieldBuilt stays false, although the dimensions and ElementPool were already
            // reset.
            if (descr != null && descr.m_Cells != null && descr.m_Elements != null && descr.m_Generators != null && descr.m_GlobalGeneratorsSettings != null)
            {
                // The validity check reports problems through this callback, which shows an error
                // dialog whose action loads the start scene; building continues once the call
                // returns.
                RulesValidityAdapter.IsLevelValidity(descr, (title, content) =>
                {
                    DialogAdapter.ShowErrorDialog(title, content, GameStatusController.LoadStartScene);
                });

                GameControllerBase.RandomElementController.Init(descr.m_RandomElements);

                GameControllerBase.RandomColorsController.InitGlobalSettings(descr.m_RandomColors, descr.m_RandomColorsAndBear);

                var factory = GameControllerBase.GameObjectsFactory;
                factory.PrepareColorPrefabs();

                this.m_GameLevel = new CellView[this.m_rows, this.m_columns];
                GameControllerBase.Instance.StepsToCreateBonuses = descr.m_levelSettings._introBonuses;
                var randomColorsCtrl = GameControllerBase.RandomColorsController;
                randomColorsCtrl.InitBeforeAddElement();
                // First pass, run before any cell is created: it registers RandomColorAndBear
                // entries, by type or stored type, so InitBeforeLevelLoad sees all of them
                // together with the bear count. Cell index i maps row-major, so with 12 columns i
                // = 25 gives row 2, column 1.
                for (var i = 0; i < descr.m_Cells.Length; i++)
                {
                    var row = i / this.m_columns;
                    var column = i % this.m_columns;

                    var elementDescr = descr.m_Elements[i];
                    elementDescr.m_pos = factory.FromCellPosToXYpos(elementDescr.m_Row, elementDescr.m_Column);

                    if (    elementDescr.m_type == GameElementBase.ElementType.RandomColorAndBear
                        ||  elementDescr.m_storedType == GameElementBase.ElementType.RandomColorAndBear)
                    {
                        randomColorsCtrl.AddRandomColorAndBear(this.m_GameLevel[row, column], elementDescr);
                    }
                }

                randomColorsCtrl.InitBeforeLevelLoad(descr.m_levelSettings.m_BearCount);

                // The second pass creates every cell and its element, using the same index
                // mapping.
                for (var i = 0; i < descr.m_Cells.Length; i++)
                {
                    var row = i / this.m_columns;
                    var column = i % this.m_columns;

                    this.m_GameLevel[row, column] = factory.CreateCell(descr.m_Cells[i]);

                    var element = descr.m_Elements[i];
                    // ElementPool receives the element's type name, the description and a Carpet
                    // entry when the new cell has a carpet.
                    this.ElementPool.Add(descr.m_Elements[i].m_type.ToString());
                    this.ElementPool.Add(descr);
                    if (this.m_GameLevel[row, column].IsCellHasCarpet())
                    {
                        this.ElementPool.Add("Carpet");

                    }
                    element.m_pos = factory.FromCellPosToXYpos(element.m_Row, element.m_Column);
                    // RandomColor cells are only registered with the colors controller and get no
                    // element here; RandomColorAndBear cells were handled in the first pass and
                    // are skipped.
                    if (element.m_type == GameElementBase.ElementType.RandomColor)
                    {
                        GameControllerBase.RandomColorsController.AddRandomColor(this.m_GameLevel[row, column]);

                    }
                    else if (element.m_type == GameElementBase.ElementType.RandomColorAndBear)
                    {
                        continue;
                    }
                    else
                    {
                        // A RandomElement placeholder is replaced by a description from
                        // RandomElementController that keeps the placeholder's row, column and
                        // position.
                        if (element.m_type == GameElementBase.ElementType.RandomElement)
                        {
                            var elementDescr = GameControllerBase.RandomElementController.GetRandomDescription;
                            elementDescr.m_Column = element.m_Column;
                            elementDescr.m_Row = element.m_Row;
                            elementDescr.m_pos = element.m_pos;
                            element = elementDescr;
                        }

                        // The element goes to the cell named by its own m_Row and m_Column, not
                        // the loop's row and column; if the factory returns null, that cell gets
                        // no element.
                        var gameElement = factory.CreateGameElement(element);
                        if (gameElement != null)
                        {
                            this.m_GameLevel[element.m_Row, element.m_Column].ElementView = gameElement;
                        }
                    }
                }



                var generatorController = GameControllerBase.GeneratorController;
                // Old generator slots are cleared before this level's slots are added, and the
                // global settings are copied into a new list.
                generatorController.Generators?.Clear();

                foreach (var generator in descr.m_Generators)
                {
                    generatorController.AddSlot(factory.CreateGeneratorSlot(generator));
                }

                generatorController.m_globalSettings =
                    new List<GlobalGeneratorSlotSettings>(descr.m_GlobalGeneratorsSettings);

                // The catcher arrays are recreated on each load. m_Catchers is read row-major like
                // the cells, so it needs at least 108 entries. A cell may get both a top and a
                // bottom catcher, each a separate view made from the same description and
                // registered with CatchersController.
                this.m_TopCatchers = new CatcherView[this.m_rows, this.m_columns];
                this.m_BottomCatchers = new CatcherView[this.m_rows, this.m_columns];
                
                if (descr.m_Catchers != null)
                {
                    for (var rowIndex = 0; rowIndex < this.m_rows; rowIndex++)
                    {
                        for (var columnIndex = 0; columnIndex < this.m_columns; columnIndex++)
                        {
                            var catcherDescription = descr.m_Catchers[rowIndex * this.m_columns + columnIndex];
                            if (catcherDescription.m_HasTopCatcher)
                            {
                                var catchView = factory.CreateCatcher(catcherDescription);
                                this.m_TopCatchers[rowIndex, columnIndex] = catchView;
                                GameControllerBase.CatchersController.AddCatcher(catchView);
                            }

                            if (catcherDescription.m_HasBottomCatcher)
                            {
                                var catchView = factory.CreateCatcher(catcherDescription);
                                this.m_BottomCatchers[rowIndex, columnIndex] = catchView;
                                GameControllerBase.CatchersController.AddCatcher(catchView);
                            }
                        }
                    }
                }

                if (descr.m_Chains != null)
                {
                    foreach (var description in descr.m_Chains)
                    {
                        GameControllerBase.BlockerController.ChainController.AddChainDescription(description);
                    }
                }

                if (descr.m_Fences != null)
                {
                    foreach (var description in descr.m_Fences)
                    {
                        GameControllerBase.FenceController.AddFenceDescription(description);
                    }
                }
                
                //  Portals
                if (descr.m_Portals != null)
                {
                    // Each portal description yields two views from one local copy: first flagged
                    // as entry, then as exit, and they are registered in that order.
                    foreach (var entryPortalDescr in descr.m_Portals)
                    {
                            GameObjectsFactory.PortalDescription entryPortal = entryPortalDescr;
                            entryPortal.m_IsEntry = true;
                            entryPortal.m_IsExit = false;
                            PortalView entryportal = factory.CreatePortal(entryPortal);
                            GameControllerBase.PortalsController.AddEntryPortal(entryportal);

                            entryPortal.m_IsEntry = false;
                            entryPortal.m_IsExit = true;
                            PortalView exitPortal = factory.CreatePortal(entryPortal);
                            GameControllerBase.PortalsController.AddExitPortal(exitPortal);
                        }
                }

                GameControllerBase.TutorialController.Prepare(descr.m_Tutorial);

                // Target setup runs only when targets exist. The turn limit is applied only to
                // TurnsLimit levels with a positive count, and m_IndexOfTier selects the star
                // energy from GameConfig.m_BonusStarTiers.
                if (descr.m_levelSettings.m_targets != null)
                {
                    if (descr.m_levelSettings.m_Type == GameObjectsFactory.LevelSettingsDescription.LevelType.TurnsLimit && descr.m_levelSettings.m_Turns > 0)
                    {
                        GameControllerBase.Instance.SetupLevelTurns(descr.m_levelSettings.m_Turns);
                    }

                    GameControllerBase.TargetController.InitializeController(descr.m_levelSettings.m_targets);
                    GameControllerBase.StarBonusController.IsPlaceStarNearTarget = descr.m_levelSettings.m_IsPlaceStarNearTarget;
                    GameControllerBase.StarBonusController.BonusStarEnergy =
                        GameConfig.m_BonusStarTiers[descr.m_levelSettings.m_IndexOfTier];
                    GameControllerBase.LampsController.SetLightStars(descr.m_levelSettings.m_LightStarsCount);
                    GameControllerBase.IntroductoryBonusesController.SetMostEffectiveBonus(
                        descr.m_levelSettings.m_MostEffectiveIntroBonus);
                }

                // Ice descriptions are only queued here; IceController.Init creates their views
                // later.
                if (descr.m_Ice != null)
                {
                    foreach (var iceDescr in descr.m_Ice)
                    {
                        GameControllerBase.IceController.AddDescription(iceDescr);
                    }
                }

                GameControllerBase.TransporterController.Init(descr.m_Conveyors, descr.m_WaterLilies);

                // Alignment needs the finished grid because it checks which border rows and
                // columns are all holes; the field is marked built only after it.
                this.AlignGameField();
                this.m_isFieldBuilt = true;
            }
        }

        private void LoadDefaultEmpty()
        {
            // Builds a fixed 4 by 6 layout of holes, stones and colored elements without reading
            // any file; it sets the dimensions and grid but neither the loaded nor the built flag.
            this.m_rows = 4;
            this.m_columns = 6;

            this.m_GameLevel = new CellView[this.m_rows, this.m_columns];

            this.m_GameLevel[0, 0] = this.CreateHoleGameElement(0, 0);
            this.m_GameLevel[0, 1] = this.CreateColorElementGameObject(0, 1, GameElementColor.Color.Red);
            this.m_GameLevel[0, 2] = this.CreateColorElementGameObject(0, 2, GameElementColor.Color.White);
            this.m_GameLevel[0, 3] = this.CreateStoneGameElement(0, 3);
            this.m_GameLevel[0, 4] = this.CreateColorElementGameObject(0, 4, GameElementColor.Color.Red);
            this.m_GameLevel[0, 5] = this.CreateColorElementGameObject(0, 5, GameElementColor.Color.Black);

            this.m_GameLevel[1, 0] = this.CreateColorElementGameObject(1, 0, GameElementColor.Color.Red);
            this.m_GameLevel[1, 1] = this.CreateColorElementGameObject(1, 1, GameElementColor.Color.Green);
            this.m_GameLevel[1, 2] = this.CreateColorElementGameObject(1, 2, GameElementColor.Color.Red);
            this.m_GameLevel[1, 3] = this.CreateColorElementGameObject(1, 3, GameElementColor.Color.Blue);
            this.m_GameLevel[1, 4] = this.CreateColorElementGameObject(1, 4, GameElementColor.Color.Yellow);
            this.m_GameLevel[1, 5] = this.CreateColorElementGameObject(1, 5, GameElementColor.Color.Red);

            this.m_GameLevel[2, 0] = this.CreateColorElementGameObject(2, 0, GameElementColor.Color.White);
            this.m_GameLevel[2, 1] = this.CreateColorElementGameObject(2, 1, GameElementColor.Color.Blue);
            this.m_GameLevel[2, 2] = this.CreateColorElementGameObject(2, 2, GameElementColor.Color.Yellow);
            this.m_GameLevel[2, 3] = this.CreateStoneGameElement(2, 3);
            this.m_GameLevel[2, 4] = this.CreateColorElementGameObject(2, 4, GameElementColor.Color.Blue);
            this.m_GameLevel[2, 5] = this.CreateHoleGameElement(2, 5);

            this.m_GameLevel[3, 0] = this.CreateStoneGameElement(3, 0);
            this.m_GameLevel[3, 1] = this.CreateColorElementGameObject(3, 1, GameElementColor.Color.Blue);
            this.m_GameLevel[3, 2] = this.CreateColorElementGameObject(3, 2, GameElementColor.Color.Yellow);
            this.m_GameLevel[3, 3] = this.CreateColorElementGameObject(3, 3, GameElementColor.Color.Green);
            this.m_GameLevel[3, 4] = this.CreateColorElementGameObject(3, 4, GameElementColor.Color.Black);
            this.m_GameLevel[3, 5] = this.CreateHoleGameElement(3, 5);
        }

        private bool IsDimencionsNoOutOfRange(int r, int c)
        {
            // True when both indices lie inside the current grid.
            return (r >= 0 && r < this.m_rows) && (c >= 0 && c < this.m_columns);
        }

        private CellView CreateHoleGameElement(int row, int column)
        {
            // A hole cell, created with no element.
            var cellDescr = new GameObjectsFactory.CellDescription
            {
                m_column = column,
                m_row = row,
                m_type = CellBase.CellType.Hole,
                m_namePrefix = "Hole"
            };

            var cell = GameControllerBase.GameObjectsFactory.CreateCell(cellDescr);

            return cell;
        }

        private CellView CreateColorElementGameObject(int row, int column, GameElementColor.Color colour)
        {
            // A Fill cell holding a Color6 element of the given colour, placed by the factory's
            // cell-to-XY mapping.
            var cellDescr = new GameObjectsFactory.CellDescription
            {
                m_column = column,
                m_row = row,
                m_type = CellBase.CellType.Fill,
                m_namePrefix = "Colour"
            };

            //setting cell
            var cell = GameControllerBase.GameObjectsFactory.CreateCell(cellDescr);

            //setting element
            var elementDescr = new GameObjectsFactory.ElementDescription
            {
                m_type = GameElementBase.ElementType.Color6,
                m_colour = colour,
                m_Column = column,
                m_Row = row,
                m_pos = GameControllerBase.GameObjectsFactory.FromCellPosToXYpos(row, column),
            };

            var element = GameControllerBase.GameObjectsFactory.CreateGameElement(elementDescr);

            cell.ElementView = element;
            return cell;
        }

        private CellView CreateStoneGameElement(int row, int column)
        {
            // Same as the color helper but with a Stone element; the cell's name prefix is also
            // Colour.
            var cellDescr = new GameObjectsFactory.CellDescription
            {
                m_column = column,
                m_row = row,
                m_type = CellBase.CellType.Fill,
                m_namePrefix = "Colour"
            };

            //setting cell
            var cell = GameControllerBase.GameObjectsFactory.CreateCell(cellDescr);

            //setting element
            var elementDescr = new GameObjectsFactory.ElementDescription
            {
                m_type = GameElementBase.ElementType.Stone,
                m_Column = column,
                m_Row = row,
                m_pos = GameControllerBase.GameObjectsFactory.FromCellPosToXYpos(row, column),
            };

            var element = GameControllerBase.GameObjectsFactory.CreateGameElement(elementDescr);

            cell.ElementView = element;
            return cell;
        }

        public bool IsColumnHole(int column)
        {
            // A column index at or past the width counts as not a hole; otherwise the column is a
            // hole only if every row's cell is one.
            if (column >= this.m_columns)
            {
                return false;
            }

            for (var i = 0; i < this.m_rows; ++i)
            {
                if (!this.m_GameLevel[i, column].CellModel.IsHole())
                {
                    return false;
                }
            }
            return true;
        }

        // ReSharper disable once InconsistentNaming
        private int GetLeftColumnHoles()
        {
            // Counts consecutive all-hole columns starting at column 0 and stops at the first
            // column with a non-hole cell.
            var result = 0;
            for (var i = 0; i < this.m_columns; i++)
            {
                if (IsColumnHole(i))
                {
                    result++;
                }
                else
                {
                    break;
                }
            }
            return result;
        }

        // ReSharper disable once InconsistentNaming
        private int GetRightColumnHoles()
        {
            // The same count, taken from the last column leftward.
            var result = 0;
            for (var i = this.m_columns - 1; i >= 0; i--)
            {
                if (IsColumnHole(i))
                {
                    result++;
                }
                else
                {
                    break;
                }
            }
            return result;
        }

        public bool IsRowHole(int row)
        {
            // A row index at or past the height counts as not a hole; otherwise every cell in the
            // row must be one.
            if (row >= this.m_rows)
            {
                return false;
            }

            for (var i = 0; i < this.m_columns; ++i)
            {
                if (!this.m_GameLevel[row, i].CellModel.IsHole())
                {
                    return false;
                }
            }
            return true;
        }

        // ReSharper disable once InconsistentNaming
        private int GetTopRowHoles()
        {
            // Counts from the highest row index down, so top here means the last rows of the
            // array.
            var result = 0;
            for (var i = this.m_rows - 1; i >= 0; i--)
            {
                if (IsRowHole(i))
                {
                    result++;
                }
                else
                {
                    break;
                }
            }
            return result;
        }

        // ReSharper disable once InconsistentNaming
        private int GetBottomRowHoles()
        {
            // Counts from row 0 upward.
            var result = 0;
            for (var i = 0; i < this.m_rows; i++)
            {
                if (IsRowHole(i))
                {
                    result++;
                }
                else
                {
                    break;
                }
            }
            return result;
        }

        public void DeleteAllVisualStates()
        {
            // Uses the fixed 9 by 12 size instead of m_rows and m_columns, matching grids built
            // from JSON.
            for (var i = 0; i < 9; ++i)
            {
                for (var j = 0; j < 12; ++j)
                {
                    this.m_GameLevel[i, j].VisualStates.Clear();
                }
            }
        }

        private void AlignGameField()
        {
            // The shift is half the difference between empty border columns or rows, times 76.
            // With 2 empty columns on the right and none on the left, xAligner is 2 and the
            // container moves by 76 in x; equal counts on both sides give no shift.
            var xAligner = this.GetRightColumnHoles() - this.GetLeftColumnHoles();
            var xPosition = (xAligner * 1f) / 2 * 76f;
            var yAligner = this.GetTopRowHoles() - this.GetBottomRowHoles();
            var yPosition = (yAligner * 1f) / 2 * 76f;
            var gameContainer = UiController.Instance.m_cellViewRoot.transform.parent;
            // The starting position is stored only once, so repeated loads shift from the same
            // base instead of adding up.
            if (!this.m_IsStartingGameFieldPositionInited)
            {
                this.m_GameFieldPosition = new Vector2(gameContainer.localPosition.x, gameContainer.localPosition.y);
                m_IsStartingGameFieldPositionInited = true;
            }
            gameContainer.localPosition = this.m_GameFieldPosition + new Vector2(xPosition, yPosition);
            // The borders' parent gets the same position so the borders stay aligned with the
            // cells.
            UiController.Instance.m_BordersView.transform.parent.localPosition = this.m_GameFieldPosition + new Vector2(xPosition, yPosition);
        }
    }
}
