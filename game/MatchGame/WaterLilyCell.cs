/*
 * A serializable row/column pair with value equality, so two instances at the same position
 * compare equal and hash alike.
 */
using System;
using UnityEngine;

namespace MatchGame {
    [Serializable]
    public class WaterLilyCell
    {
        [SerializeField]
        private int _row;
        [SerializeField]
        private int _column;
        
        public int Row {
            get { return _row; }
            set { _row = value; }
        }

        public int Column {
            get { return _column; }
            set { _column = value; }
        }
        
        public override bool Equals(object obj) {
            var other = obj as WaterLilyCell;
            if (other == null) {
                return false;
            }
            return _row == other.Row && _column == other.Column;
        }

        protected bool Equals(WaterLilyCell other) {
            return _row == other._row && _column == other._column;
        }

        public override int GetHashCode() {
            // Multiplication binds before XOR, giving (Row*397)^Column; for example, row 1, column
            // 2 gives 397^2 = 399.
            return Row * 397 ^ Column;
        }
    }
}
