/*
 * Holds a fence's type and the two grid cells it lies between, copied once from a FenceDescription
 * in the constructor. The setters are private, so these values stay fixed afterwards.
 * GetOrientation works out the direction from the two cells.
 */
using static MatchGame.GameObjectsFactory;

public class FenceModel
{
    public FenceModel(FenceDescription fenceDescription)
    {
        FenceDescription = fenceDescription;

        Type = fenceDescription.m_Type;

        FirstElementRow = fenceDescription.m_FirstElementRow;
        FirstElementColumn = fenceDescription.m_FirstElementColumn;

        SecondElementRow = fenceDescription.m_SecondElementRow;
        SecondElementColumn = fenceDescription.m_SecondElementColumn;
    }

    public FenceDescription FenceDescription { get; private set; }

    public Orientation GetOrientation()
    {
        // Any pair of cells sharing a column is Horizontal and every other pair is Vertical. For
        // example, cells (2,4) and (3,4) give Horizontal, while (2,4) and (2,5) give Vertical.
        if(FirstElementColumn == SecondElementColumn) {
            return Orientation.Horizontal;
        }

        return Orientation.Vertical;
    }

    public FenceType Type { get; private set; }

    public Orientation FenceOrientation { get; private set; }

    public int FirstElementRow { get; private set; }

    public int FirstElementColumn { get; private set; }

    public int SecondElementRow { get; private set; }

    public int SecondElementColumn { get; private set; }

    public enum FenceType
    {
        None,
        Destructible,
        Indestructible
    }

    public enum Orientation
    {
        Vertical,
        Horizontal
    }
}
