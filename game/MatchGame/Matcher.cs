/*
 * Finds match-three shapes by looking at the eight cells on a plus around a centre, two each way,
 * and encoding which of them share the centre's colour as an 8-bit key. Pattern descriptions are
 * indexed by the same key in m_patternsList, filled by Init. ReturnMatch tests one centre, and
 * FindMatch scans the field or a given set of cells. All calls share the static buffers cellls,
 * Indexcellls and maxPriority, so each ReturnMatch must finish before the next begins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#pragma warning disable 660,661
namespace MatchGame
{
  public class Matcher
  {
    public class PatternMatchResult
    {
      public bool WasMatchFound;
      public PatternDesc PatternDesc;
      public int priority;

      public CellView[] MatchedCells;
    }

    public class MatchResult
    {
      public PatternMatchResult PattenrMatchResult;
      public PatternDesc PatternDescription;

      /// <summary>
      /// True if any cell from the current match equals given cell else returns false.
      /// </summary>
      public bool IsCellInMatch(CellView cell)
      {
        return PattenrMatchResult.MatchedCells.Any(matchedCell => matchedCell.IsEqual(cell));
      }
    }

    /// <summary>
    /// A candidate key made by trimming one arm, with its pattern priority and the inner slot to
    /// drop if it wins.
    /// </summary>
    public struct SFOptions
    {
      public byte m_keyPattern;
      public int m_priority;
      public int cellIndex;
    }


    private static MatchResult ret;

    public Matcher(){}

    public static void Init()
    {
      if(m_patternsList.Count == 0)
        CreateKey();
    }

    public static void Clear()
    {
    }

    /// <summary>
    /// Returns null when no centre on the field matches; otherwise it wraps the largest match found
    /// by CheckPattern.
    /// </summary>
    public static MatchResult FindMatch()
    {
      PatternMatchResult ret = CheckPattern();

      if(!ret.WasMatchFound)
      {
        return null;
      }

      MatchResult result = new MatchResult
      {
        PattenrMatchResult = ret,
        PatternDescription = ret.PatternDesc
      };

      return result;
    }


    /// <summary>
    /// Patterns are walked from last to first and given priority index+1, so later entries in
    /// m_Match3Patterns rank higher; Dictionary.Add throws if two patterns yield the same key.
    /// </summary>
    private static void CreateKey()
    {
      for(int i = PatternsDescription.m_Match3Patterns.Length-1 ; i >=0; i--)
      {
        byte key = GetResult(PatternsDescription.m_Match3Patterns[i]);
        PatternsDescription.m_Match3Patterns[i].m_priority = i + 1;
        m_patternsList.Add(key, PatternsDescription.m_Match3Patterns[i]);
      }
    }

    /// <summary>
    /// m_Cells[r,c] stands for the field cell at (row+r-2, column+c-2). Bits 7,6,5,4 are columns
    /// -2,-1,+1,+2 on the centre row, and bits 3,2,1,0 are rows +2,+1,-1,-2 on the centre column.
    /// Example: the centre with its two right neighbours sets bits 5 and 4, giving key 0x30.
    /// </summary>
    private static byte GetResult(PatternDesc patternDesc)
    {
      byte result = 0;

      bool cell_0 = patternDesc.m_Cells[2, 0];
      bool cell_1 = patternDesc.m_Cells[2, 1];
      bool cell_3 = patternDesc.m_Cells[2, 3];
      bool cell_4 = patternDesc.m_Cells[2, 4];
      bool cell_5 = patternDesc.m_Cells[4, 2];
      bool cell_6 = patternDesc.m_Cells[3, 2];
      bool cell_7 = patternDesc.m_Cells[1, 2];
      bool cell_8 = patternDesc.m_Cells[0, 2];


      result |= GetPatternValue(cell_0, 7);
      result |= GetPatternValue(cell_1, 6);
      result |= GetPatternValue(cell_3, 5);
      result |= GetPatternValue(cell_4, 4);
      result |= GetPatternValue(cell_5, 3);
      result |= GetPatternValue(cell_6, 2);
      result |= GetPatternValue(cell_7, 1);
      result |= GetPatternValue(cell_8, 0);

      return result;
    }


    private static byte GetPatternValue(bool cell, int offset)
    {
      if(cell== false)
        return (byte)(0 << offset);
      else
        return (byte)(1 << offset);
    }

    /// <summary>
    /// Tests every cell as a centre in row-major order and keeps the result with the most matched
    /// cells. On ties the first one found stays, and with no match a fresh result with
    /// WasMatchFound false is returned.
    /// </summary>
    private static PatternMatchResult CheckPattern()
    {
      int rows = 0, columns = 0;

      GameFieldController gameFieldController = GameControllerBase.GameFieldController;
      gameFieldController.GetLevelDimensions(ref rows, ref columns);
      PatternMatchResult generalResult = new PatternMatchResult();
      PatternMatchResult tempResult = new PatternMatchResult();
      int max = 0;

      for(int i = 0; i < rows; ++i)
      {
        for(int j = 0; j < columns; ++j)
        {
          tempResult = ReturnMatch(gameFieldController, i, j);

          if(tempResult.WasMatchFound && tempResult.MatchedCells.Length > max)
          {
            max = tempResult.MatchedCells.Length;
            generalResult = tempResult;
          }
        }
      }

      return generalResult;
    }

    /// <summary>
    /// Used when a possible match is given: its two slots are nulled so those neighbours read as
    /// non-matching, and their bits are cleared if set.
    /// </summary>
    private static void ClearBits(ref byte key , PossibleMatch match, ref CellView[] cells)
    {
      if(match == null)
        return;

      if((key & (1 << match._offset1)) != 0)
      {
        key &= (byte)~(1 << match._offset1);
      }
      if((key & (1 << match._offset2)) != 0)
      {
        key &= (byte)~(1 << match._offset2);
      }

      cells[match._offset1] = null;
      cells[match._offset2] = null;
    }


    /// <summary>
    /// The centre is the field cell at row and column, or possible._newCenterCell when a possible
    /// match is given; the eight neighbours are always read around row and column. The slot index
    /// in cellls equals the bit number in the key.
    /// </summary>
    public static PatternMatchResult ReturnMatch(GameFieldController gfc, int row, int column, PossibleMatch possible = null)
    {
      PatternMatchResult ret = new PatternMatchResult
      {
        WasMatchFound = false
      };

      CellView cellView = gfc.GetCellView(row, column);

      if(Equals(cellView, null))
      {
        return ret;
      }

      if(possible != null)
        cellView= possible._newCenterCell;

      CellBase cellModel    = cellView.CellModel;
      GameElementBaseView gameElementBaseView = cellView.ElementView;
      if (cellView.IsCellEmpty)
        return ret;

      if (cellModel.IsHole())
        return ret;

      int i = 0;
      cellls[7] = gfc.GetCellView(row, column - 2);
      cellls[6] = gfc.GetCellView(row, column - 1);
      cellls[5] = gfc.GetCellView(row, column + 1);
      cellls[4] = gfc.GetCellView(row, column + 2);
      cellls[2] = gfc.GetCellView(row + 1, column);
      cellls[3] = gfc.GetCellView(row + 2, column);
      cellls[1] = gfc.GetCellView(row - 1, column);
      cellls[0] = gfc.GetCellView(row - 2, column);


      GameElementBase gameElementModel = gameElementBaseView.ElementModel;
      GameElementColor.Color firstMatchedGameElementView  = GameElementColor.Color.None;
      if(gameElementModel.GetColorForMatch()== GameElementColor.Color.None)
        return ret;
      else
        firstMatchedGameElementView = gameElementModel.GetColorForMatch();


      byte mKey = 0;
      i = 0;
      ClearBits(ref mKey, possible, ref cellls);

      //НАЧАЛО
      mKey |= CompareCell(ref cellls[7],ref cellls[6], firstMatchedGameElementView, 7, ref i, ref Indexcellls);

      mKey |= CompareCell(ref cellls[6], cellls[5],cellls[5], cellls[7], firstMatchedGameElementView, 6, ref i, ref Indexcellls);

      mKey |= CompareCell(ref cellls[5], cellls[4],cellls[4], cellls[6], firstMatchedGameElementView, 5, ref i, ref Indexcellls);

      mKey |= CompareCell(ref cellls[4], ref cellls[5],firstMatchedGameElementView, 4, ref i, ref Indexcellls);
      //КОНЕЦ

      //ВЕРХ
      mKey |= CompareCell(ref cellls[3], ref cellls[2],firstMatchedGameElementView, 3, ref i, ref Indexcellls);

      mKey |= CompareCell(ref cellls[2], cellls[1],cellls[1], cellls[3], firstMatchedGameElementView, 2, ref i, ref Indexcellls);
      //НИЗ
      mKey |= CompareCell(ref cellls[1], cellls[0],cellls[0], cellls[2], firstMatchedGameElementView, 1, ref i, ref Indexcellls);

      mKey |= CompareCell(ref cellls[0], ref cellls[1],firstMatchedGameElementView, 0, ref i, ref Indexcellls);


      // All eight neighbours match. Bits 3 and 2 and the row+1, row+2 cells are removed, leaving
      // the centre row and the row-1, row-2 cells; i is reset to 0, so neither trimming block
      // below runs.
      if (i == 8)
      {
        Debug.Log(Convert.ToString(mKey,2).PadLeft(8,'0'));
        mKey &= unchecked((byte)~(1 << 3));
        mKey &= unchecked((byte)~(1 << 2));
        cellls[3] = null;
        cellls[2] = null;
        i = 0;
      }


      // This runs only with no possible match, exactly five counted neighbours and an unknown key.
      // Each arm of length one is removed on its own copy of the key, and variants found in the
      // table go into maxPriority. The highest priority wins, with ties going to the first of
      // left, right, top, bottom, and its inner cell is nulled; unchanged variants are already
      // known to be missing.
      if (i == 5 && possible == null && !m_patternsList.ContainsKey(mKey))
      {
        byte leftk = 0;
        byte rightk = 0;
        byte toptk = 0;
        byte botk = 0;
        byte temp = mKey;

        toptk = temp;
        botk = temp;
        rightk = temp;
        leftk = temp;

        //LEFT
        GetKey( Indexcellls[6], Indexcellls[7], 6, ref leftk);
        //Right
        GetKey( Indexcellls[5],Indexcellls[4], 5, ref rightk);
        //TOP
        GetKey( Indexcellls[2], Indexcellls[3], 2, ref toptk);
        //BOT
        GetKey( Indexcellls[1], Indexcellls[0], 1, ref botk);

        if(m_patternsList.ContainsKey(leftk))
        {
          maxPriority.Add(new SFOptions
          {
            m_priority = m_patternsList[leftk].m_priority,
            m_keyPattern = leftk,
            cellIndex = 6
          });
        }

        if(m_patternsList.ContainsKey(rightk))
        {
          maxPriority.Add(new SFOptions
          {
            m_priority = m_patternsList[rightk].m_priority,
            m_keyPattern = rightk,
            cellIndex = 5
          });
        }

        if(m_patternsList.ContainsKey(toptk))
        {
          maxPriority.Add(new SFOptions
          {
            m_priority = m_patternsList[toptk].m_priority,
            m_keyPattern = toptk,
            cellIndex = 2
          });
        }

        if(m_patternsList.ContainsKey(botk))
        {
          maxPriority.Add(new SFOptions
          {
            m_priority = m_patternsList[botk].m_priority,
            m_keyPattern = botk,
            cellIndex = 1
          });
        }

        if(maxPriority.Count != 0)
        {
          int itemMaxHeight = maxPriority.Max(y=>y.m_priority);
          IEnumerable<SFOptions> givenMax = maxPriority.Where(x=>(x.m_priority == itemMaxHeight));
          SFOptions option = givenMax.First();
          mKey = option.m_keyPattern;
          cellls[option.cellIndex] = null;
        }
      }


      // With six or seven counted neighbours, length-one arms are trimmed one after another and
      // the changes accumulate. The left arm is trimmed without a table check; the others are
      // trimmed only while the key is still unknown.
      if(i >= 6 && possible == null)
      {
        CompareCell(ref cellls[6], Indexcellls[6], Indexcellls[7], 6, ref mKey);
        if(!m_patternsList.ContainsKey(mKey))
          CompareCell(ref cellls[5], Indexcellls[5], Indexcellls[4], 5, ref mKey);
        if(!m_patternsList.ContainsKey(mKey))
          CompareCell(ref cellls[2], Indexcellls[2], Indexcellls[3], 2, ref mKey);
        if(!m_patternsList.ContainsKey(mKey))
          CompareCell(ref cellls[1], Indexcellls[1], Indexcellls[0], 1, ref mKey);
      }
      

      maxPriority.Clear();


      // MatchedCells is sized by the pattern's arraySize. The centre goes first, then each slot
      // from 7 down to 0 that is still set, not empty, not a hole and of the centre's colour.
      if(m_patternsList.ContainsKey(mKey))
      {
        int h = 0;
        ret.MatchedCells = new CellView[m_patternsList[mKey].arraySize];
        ret.MatchedCells[h] = cellView;
        h++;


        AddCell(cellls[7], ref firstMatchedGameElementView, ref ret.MatchedCells, ref h);
        AddCell(cellls[6], ref firstMatchedGameElementView, ref ret.MatchedCells, ref h);
        AddCell(cellls[5], ref firstMatchedGameElementView, ref ret.MatchedCells, ref h);
        AddCell(cellls[4], ref firstMatchedGameElementView, ref ret.MatchedCells, ref h);
        AddCell(cellls[3], ref firstMatchedGameElementView, ref ret.MatchedCells, ref h);
        AddCell(cellls[2], ref firstMatchedGameElementView, ref ret.MatchedCells, ref h);
        AddCell(cellls[1], ref firstMatchedGameElementView, ref ret.MatchedCells, ref h);
        AddCell(cellls[0], ref firstMatchedGameElementView, ref ret.MatchedCells, ref h);

        ret.WasMatchFound = true;
        ret.PatternDesc = m_patternsList[mKey];


        ret.priority = m_patternsList[mKey].m_priority;
        return ret;
      }

      return ret;

    }


    /// <summary>
    /// Outer-cell test: when a has the colour, it returns this slot's bit and records 1. If b, the
    /// inner neighbour, does not match, a is nulled and 0 is recorded instead.
    /// </summary>
    static byte CompareCell(ref CellView a,ref CellView b, GameElementColor.Color color, int offset, ref int amount, ref byte[] indexcellls)
    {
      byte indexA = GetCell(a, color);
      if(indexA == 1)
        amount++;

      if(indexA > GetCell(b, color))
      {
        a = null;
        indexcellls[offset] = 0;
        return (byte)(0 << offset);
      }
      indexcellls[offset] = indexA;
      return (byte)(indexA << offset);
    }

    /// <summary>
    /// Trims one arm on mKey in place. If the inner cell matches (acell 1) and the outer does not
    /// (b 0), the inner slot is nulled and its bit cleared; otherwise the bit is ORed with acell,
    /// which keeps a set bit set.
    /// </summary>
    static byte CompareCell(ref CellView a, int acell, int b, int offset, ref byte mKey)
    {
      if(acell > b)
      {
        a = null;
        return mKey &= (byte)~(1 << offset);
      }

      return mKey |= (byte)(acell << offset);
    }

    /// <summary>
    /// Like the key-only CompareCell overload, but it leaves cellls untouched, so a trimmed variant
    /// can be tried without changing the buffers.
    /// </summary>
    static byte GetKey(byte a, byte b, int offset, ref byte mKey)
    {
      if(a > b)
      {
        return mKey &= (byte)~(1 << offset);
      }
      return mKey |= (byte)(a << offset);
    }

    /// <summary>
    /// Inner-cell test: b is dropped when it matches, c does not, and c2 equals a in match state.
    /// Callers pass the same cell as c and c2, so this means a must not match either.
    /// </summary>
    static byte CompareCell(ref CellView b, CellView c, CellView c2, CellView a,
                            GameElementColor.Color elementColor, int offset, ref int amount, ref byte[] indexcellls)
    {
      byte indexB = GetCell(b, elementColor);

      if(indexB == 1)
        amount++;

      if(indexB > GetCell(c, elementColor) && GetCell(c2, elementColor) == GetCell(a, elementColor))
      {
        b = null;
        indexcellls[offset] = 0;
        return (byte)(0 << offset);
      }

      indexcellls[offset] = indexB;
      return (byte)(indexB << offset);
    }

    private static void AddCell(CellView cellView,
                                ref GameElementColor.Color firstMatchedGameElementView,
                                ref CellView[] matchedCells,
                                ref int index)
    {
      if(!CheckCell(cellView))
        return;


      GameElementBaseView cellGameElementView = cellView.ElementView;
      GameElementBase cellElementModel = cellGameElementView.ElementModel;
      GameElementColor.Color colorForMatch = cellElementModel.GetColorForMatch();

      if(firstMatchedGameElementView != colorForMatch)
      {
        return;
      }

      matchedCells[index] = cellView;
      index++;
    }

    private static bool CheckCell(CellView cellView)
    {
      if(Equals(cellView, null))
      {
        return false;
      }

      if(cellView.IsCellEmpty)
      {
        return false;
      }

      CellBase cellModel = cellView.CellModel;

      if(cellModel.IsHole())
        return false;

      return true;
    }

    private static byte GetCell(CellView cellView, GameElementColor.Color color)
    {
      if (!CheckCell(cellView))
        return 0;

      GameElementBaseView cellGameElementView = cellView.ElementView;
      GameElementBase cellElementModel = cellGameElementView.ElementModel;
      GameElementColor.Color colorForMatch = cellElementModel.GetColorForMatch();

      if(colorForMatch != color)
      {
        return 0;
      }

      return 1;

    }

    /// <summary>
    /// Returns the first cell in checkedCells order that yields a match, not the largest one, or
    /// null when none does.
    /// </summary>
    public static MatchResult FindMatch(CellView[] checkedCells)
    {
      GameFieldController gameFieldController = GameControllerBase.GameFieldController;

      foreach (CellView cellView in checkedCells)
      {
        PatternMatchResult result = ReturnMatch(gameFieldController, cellView.CellModel.m_row, cellView.CellModel.m_column);
        if (!result.WasMatchFound)
          continue;
        MatchResult tempResult = new MatchResult
        {
          PattenrMatchResult = result,
          PatternDescription = result.PatternDesc
        };

        return tempResult;
      }

      return null;
    }
      /// <summary>
      /// Pattern table keyed by GetResult's 8-bit shape code.
      /// </summary>
      public static Dictionary<Byte, PatternDesc> m_patternsList = new Dictionary<byte, PatternDesc>();
      private static List<SFOptions>  maxPriority           = new List<SFOptions>();
      private static CellView[]       cellls                = new CellView[8];
      private static byte[]           Indexcellls           = new byte[8];
  }
}
