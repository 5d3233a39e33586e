/*
 * Holds small stateless helpers for the match-3 code. The game-mode check reads one PlayerPrefs
 * integer. The Unix time helpers convert between DateTime and whole seconds since the UTC epoch.
 * The cell checks all go through ElementIn and Holds, which reduce a cell to its element model and
 * compare its type. Nothing here keeps state besides the stored mode and the shared generator
 * ShuffleList draws from.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MatchGame
{
    // Helpers shared by the match-3 code: what a cell holds, the game mode the match scene runs in
    // (the tester and editor scenes mark it), Unix time stamps, shuffles and pattern matrices.
    public static class Common
    {
        public enum GameMode { Normal, TesterMode, EditorMode }

        /// <summary>
        /// Stored as the enum's int; a missing key reads as Normal.
        /// </summary>
        private const string GameModeKey = "match3_game_mode";
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        // ---- game mode ----

        public static bool IsInGameState(GameMode mode)
        {
            return PlayerPrefs.GetInt(GameModeKey, (int)GameMode.Normal) == (int)mode;
        }

        public static void ClearGameStatus()
        {
            // Afterwards IsInGameState(GameMode.Normal) is true.
            PlayerPrefs.DeleteKey(GameModeKey);
        }

        // ---- time ----

        public static int DateTimeToUnixTimeStamp(DateTime time)
        {
            // Local and unspecified times are converted to UTC first, so the same moment gives the
            // same stamp from either kind.
            DateTime utc = time.Kind == DateTimeKind.Utc ? time : time.ToUniversalTime();
            // Fractions are floored: 90.7 s after the epoch gives 90, and 0.5 s before it gives
            // -1.
            return (int)Math.Floor((utc - Epoch).TotalSeconds);
        }

        public static DateTime UnixTimeStampToDateTime(int timeStamp)
        {
            // Returned as local time; passing it back through DateTimeToUnixTimeStamp gives the
            // same whole seconds.
            return Epoch.AddSeconds(timeStamp).ToLocalTime();
        }

        // ---- lists and matrices ----

        // A shuffled copy, drawn from the seeded logic generator so replays shuffle alike.
        public static List<T> ShuffleList<T>(List<T> list)
        {
            // Copies first, so the caller's list keeps its order.
            List<T> result = new List<T>(list);
            for (int i = result.Count - 1; i > 0; i--)
            {
                // j runs 0..i inclusive, so an element may stay where it is; each pass fixes
                // position i for good.
                int j = Rand.Logic.Next(0, i + 1);
                T tmp = result[i];
                result[i] = result[j];
                result[j] = tmp;
            }
            return result;
        }

        // [rows, columns] turned a quarter clockwise into [columns, rows].
        public static bool[,] RotateMatrixClockwise(bool[,] matrix)
        {
            int rows = matrix.GetLength(0), columns = matrix.GetLength(1);
            bool[,] result = new bool[columns, rows];
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < columns; c++)
                    result[c, rows - 1 - r] = matrix[r, c];
            return result;
        }

        // ---- what a cell holds ----

        private static GameElementBase ElementIn(CellView cell)
        {
            // A null cell, or a cell with no element, gives null, so every type check below
            // answers false for it.
            if (cell == null || cell.ElementView == null)
                return null;
            return cell.ElementView.ElementModel;
        }

        private static bool Holds(CellView cell, GameElementBase.ElementType type)
        {
            GameElementBase element = ElementIn(cell);
            return element != null && element.GetElementType() == type;
        }

        public static bool IsColor6InCell(CellView cell) { return Holds(cell, GameElementBase.ElementType.Color6); }
        public static bool IsStoneInCell(CellView cell) { return Holds(cell, GameElementBase.ElementType.Stone); }
        public static bool isMultiStone(CellView cell) { return Holds(cell, GameElementBase.ElementType.MultilevelStone); }
        public static bool IsSuperInCell(CellView cell) { return Holds(cell, GameElementBase.ElementType.Super); }
        public static bool IsBallonInCell(CellView cell) { return Holds(cell, GameElementBase.ElementType.Balloon); }
        public static bool IsWeightInCell(CellView cell) { return Holds(cell, GameElementBase.ElementType.Weight); }
        public static bool IsLampInCell(CellView cell) { return Holds(cell, GameElementBase.ElementType.Lamp); }
        /// <summary>
        /// Same test as IsStarBonusInCell under another name.
        /// </summary>
        public static bool IsBonusStarInCell(CellView cell) { return Holds(cell, GameElementBase.ElementType.StarBonus); }
        public static bool IsStarBonusInCell(CellView cell) { return Holds(cell, GameElementBase.ElementType.StarBonus); }
        public static bool IsBoxInCell(CellView cell) { return Holds(cell, GameElementBase.ElementType.Box); }
        public static bool IsIceInCell(CellView cell) { return Holds(cell, GameElementBase.ElementType.Ice); }
        public static bool IsSandInCell(CellView cell) { return Holds(cell, GameElementBase.ElementType.Sand); }
        public static bool IsGunInCell(CellView cell) { return Holds(cell, GameElementBase.ElementType.Gun); }
        public static bool IsPearlBankInCell(CellView cell) { return Holds(cell, GameElementBase.ElementType.PearlBank); }
        public static bool IsChipMovesInCell(CellView cell) { return Holds(cell, GameElementBase.ElementType.ChipMoves); }
        public static bool IsFlowerInCell(CellView cell) { return Holds(cell, GameElementBase.ElementType.Flower); }
        public static bool IsSandBankInCell(CellView cell) { return Holds(cell, GameElementBase.ElementType.SandBank); }
        public static bool IsSecretBoxInCell(CellView cell) { return Holds(cell, GameElementBase.ElementType.SecretsBox); }
        public static bool IsCrowdElementInCell(CellView cell) { return Holds(cell, GameElementBase.ElementType.Crowd); }

        public static bool IsCrystalBallTypeInCell(CellView cell, GameElementCrystalBall.CrystalBallType type)
        {
            // Any other element, or none, gives false; only a crystal ball of the given kind
            // matches.
            GameElementCrystalBall ball = ElementIn(cell) as GameElementCrystalBall;
            return ball != null && ball.Type == type;
        }

        // A colour element whose colour is one of the level's colour goals.
        public static bool IsColorTarget(CellView cell)
        {
            if (!IsColor6InCell(cell))
                return false;
            // Only the colour view can check the level's goals; the matched goal type is not used.
            GameElementColorView view = cell.ElementView as GameElementColorView;
            TargetController.TargetType targetType;
            return view != null && view.IsColorElementInTargets(out targetType);
        }
    }
}
