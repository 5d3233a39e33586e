/*
 * Builds and refreshes a jigsaw-style picture grid for the quest puzzle being shown. On enable it
 * sizes two GridLayoutGroups. It then either instantiates a fresh outline grid and piece grid, or
 * reuses the piece grid with new quests. Next it runs the border, bevel and mask passes, each
 * picking edge shapes from the neighbouring quests' right and top flags. Pieces whose quest is
 * incomplete have their SettingRoot hidden. Finally it hands InitPuzzleMask to ScreenshotTaker as
 * the callback for a capture the size of the layout, and that callback maps slices of the texture
 * onto the visible pieces.
 */
using Map;
using Quests;
using UnityEngine;
using UnityEngine.UI;

public class PuzzleContentController : MonoBehaviour
{
    [Tooltip("Объект хранящий пазлы")]
    [SerializeField] private RectTransform _puzzleRoot;
    [Tooltip("Объект хранящий пустые пазлы")]
    [SerializeField] private RectTransform _puzzleOutlineRoot;
    [Tooltip("Раскладка пазлов")]
    [SerializeField] private GridLayoutGroup _puzzleLayout;
    [Tooltip("Раскладка пустых пазлов")]
    [SerializeField] private GridLayoutGroup _puzzleOutlineLayout;
    [Tooltip("Префаб пустого пазла")]
    [SerializeField] private GameObject _puzzleEmpty;
    [Tooltip("Префаб пазла")]
    [SerializeField] private GameObject _puzzle;
    /// <summary>
    /// Tab overhang in layout pixels; OnEnable turns it into fractions of the layout rect, which
    /// ApplyBackgroundMap adds around each piece's slice.
    /// </summary>
    [Tooltip("Puzzle Ear width in pixels")]
    [SerializeField] private float _earWidthInPx = 19;

    /// <summary>
    /// Grid size of the last build; together with _createdItemsByPuzzle it decides whether OnEnable
    /// rebuilds or reuses the pieces.
    /// </summary>
    private int _lastRows;
    private int _lastColumns;
    /// <summary>
    /// Outline and piece grids, both indexed [row, column] and built with the same size; each slot
    /// pairs an instantiated piece with the quest it stands for.
    /// </summary>
    private PuzzleInfo[,] _outlinePuzzles;
    private PuzzleInfo[,] _puzzles;
    /// <summary>
    /// Ear width as a fraction of the layout rect's height and width, recomputed on each full
    /// enable.
    /// </summary>
    private float _earUVHeight;
    private float _earUVWidth;
    private GameQuestsManager questManager;
    /// <summary>
    /// CurrentPuzzle as recorded at the end of the last full OnEnable; a match lets the next enable
    /// return early, and ClearOldPuzzle resets it to force a refresh.
    /// </summary>
    private Quests.Puzzle oldPuzzle;
    
    /// <summary>
    /// Setting is typed as the base class, so passes that need bevels, masks or SettingRoot cast it
    /// with as and skip any slot whose component is not a PuzzleSetting.
    /// </summary>
    struct PuzzleInfo
    {
        public PuzzleEmptySettings Setting;
        public PuzzleQuest Quest;                                                 
    }
    
    /// <summary>
    /// Falls back to the last completed puzzle when none is current; OnEnable and the passes
    /// dereference it unchecked, so one of the two must be set.
    /// </summary>
    private Quests.Puzzle PuzzleToShow
    {
        get => questManager.CurrentPuzzle ?? questManager.LastCompletedPuzzle;
    }
    
    void Awake()
    {
        // Cached once and used for later quest and completion lookups, except in CreatePuzzle,
        // which reads the singleton again.
        questManager = GameQuestsSingleton.Instance.QuestsManager;
    }

