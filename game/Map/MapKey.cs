/*
 * Key for a grid cell by row and column, compared by value so that it can serve as a dictionary
 * key.
 */
using System;

namespace Map
{
    public class MapKey : IEquatable<MapKey>
    {
        public MapKey(int row, int column)
        {
            Row = row;
            Column = column;
        }

        public int Row { get; private set; }

        public int Column { get; private set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires an exact type match, so an instance of a subclass never equals a MapKey.
            if (obj.GetType() != GetType()) return false;
            return Equals((MapKey) obj);
        }

        public override int GetHashCode()
        {
            // Row 2, column 5 hashes to 2005. Different keys can share a hash (row 0, column 1000
            // and row 1, column 0 both give 1000), and Equals tells them apart.
            return Row*1000 + Column;
        }

        public bool Equals(MapKey other)
        {
            return other != null && Row == other.Row && Column == other.Column;
        }
    }
}
