/*
 * A serializable record of a conveyor id and one grid cell. Equality and hashing use only row and
 * column, so two cells at the same position compare equal even when their conveyor ids differ.
 */
using System;
using UnityEngine;

namespace MatchGame
{
    [Serializable]
    public class ConveyorCell
    {
        [SerializeField] private int _conveyorId;
        [SerializeField] private int _row;
        [SerializeField] private int _column;

        public int ConveyorId
        {
            get { return _conveyorId; }
            set { _conveyorId = value; }
        }

        public int Row
        {
            get { return _row; }
            set { _row = value; }
        }

        public int Column
        {
            get { return _column; }
            set { _column = value; }
        }

        public override bool Equals(object obj)
        {
            var other = obj as ConveyorCell;
            if (other == null)
                return false;

            return _row == other.Row && _column == other.Column;
        }

        protected bool Equals(ConveyorCell other)
        {
            return _row == other._row && _column == other._column;
        }

        public override int GetHashCode()
        {
            // Row 1, column 2 hashes to 397 ^ 2 = 399. Hashing the same two fields that Equals
            // compares keeps equal cells in the same hash bucket.
            return (Row * 397) ^ Column;
        }
    }
}
