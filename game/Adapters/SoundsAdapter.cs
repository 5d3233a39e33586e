/*
 * Sends match-3 sound requests to the game's audio objects and holds no state of its own besides a
 * read-only list of sound keys. PlaySound forwards a known key as the same clip name to
 * GameControllerBase.MusicEditor, except one key that goes to the SoundController singleton
 * instead. PlayFlyTargetSound turns an element key into a clip name, with a generic fallback.
 * SetMuteSfx is the only method that checks for a controller instance before reaching MusicEditor;
 * the play methods call it directly.
 */
using System.Collections.Generic;
using Adapters;
using Game;
using MatchGame;
using UnityEngine;

namespace Adapters
{
    /// <summary>
    /// Every member that does work is static, so callers use the class name and never need an
    /// instance.
    /// </summary>
    public class SoundsAdapter
    {
        /// <summary>
        /// Lists the known sound keys with sequential indices. PlaySound does not consult this map;
        /// its switch holds its own list.
        /// </summary>
        private static Dictionary<string, int> matchSoundsDictionary = new Dictionary<string, int>()
        {
            {"VictoryCreateSuperCell", 0},
            {"SwapGameElementSound", 1},
            {"FlyToTargetSound", 2},
            {"CreateSuperCellSound", 3},
            {"DestroyMatchOrOneElement", 4},
            {"IceLevelDown", 5},
            {"BoxLevelDown", 6},
            {"CarpetLevelDown", 7},
            {"DestroyChain", 8},
            {"GraniteLevelDown", 9},
            {"FlyStarSound", 10},
            {"ExplosionSuperSF5HV", 11},
            {"ExplosionSuperSF5", 12},
            {"ExplosionSuperSF6", 13},
            {"ExplosionSuperSF7", 14},
            {"ExplosionSuperSF4", 15},
            {"DestroyElementStar", 16},
            {"ExplosionTwoBonusStars", 17},
            {"CreateSun", 18},
            {"LampLevelUP", 19},
            {"VictoryInM3", 20},
            {"AnimateChain", 21},
            {"CellFall", 22},
            {"Teleport", 23},
            {"DefeatInM3", 24},
            {"ClickAllButton", 25},
            {"BonusHammer", 26},
            {"TapHammer", 27},
            {"crystal", 28},
            {"jar", 29},
            {"sand spread", 30},
            {"sand down", 31},
            {"stoneLevelDown", 32},
            {"frog", 33},
            {"SandBank", 34},
            {"pearlTouch", 35},
            {"Destroy Flower", 36},
            {"Flower", 37},
            {"secretsBox", 38},
            {"bottomLine", 39},
            {"changeOk", 40}
        };
        /// <summary>
        /// The constructor sets nothing, and an instance gives access to no extra behaviour,
        /// because all methods and the key map are static.
        /// </summary>
        public SoundsAdapter()
        {
        }

        /// <summary>
        /// Does nothing until a GameControllerBase instance exists.
        /// </summary>
        public static void SetMuteSfx( bool value)
        {
            // The condition depends on the instance converting to bool, so a missing or unset
            // controller skips the call rather than reaching MusicEditor.
            if (GameControllerBase.Instance)
            {
                // MusicEditor is reached through the type, not through the checked instance; the
                // instance serves only as the presence test.
                GameControllerBase.MusicEditor.SetMuteSfx(value);
            }
        }

