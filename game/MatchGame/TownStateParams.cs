/*
 * Holds the player's energy as a value-type bundle of town state parameters.
 */
using UnityEngine;

namespace MatchGame
{
    public struct TownStateParams
    {
        public int PlayerEnergy { get; set; }
    }
}
