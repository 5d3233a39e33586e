/*
 * A scene component, active in edit mode too, for one cell of the object navigation grid that
 * shows its type as a sprite colour. SetTypeCell records the type, and in one overload also the
 * row and column, then tints the sprite: red for Close, green for Open, blue for Door, yellow for
 * Spawn; any other type throws. SetLineRow and SetLineColumn open a straight run of sibling cells
 * under the same parent between two given cells.
 */
using System;
using UnityEngine;
using MapObjectNavigationGrid = Map.MapObjectNavigationGrid;

[ExecuteInEditMode]
public class NavCell : MonoBehaviour
{
    private tk2dSprite Sprite;
    private MapObjectNavigationGrid.CellType typeCell;
    private int Row;
    private int Column;


    void OnEnable()
    {
        Sprite = GetComponent<tk2dSprite>();
    }

    public void SetTypeCell(MapObjectNavigationGrid.CellType type, int column, int row)
    {
        typeCell = type;
        Row = row;
        Column = column;
        // The sprite is fetched again here, so tinting does not depend on OnEnable having run
        // first.
        Sprite = GetComponent<tk2dSprite>();
        switch (typeCell)
        {
            case MapObjectNavigationGrid.CellType.Close:
                Sprite.color = Color.red;
                break;
            case MapObjectNavigationGrid.CellType.Open:
                Sprite.color = Color.green;
                break;
            case MapObjectNavigationGrid.CellType.Door:
                Sprite.color = Color.blue;
                break;
            case MapObjectNavigationGrid.CellType.Spawn:
                Sprite.color = Color.yellow;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Opens each sibling in go2's row whose column lies between navCell's and go2's, inclusive and
    /// in either order. For example, columns 3 and 6 open columns 3, 4, 5 and 6. navCell's row is
    /// never compared, and every child of the parent is expected to carry a NavCell.
    /// </summary>
    public void SetLineRow(NavCell go2, NavCell navCell)
    {
        for (int j = 0; j < transform.parent.childCount; j++)
        {
            var NavCell = transform.parent.GetChild(j).GetComponent<NavCell>();
            if (NavCell.GetRow() == go2.GetRow())
            {
                if (((NavCell.GetColumn() <= navCell.GetColumn()) && (NavCell.GetColumn() >= go2.GetColumn()))
                    ||
                        ((NavCell.GetColumn() >= navCell.GetColumn()) && (NavCell.GetColumn() <= go2.GetColumn()))
                    )
                {
                    NavCell.SetTypeCell(MapObjectNavigationGrid.CellType.Open);
                }
            }
        }
    }

    /// <summary>
    /// Same as SetLineRow with rows and columns swapped: it matches go2's column and opens the rows
    /// between the two cells inclusive.
    /// </summary>
    public void SetLineColumn(NavCell go2, NavCell navCell)
    {
        for (int j = 0; j < transform.parent.childCount; j++)
        {
            var NavCell = transform.parent.GetChild(j).GetComponent<NavCell>();
            if (NavCell.GetColumn() == go2.GetColumn())
            {
                if (((NavCell.GetRow() <= navCell.GetRow()) && (NavCell.GetRow() >= go2.GetRow()))
                    ||
                        ((NavCell.GetRow() >= navCell.GetRow()) && (NavCell.GetRow() <= go2.GetRow()))
                    )
                {
                    NavCell.SetTypeCell(MapObjectNavigationGrid.CellType.Open);
                }
            }
        }
    }


    /// <summary>
    /// Changes only the type and keeps the stored row and column.
    /// </summary>
    public void SetTypeCell(MapObjectNavigationGrid.CellType type)
    {
        typeCell = type;
        Sprite = GetComponent<tk2dSprite>();
        switch (typeCell)
        {
            case MapObjectNavigationGrid.CellType.Close:
                Sprite.color = Color.red;
                break;
            case MapObjectNavigationGrid.CellType.Open:
                Sprite.color = Color.green;
                break;
            case MapObjectNavigationGrid.CellType.Door:
                Sprite.color = Color.blue;
                break;
            case MapObjectNavigationGrid.CellType.Spawn:
                Sprite.color = Color.yellow;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public int GetRow()
    {
        return Row;
    }

    public int GetColumn()
    {
        return Column;
    }

    public string GetCellInfo()
    {
        return string.Format("R={0} , C={1}", GetRow(), GetColumn());
    }

    public MapObjectNavigationGrid.CellType GetNavCellType()
    {
        return typeCell;
    }
}
