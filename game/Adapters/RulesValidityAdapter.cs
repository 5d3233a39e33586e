/*
 * Both validity overloads return true for any input, and the onError callback is never called.
 */
using System;



using MatchGame;
using static MatchGame.GameObjectsFactory;

using UnityEngine;

namespace Adapters
{
    public static class RulesValidityAdapter
    {
        public static bool IsLevelValidity(GameFieldDescription field, Action<string,string> onError)
        {
            return true;
        }

        public static bool IsLevelValidity()
        {
            return true;
        }

     
    }
}