    private void OnEnable()
    {
        // Cell sizes are recomputed before the early return, so the grid follows changes in the
        // root rects even when nothing else is refreshed.
        SetPuzzleSize();
        var rows = PuzzleToShow.Rows;
        var columns = PuzzleToShow.Columns;
        // Same current puzzle as at the last full pass: pieces, reveal state and mask stay as they
        // were and no new capture is requested. When CurrentPuzzle is null this check fails, so
        // the last completed puzzle is refreshed on every enable.
        if(questManager.CurrentPuzzle == oldPuzzle && oldPuzzle != null)
        {
            return;
        }
        // Rebuild only when the size or the puzzle ID differs from the last build. The stored
        // values start at their defaults, so the first enable of a puzzle with at least one row
        // takes this branch. Re-enabling the same puzzle after ClearOldPuzzle takes the reuse
        // branch instead.
        if (_lastRows != rows ||
            _lastColumns != columns ||
            _createdItemsByPuzzle != PuzzleToShow.ID)
        {
            _createdItemsByPuzzle = PuzzleToShow.ID;
            _lastRows = rows;
            _lastColumns = columns;
            SetPuzzleSize();
            // Destroy takes effect at the end of the frame, so the old children still sit under
            // the roots while the new ones are added; the arrays reference only the new pieces.
            ClearOldPuzzles();
            _outlinePuzzles = CreateOutlinePuzzle(rows, columns);
            _puzzles = CreatePuzzle(rows, columns);
            // Order matters: CreatePuzzle must have set each SettingRoot before CreateBevels reads
            // the neighbours' activeSelf.
            CreateBorders(_outlinePuzzles);
            CreateBorders(_puzzles);
            CreateBevels(_puzzles);
            CreateMasks(_puzzles);
        }
        else
        {
            // Same shape and ID: keep the instantiated pieces, give each slot the quest now at its
            // position and re-derive which are revealed.
            ReplacePuzzleInfo();
            // Reused pieces get their tabs, bevels and masks switched on again for the reassigned
            // quests. These calls only activate objects, except that inner bevels are reset first.
            CreateBorders(_puzzles);
            CreateBevels(_puzzles);
            CreateMasks(_puzzles);
        }

        // If the component is missing, the method stops before oldPuzzle is recorded, so the next
        // enable does the full pass again.
        var rect = _puzzleLayout.GetComponent<RectTransform>();
        if (rect == null)
        {
            Debug.LogError("PuzzleWindow.cs: can't get transform");
            return;
        }
        oldPuzzle = questManager.CurrentPuzzle;

        var rectWithFloatSizes = rect.rect;
        var realSize = new Vector2(rectWithFloatSizes.width, rectWithFloatSizes.height);
        // InitPuzzleMask is passed as the callback for a capture of this size; it paints only
        // pieces whose SettingRoot is active.
        ScreenshotTaker.Instance.SetCapture(InitPuzzleMask, realSize);

        // Height fraction divides by the rect height and width fraction by its width; a 19 px ear
        // on a 950 x 760 rect gives 0.02 wide and 0.025 high.
        _earUVHeight = _earWidthInPx / rectWithFloatSizes.height;
        _earUVWidth = _earWidthInPx / rectWithFloatSizes.width;
    }

    /// <summary>
    /// Refreshes the reused piece grid: each slot keeps its GameObject, gets the quest now at its
    /// position, and shows its SettingRoot only if that quest is complete. The grid must already
    /// have rows x columns slots, which OnEnable ensures by comparing the size first. The outline
    /// grid is not touched here.
    /// </summary>
    private void ReplacePuzzleInfo()
    {
        var rows = PuzzleToShow.Rows;
        var columns = PuzzleToShow.Columns;

        for (int row = rows - 1; row >= 0; row--)
        for (int column = columns - 1; column >= 0; column--)
        {
            // GetQuest takes column first, then row, unlike the [row, column] arrays.
            var quest = PuzzleToShow.GetQuest(column, row);
            var setting = _puzzles[row, column].Setting as PuzzleSetting;
            _puzzles[row, column].Quest = quest;
            if (setting != null)
            {
                setting.SettingRoot.SetActive(questManager.IsQuestCompleteInCurrentPuzzle(quest.ID));
            }
        }
    }

    /// <summary>
    /// Instantiates one outline piece per slot under _puzzleOutlineRoot. Iterating from the last
    /// row and column down makes the piece for [rows-1, columns-1] the first child, so the layout's
    /// start corner decides where that slot appears on screen.
    /// </summary>
    private PuzzleInfo[,] CreateOutlinePuzzle(int rows, int columns)
    {
        var puzzles = new PuzzleInfo[rows, columns];
        for (int row = rows - 1; row >= 0; row--)
        for (int column = columns - 1; column >= 0; column--)
        {
            var quest = PuzzleToShow.GetQuest(column, row);
            var puzzle = Instantiate(_puzzleEmpty, _puzzleOutlineRoot);
            var setting = puzzle.GetComponent<PuzzleEmptySettings>();
            puzzles[row, column] = new PuzzleInfo {Setting = setting, Quest = quest};
        }

        return puzzles;
    }

