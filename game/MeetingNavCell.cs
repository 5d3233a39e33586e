/*
 * A scene component, active in edit mode too, for one cell of the meeting navigation grid that
 * stores its type and grid position. Each SetTypeCell overload stores the new values and then
 * raises OnStateChanged with this cell, so listeners hear of every change. Unlike NavCell, it does
 * not recolour its sprite.
 */
using System;
using Map;
using UnityEngine;

[ExecuteInEditMode]
public class MeetingNavCell : MonoBehaviour
{
    public event Action<MeetingNavCell> OnStateChanged;

    private tk2dSprite Sprite;
    private MapObjectMeetingNavigationGrid.MeetingNavCellType typeCell;
    private int Row;
    private int Column;

    private void OnEnable()
    {
        Sprite = GetComponent<tk2dSprite>();
    }

    public void SetTypeCell(MapObjectMeetingNavigationGrid.MeetingNavCellType type, int column, int row)
    {
        typeCell = type;
        Row = row;
        Column = column;
        if (OnStateChanged != null)
        {
            OnStateChanged(this);
        }
    }

    /// <summary>
    /// Changes only the type and keeps the stored row and column.
    /// </summary>
    public void SetTypeCell(MapObjectMeetingNavigationGrid.MeetingNavCellType type)
    {
        typeCell = type;

        if (OnStateChanged != null)
        {
            OnStateChanged(this);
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

    public tk2dSprite GetSprite(tk2dSpriteCollectionData collection)
    {
        return Sprite;
    }

    public MapObjectMeetingNavigationGrid.MeetingNavCellType GetNavCellType()
    {
        return typeCell;
    }
}
