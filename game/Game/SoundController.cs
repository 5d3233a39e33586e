/*
 * Keeps the player's music, sound-effect and vibration settings in Prefs and pushes them to
 * SoundManager, SoundsAdapter and DeviceAdapter. It also switches the music connection between
 * map, puzzle, victory and town destruction. Each setter stores its flag, applies it and saves
 * Prefs straight away; Awake reapplies the stored flags at startup.
 */
using UnityEngine;
using Adapters;

namespace Game
{
    public class SoundController : Singleton<SoundController>
    {
        public void Awake()
        {
            bool isMusicMuted = SoundController.isMusicMuted();
            MuteMusic(isMusicMuted);

            bool isSfxMuted = SoundController.isSfxMuted();
            MuteSfx(isSfxMuted);

            bool isVibrationDisable = SoundController.isVibrationDisable();
            DisableVibration(isVibrationDisable);
        }

        // Music mute (start)
        public static bool isMusicMuted()
        {
            return Prefs.Get<bool>("isMusicMuted", false);
        }

        public static void MuteMusic(bool value)
        {
            Prefs.Set("isMusicMuted", value);
            SoundManager.MuteMusic(value);
            Prefs.Save(false, false);
        }

        /// <summary>
        /// Flips the stored music flag and applies the new value.
        /// </summary>
        public static void MuteMusic()
        {
            bool curState = isMusicMuted();
            MuteMusic(!curState);
        }

        // SFX (start)
        public static bool isSfxMuted()
        {
            return Prefs.Get<bool>("isSoundMuted", false);
        }

        /// <summary>
        /// Sound effects are muted in both SoundManager and SoundsAdapter, and the flag is stored
        /// under isSoundMuted.
        /// </summary>
        public static void MuteSfx(bool value)
        {
            Prefs.Set("isSoundMuted", value);
            SoundManager.MuteSFX(value);
            SoundsAdapter.SetMuteSfx(value);
            Prefs.Save(false, false);
        }

        public static void MuteSfx()
        {
            bool curState = isSfxMuted();
            MuteSfx(!curState);
        }
        // SFX (end)

        // Envirounment (start)
        public void SwitchSoundEnvirounmentToTown()
        {
            // Reapplies the stored music flag, then crossfades to the map connection over a
            // duration of 4.
            MuteMusic(isMusicMuted());
            SoundManager.SetCrossDuration(4);
            SoundManager.PlayConnection("Map");
        }

        /// <summary>
        /// Sets no cross duration, so the puzzle connection uses whichever duration was set last.
        /// </summary>
        public void SwitchSoundEnvirounmentToMatch3()
        {
            MuteMusic(isMusicMuted());
            SoundManager.PlayConnection("Puzzle");
            SoundsAdapter.SetMuteSfx(isSfxMuted());
        }

        public void SwitchSoundMatch3ToVictory()
        {
            SoundManager.SetCrossDuration(1);
            SoundManager.PlayConnection("VictoryCreateSuperCell");
        }

        public void SwitchSoundEnvironmentToTownDestroy()
        {
            SoundManager.SetCrossDuration(1);
            SoundManager.PlayConnection("DestroyTown");
        }
        // Envirounment (end)

        // Vibration (start)
        public static void DisableVibration(bool value)
        {
            // The stored flag says "disabled", so EnableVibration gets its opposite.
            Prefs.Set("isVibrationDisable", value);
            DeviceAdapter.EnableVibration(!value);
            Prefs.Save(false, false);
        }

        public static bool isVibrationDisable()
        {
            // A missing key reads as true, so vibration starts disabled until it is turned on.
            return Prefs.Get<bool>("isVibrationDisable", true);
        }
        // Vibration (end)
    }
}