    /// <summary>
    /// Same construction under _puzzleRoot with PuzzleSetting pieces. A piece whose quest is not
    /// complete in the current puzzle starts with its SettingRoot hidden; the others keep the
    /// prefab's own SettingRoot state.
    /// </summary>
    private PuzzleInfo[,] CreatePuzzle(int rows, int columns)
    {
        var puzzles = new PuzzleInfo[rows, columns];
        for (int row = rows - 1; row >= 0; row--)
        for (int column = columns - 1; column >= 0; column--)
        {
            var quest = PuzzleToShow.GetQuest(column, row);
            var puzzle = Instantiate(_puzzle, _puzzleRoot);
            var setting = puzzle.GetComponent<PuzzleSetting>();
            puzzles[row, column] = new PuzzleInfo {Setting = setting, Quest = quest};
            var isQuestComplete = GameQuestsSingleton.Instance.QuestsManager.IsQuestCompleteInCurrentPuzzle(quest.ID);
            if (!isQuestComplete)
            {
                setting.SettingRoot.SetActive(false);
            }
        }

        return puzzles;
    }


    /// <summary>
    /// Заполняем разлинровку для неоткрытого пазла
    /// </summary>
    private void CreateBorders(PuzzleInfo[,] descriptions)
    {
        // A null neighbour means the slot is off the grid or holds no quest. A piece's own right
        // and top flags describe two of its edges. The other two take the negated flag of the
        // quest at c+1 and at r-1, so each shared edge is stored once and the two pieces get
        // Bungle and Hollow opposite each other.
        for (int r = 0; r < descriptions.GetLength(0); r++)
        {
            for (int c = 0; c < descriptions.GetLength(1); c++)
            {
                var puzzle = descriptions[r, c].Setting;
                if (puzzle == null)
                    continue;

                var el = descriptions[r, c].Quest;
                if (el == null)
                    continue;
                var bottom = GetQuestInPosition(r + 1, c, descriptions);
                var top = GetQuestInPosition(r - 1, c, descriptions);
                var right = GetQuestInPosition(r, c + 1, descriptions);
                var left = GetQuestInPosition(r, c - 1, descriptions);

                // The cases are tried in order, corners first, so a corner that also matches a
                // side test never reaches it. In a 3x3 grid: [2,2] top-left angle, [2,0]
                // top-right, [0,0] bottom-right, [0,2] bottom-left, [2,1] top side, [0,1] bottom
                // side, [1,0] right side, [1,2] left side and [1,1] the four-edge piece. A 1x1
                // grid gets the bottom-left angle.
                if (bottom == null && right == null && top != null)
                {
                    puzzle.CreateTopLeftAngle(el.right, !top.top);
                    continue;
                }

                if (bottom == null && left == null && right != null && top != null)
                {
                    puzzle.CreateTopRightAngle(!right.right, !top.top);
                    continue;
                }

                if (top == null && left == null && right != null)
                {
                    puzzle.CreateBottomRightAngle(!right.right, el.top);
                    continue;
                }

                if (top == null && right == null)
                {
                    puzzle.CreateBottomLeftAngle(el.right, el.top);
                    continue;
                }

                if (top != null && left != null && right != null && bottom == null)
                {
                    puzzle.CreatePuzzleWithTopSide(el.right, !right.right, !top.top);
                    continue;
                }

                if (top == null && bottom != null)
                {
                    puzzle.CreatePuzzleWithBottomSide(el.right, el.top, !right.right);
                    continue;
                }

                if (top != null && left == null && right != null)
                {
                    puzzle.CreatePuzzleWithRightSide(!right.right, el.top, !top.top);
                    continue;
                }

                if (top != null && left != null && right == null)
                {
                    puzzle.CreatePuzzleWithLeftSide(el.right, el.top, !top.top);
                    continue;
                }

                if (right != null && top != null)
                    puzzle.CreatePuzzle(el.right, !right.right, el.top, !top.top);
            }
        }
    }