        /// <summary>
        /// Most keys are passed unchanged to MusicEditor, which assumes GameControllerBase is set
        /// up. An unknown key is silently ignored.
        /// </summary>
        public static void PlaySound(string Key)
        {
            // The string switch matches case-sensitively, so "Crystal" or "Jar" would not match
            // "crystal" or "jar" and would drop to default. A null Key also goes to default and
            // plays nothing.
            switch (Key)
            {
                // This is the only case whose key is not passed to MusicEditor.
                case "VictoryCreateSuperCell":
                    // This key switches the sound controller to victory mode instead of playing a
                    // clip.
                    Singleton<Game.SoundController>.Instance.SwitchSoundMatch3ToVictory();
                    break;
                case "SwapGameElementSound":
                    // Adding a sound needs a new case here. An entry added only to
                    // matchSoundsDictionary has no effect on playback.
                    GameControllerBase.MusicEditor.PlaySound("SwapGameElementSound");
                    break;
                case "FlyToTargetSound":
                    GameControllerBase.MusicEditor.PlaySound("FlyToTargetSound");
                    break;
                case "CreateSuperCellSound":
                    GameControllerBase.MusicEditor.PlaySound("CreateSuperCellSound");
                    break;
                case "DestroyMatchOrOneElement":
                    GameControllerBase.MusicEditor.PlaySound("DestroyMatchOrOneElement");
                    break;
                case "IceLevelDown":
                    GameControllerBase.MusicEditor.PlaySound("IceLevelDown");
                    break;
                case "BoxLevelDown":
                    GameControllerBase.MusicEditor.PlaySound("BoxLevelDown");
                    break;
                case "CarpetLevelDown":
                    GameControllerBase.MusicEditor.PlaySound("CarpetLevelDown");
                    break;
                case "DestroyChain":
                    GameControllerBase.MusicEditor.PlaySound("DestroyChain");
                    break;
                case "GraniteLevelDown":
                    GameControllerBase.MusicEditor.PlaySound("GraniteLevelDown");
                    break;
                case "FlyStarSound":
                    GameControllerBase.MusicEditor.PlaySound("FlyStarSound");
                    break;
                case "ExplosionSuperSF5HV":
                    GameControllerBase.MusicEditor.PlaySound("ExplosionSuperSF5HV");
                    break;
                case "ExplosionSuperSF5":
                    GameControllerBase.MusicEditor.PlaySound("ExplosionSuperSF5");
                    break;
                case "ExplosionSuperSF6":
                    GameControllerBase.MusicEditor.PlaySound("ExplosionSuperSF6");
                    break;
                case "ExplosionSuperSF7":
                    GameControllerBase.MusicEditor.PlaySound("ExplosionSuperSF7");
                    break;
                case "ExplosionSuperSF4":
                    GameControllerBase.MusicEditor.PlaySound("ExplosionSuperSF4");
                    break;
                case "DestroyElementStar":
                    GameControllerBase.MusicEditor.PlaySound("DestroyElementStar");
                    break;
                case "ExplosionTwoBonusStars":
                    GameControllerBase.MusicEditor.PlaySound("ExplosionTwoBonusStars");
                    break;
                case "CreateSun":
                    GameControllerBase.MusicEditor.PlaySound("CreateSun");
                    break;
                case "LampLevelUP":
                    GameControllerBase.MusicEditor.PlaySound("LampLevelUP");
                    break;
                case "VictoryInM3":
                    GameControllerBase.MusicEditor.PlaySound("VictoryInM3");
                    break;
                case "AnimateChain":
                    GameControllerBase.MusicEditor.PlaySound("AnimateChain");
                    break;
                case "CellFall":
                    GameControllerBase.MusicEditor.PlaySound("CellFall");
                    break;
                case "Teleport":
                    GameControllerBase.MusicEditor.PlaySound("Teleport");
                    break;
                case "DefeatInM3":
                    GameControllerBase.MusicEditor.PlaySound("DefeatInM3");
                    break;
                case "ClickAllButton":
                    GameControllerBase.MusicEditor.PlaySound("ClickAllButton");
                    break;
                case "BonusHammer":
                    GameControllerBase.MusicEditor.PlaySound("BonusHammer");
                    break;
                case "TapHammer":
                    GameControllerBase.MusicEditor.PlaySound("TapHammer");
                    break;
                // The keys from here on mix lowercase and camelCase names, and each one is
                // forwarded exactly as written.
                case "crystal":
                    GameControllerBase.MusicEditor.PlaySound("crystal");
                    break;
                case "jar":
                    GameControllerBase.MusicEditor.PlaySound("jar");
                    break;
                // Some keys contain spaces and must match the clip names exactly.
                case "sand spread":
                    // "sand spread" and "sand down" are separate clips that differ only in the
                    // word after the space.
                    GameControllerBase.MusicEditor.PlaySound("sand spread");
                    break;
                case "sand down":
                    GameControllerBase.MusicEditor.PlaySound("sand down");
                    break;
                case "stoneLevelDown":
                    GameControllerBase.MusicEditor.PlaySound("stoneLevelDown");
                    break;
                case "frog":
                    GameControllerBase.MusicEditor.PlaySound("frog");
                    break;
                case "SandBank":
                    GameControllerBase.MusicEditor.PlaySound("SandBank");
                    break;
                case "pearlTouch":
                    GameControllerBase.MusicEditor.PlaySound("pearlTouch");
                    break;
                // "Destroy Flower" and "Flower" are separate clips, so the exact key decides which
                // one plays.
                case "Destroy Flower":
                    GameControllerBase.MusicEditor.PlaySound("Destroy Flower");
                    break;
                case "Flower":
                    GameControllerBase.MusicEditor.PlaySound("Flower");
                    break;
                case "secretsBox":
                    GameControllerBase.MusicEditor.PlaySound("secretsBox");
                    break;
                case "bottomLine":
                    GameControllerBase.MusicEditor.PlaySound("bottomLine");
                    break;
                // This last case matches the highest index, 40, in matchSoundsDictionary.
                case "changeOk":
                    GameControllerBase.MusicEditor.PlaySound("changeOk");
                    break;
                // Every key in matchSoundsDictionary has a case above, so only keys outside that
                // map reach this branch.
                default:
                    break;
            }
           
        }

        /// <summary>
        /// Picks a fly-to-target sound by element key. Any unlisted key falls back to the generic
        /// FlyToTargetSound.
        /// </summary>
        public static void PlayFlyTargetSound(string Key)
        {
            // Here the key names an element, not a clip, and two of the three mapped clip names
            // differ from their keys.
            switch (Key)
            {
                // This key is compared with the namespace included, unlike the other cases.
                case "MatchGame.GameElementCrystalBall":
                     // The crystal ball element plays "fly jar", not the "crystal" clip that
                     // PlaySound uses for its own key.
                     GameControllerBase.MusicEditor.PlaySound("fly jar");
                    break;
                // Without the namespace prefix this key does not match a namespaced element name,
                // which would fall through to the generic sound.
                case "GameElementChipMoves":
                    GameControllerBase.MusicEditor.PlaySound("chip_moves");
                    break;
                // This is the one mapping whose clip name is identical to its key.
                case "butterfly":
                    GameControllerBase.MusicEditor.PlaySound("butterfly");
                    break;
                default:
                    // A null Key also lands here, so any call, even an empty or null one, plays
                    // some fly sound as long as MusicEditor is reachable.
                    GameControllerBase.MusicEditor.PlaySound("FlyToTargetSound");
                    break;
               
            }
        }

    }
}
