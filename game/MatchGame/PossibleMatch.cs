/*
 * Holds one hint candidate: the cell to move, the cell it pairs with, the cells highlighted with
 * it, and whether the candidate is valid.
 */
using System.Collections.Generic;
using DG.Tweening;
using MatchGame;
using UnityEngine;
using static MatchGame.GameControllerBase;

namespace MatchGame
{
    public class PossibleMatch
    {
        public List<CellView> BaseCells;
        public CellView MissingCell;
        public CellView PossibleCell;
        
        public bool IsHavePossibleMatch = false;

        public int _offset1;
        public int _offset2;
        
        public int _priority;
        
        public CellView _newCenterCell;
        
    }
}