    /// <summary>
    /// Only PuzzleSetting pieces with a quest take part. It switches on the outer bevel for corner
    /// and edge slots, using the same case order as CreateBorders, and an inner bevel on each side
    /// whose neighbour is hidden.
    /// </summary>
    private void CreateBevels(PuzzleInfo[,] descriptions)
    {
        for (int r = 0; r < descriptions.GetLength(0); r++)
        {
            for (int c = 0; c < descriptions.GetLength(1); c++)
            {
                var outlineSetting = descriptions[r, c].Setting;
                if (outlineSetting == null)
                    continue;

                var quest = descriptions[r, c].Quest;
                if (quest == null)
                    continue;

                var puzzleSetting = outlineSetting as PuzzleSetting;
                if (puzzleSetting == null)
                    continue;

                var bottom = GetQuestInPosition(r + 1, c, descriptions);
                var top = GetQuestInPosition(r - 1, c, descriptions);
                var right = GetQuestInPosition(r, c + 1, descriptions);
                var left = GetQuestInPosition(r, c - 1, descriptions);

                
                // Neighbour components are looked up through each neighbour quest's own row and
                // column fields, so these must match the slot the quest occupies.
                PuzzleSetting bottomSetting = null;
                if (bottom != null)
                {
                    bottomSetting = GetSettingInPosition(bottom.row, bottom.column, descriptions) as PuzzleSetting;
                }

                PuzzleSetting topSetting = null;
                if (top != null)
                {
                    topSetting = GetSettingInPosition(top.row, top.column, descriptions) as PuzzleSetting;
                }

                PuzzleSetting rightSetting = null;
                if (right != null)
                {
                    rightSetting = GetSettingInPosition(right.row, right.column, descriptions) as PuzzleSetting;
                }

                PuzzleSetting leftSetting = null;
                if (left != null)
                {
                    leftSetting = GetSettingInPosition(left.row, left.column, descriptions) as PuzzleSetting;
                }

                if (bottom == null && right == null)
                {
                    puzzleSetting.BevelSetting.Corner.TopLeft.SetActive(true);
                }
                else if (bottom == null && left == null)
                {
                    puzzleSetting.BevelSetting.Corner.TopRight.SetActive(true);
                }
                else if (top == null && left == null)
                {
                    puzzleSetting.BevelSetting.Corner.BottomRight.SetActive(true);
                }
                else if (top == null && right == null)
                {
                    puzzleSetting.BevelSetting.Corner.BottomLeft.SetActive(true);
                }
                else if (top == null && bottom != null)
                {
                    puzzleSetting.BevelSetting.Side.Bottom.SetActive(true);
                }
                else if (top != null && left == null && right != null)
                {
                    puzzleSetting.BevelSetting.Side.Right.SetActive(true);
                }

                else if (top != null && left != null && right == null)
                {
                    puzzleSetting.BevelSetting.Side.Left.SetActive(true);
                }

                // Inner bevels are switched off first because a neighbour's reveal state can
                // change between enables; without this, a bevel would stay on after its neighbour
                // is revealed.
                puzzleSetting.BevelSetting.Inner.Bottom.Bungle.SetActive(false);
                puzzleSetting.BevelSetting.Inner.Bottom.Hollow.SetActive(false);
                puzzleSetting.BevelSetting.Inner.Top.Bungle.SetActive(false);
                puzzleSetting.BevelSetting.Inner.Top.Hollow.SetActive(false);
                puzzleSetting.BevelSetting.Inner.Left.Bungle.SetActive(false);
                puzzleSetting.BevelSetting.Inner.Left.Hollow.SetActive(false);
                puzzleSetting.BevelSetting.Inner.Right.Bungle.SetActive(false);
                puzzleSetting.BevelSetting.Inner.Right.Hollow.SetActive(false);

                // An inner bevel appears only toward an existing neighbour that is hidden or is
                // not a PuzzleSetting, so slots at the grid edge get none there. Its shape follows
                // the tab rule: !top.top turns on Bungle, matching the bottom argument
                // CreateBorders passes. Example: a hidden neighbour at r-1 with top true turns on
                // Inner.Bottom.Hollow.
                if (topSetting == null || !topSetting.SettingRoot.activeSelf)
                {
                    if (top != null)
                    {
                        if (!top.top)
                        {
                            puzzleSetting.BevelSetting.Inner.Bottom.Bungle.SetActive(true);
                        }
                        else
                        {
                            puzzleSetting.BevelSetting.Inner.Bottom.Hollow.SetActive(true);
                        }
                    }
                }

                if (bottomSetting == null || !bottomSetting.SettingRoot.activeSelf)
                {
                    if (bottom != null)
                    {
                        if (quest.top)
                        {
                            puzzleSetting.BevelSetting.Inner.Top.Bungle.SetActive(true);
                        }
                        else
                        {
                            puzzleSetting.BevelSetting.Inner.Top.Hollow.SetActive(true);
                        }
                    }
                }

                if (rightSetting == null || !rightSetting.SettingRoot.activeSelf)
                {
                    if (right != null)
                    {
                        if (!right.right)
                        {
                            puzzleSetting.BevelSetting.Inner.Left.Bungle.SetActive(true);
                        }
                        else
                        {
                            puzzleSetting.BevelSetting.Inner.Left.Hollow.SetActive(true);
                        }
                    }
                }

                if (leftSetting == null || !leftSetting.SettingRoot.activeSelf)
                {
                    if (left != null)
                    {
                        if (quest.right)
                        {
                            puzzleSetting.BevelSetting.Inner.Right.Bungle.SetActive(true);
                        }
                        else
                        {
                            puzzleSetting.BevelSetting.Inner.Right.Hollow.SetActive(true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets up each piece's mask the way CreateBorders sets up its outline. The first chain turns
    /// on the corner or side object; the second calls the matching CreateMask method.
    /// </summary>
    private void CreateMasks(PuzzleInfo[,] descriptions)
    {
        for (int r = 0; r < descriptions.GetLength(0); r++)
        {
            for (int c = 0; c < descriptions.GetLength(1); c++)
            {
                var outlineSetting = descriptions[r, c].Setting;
                if (outlineSetting == null)
                    continue;

                var quest = descriptions[r, c].Quest;
                if (quest == null)
                    continue;
                var puzzleSetting = outlineSetting as PuzzleSetting;
                if (puzzleSetting == null)
                    continue;
                var bottom = GetQuestInPosition(r + 1, c, descriptions);
                var top = GetQuestInPosition(r - 1, c, descriptions);
                var right = GetQuestInPosition(r, c + 1, descriptions);
                var left = GetQuestInPosition(r, c - 1, descriptions);

                if (bottom == null && right == null)
                {
                    puzzleSetting.MaskSetting.Corner.TopLeft.SetActive(true);
                }
                else if (bottom == null && left == null)
                {
                    puzzleSetting.MaskSetting.Corner.TopRight.SetActive(true);
                }
                else if (top == null && left == null)
                {
                    puzzleSetting.MaskSetting.Corner.BottomRight.SetActive(true);
                }
                else if (top == null && right == null)
                {
                    puzzleSetting.MaskSetting.Corner.BottomLeft.SetActive(true);
                }
                else if (top == null && bottom != null)
                {
                    puzzleSetting.MaskSetting.Side.Bottom.SetActive(true);
                }
                else if (top != null && left == null && right != null)
                {
                    puzzleSetting.MaskSetting.Side.Right.SetActive(true);
                }

                else if (top != null && left != null && right == null)
                {
                    puzzleSetting.MaskSetting.Side.Left.SetActive(true);
                }

                // Same cases, order and edge flags as CreateBorders, applied to the mask set.
                if (bottom == null && right == null && top != null)
                {
                    puzzleSetting.CreateMaskTopLeftAngle(quest.right, !top.top);
                }
                else if (bottom == null && left == null && right != null && top != null)
                {
                    puzzleSetting.CreateMaskTopRightAngle(!right.right, !top.top);
                }
                else if (top == null && left == null && right != null)
                {
                    puzzleSetting.CreateMaskBottomRightAngle(!right.right, quest.top);
                }
                else if (top == null && right == null)
                {
                    puzzleSetting.CreateMaskBottomLeftAngle(quest.right, quest.top);
                }
                else if (top != null && left != null && right != null && bottom == null)
                {
                    puzzleSetting.CreateMaskWithTopSide(quest.right, !right.right, !top.top);
                }
                else if (top == null && bottom != null)
                {
                    puzzleSetting.CreateMaskWithBottomSide(quest.right, quest.top, !right.right);
                }
                else if (top != null && left == null && right != null)
                {
                    puzzleSetting.CreateMaskWithRightSide(!right.right, quest.top, !top.top);
                }
                else if (top != null && left != null && right == null)
                {
                    puzzleSetting.CreateMaskWithLeftSide(quest.right, quest.top, !top.top);
                }
                else if (right != null && top != null)
                    puzzleSetting.CreateMask(quest.right, !right.right, quest.top, !top.top);
            }
        }
    }
    
    /// <summary>
    /// Returns null when row or column falls outside the array, which is how every pass detects
    /// grid edges; a slot holding a null quest reads the same way.
    /// </summary>
    private Quests.PuzzleQuest GetQuestInPosition(int row, int column, PuzzleInfo[,] descriptions)
    {
        if (row > descriptions.GetLength(0) - 1 || row < 0)
            return null;

        if (column > descriptions.GetLength(1) - 1 || column < 0)
            return null;

        var element = descriptions[row, column];
        return element.Quest;
    }

    /// <summary>
    /// Bounds-checked like GetQuestInPosition, returning the slot's component or null.
    /// </summary>
    private PuzzleEmptySettings GetSettingInPosition(int row, int column, PuzzleInfo[,] descriptions)
    {
        if (row > descriptions.GetLength(0) - 1 || row < 0)
            return null;

        if (column > descriptions.GetLength(1) - 1 || column < 0)
            return null;

        var element = descriptions[row, column];
        return element.Setting;
    }

    /// <summary>
    /// Forgets the recorded puzzle so the next OnEnable skips its early return.
    /// </summary>
    public void ClearOldPuzzle()
    {
        oldPuzzle = null;
    }
    
    /// <summary>
    /// Called only from the rebuild branch, before the new pieces are instantiated.
    /// </summary>
    private void ClearOldPuzzles()
    {
        var puzzles = _puzzleRoot.GetChilds();
        foreach (var puzzle in puzzles)
        {
            Destroy(puzzle.gameObject);
        }

        var outlines = _puzzleOutlineRoot.GetChilds();
        foreach (var outline in outlines)
        {
            Destroy(outline.gameObject);
        }
    }
    /// <summary>
    /// ID of the puzzle the current pieces were built for; compared with PuzzleToShow.ID to choose
    /// between rebuild and reuse.
    /// </summary>
    private string _createdItemsByPuzzle;

    /// <summary>
    /// Splits each root's rect into Rows x Columns equal cells. The local named height holds rect
    /// width / Columns and goes to cellSize.x, while width holds rect height / Rows and goes to y.
    /// Example: a 600 x 800 root with 4 rows and 3 columns gives 200 x 200 cells.
    /// </summary>
    private void SetPuzzleSize()
    {
        var width = _puzzleRoot.rect.height / PuzzleToShow.Rows;
        var height = _puzzleRoot.rect.width / PuzzleToShow.Columns;
        _puzzleLayout.cellSize = new Vector2 { x = height, y = width };
        width = _puzzleOutlineRoot.rect.height / PuzzleToShow.Rows;
        height = _puzzleOutlineRoot.rect.width / PuzzleToShow.Columns;
        _puzzleOutlineLayout.cellSize = new Vector2 { x = height, y = width };
    }
    /// <summary>
    /// Capture callback that gives each revealed piece the screenshot and its UV slice. It reads
    /// PuzzleToShow's current size, so _puzzles must have been built for that size; a null texture
    /// is logged and ignored.
    /// </summary>
    public void InitPuzzleMask(Texture2D screenshot)
    {
        if (screenshot == null)
        {
            Debug.LogError("PuzzleWindow.cs: screenshot is null");
            return;
        }

        var rows = PuzzleToShow.Rows;
        var columns = PuzzleToShow.Columns;
        for (int row = rows - 1; row >= 0; row--)
        for (int column = columns - 1; column >= 0; column--)
        {
            var puzzleInfo = _puzzles[row, column];
            var setting = puzzleInfo.Setting as PuzzleSetting;
            if (setting == null)
                continue;
            // activeInHierarchy is also false when any parent is inactive, so pieces are skipped
            // then too, and skipped pieces keep their previous background.
            if (!setting.SettingRoot.activeInHierarchy)
            {
                continue;
            }
            setting.ApplyBackgroundMap(screenshot, row, column, rows, columns, _earUVWidth, _earUVHeight);
        }
    }
}
