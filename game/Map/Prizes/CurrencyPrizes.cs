/*
 * Pays out the three currency prizes. Each subclass adds its stored count to one resource of
 * State.current and fires its own tutorial signal once collected. It also names the HUD element
 * the prize flies toward, or null when the map or HUD is missing. Coins and Prestige also expose a
 * static switch, read through AutocollectOn, that every prize of that kind shares.
 */
using Game;
using UnityEngine;

namespace Map.Prizes
{
    /// <summary>A counted prize whose amount goes to one of the player's resources when collected.</summary>
    public class CurrencyPrizeBase : Base
    {
        /// <summary>
        /// Optional; when null the falling fade is skipped.
        /// </summary>
        public SpriteRenderer icon;

        public void SetCount(int count) { m_Count = count; }

        // A prize dropped from the sky fades its icon in while falling.
        protected override void OnMoveStep(float t)
        {
            // Alpha only ever rises to t, so a prize that is already fully visible, or already
            // collected, keeps its look.
            if (IsCollected || icon == null || icon.color.a >= t) return;
            Color c = icon.color;
            c.a = t;
            icon.color = c;
        }

        protected Transform HudTarget(Game.Windows.UnityGui.UnityUISimpleButton button)
        {
            // Null when the map, its HUD or the button is missing, which leaves the prize with no
            // target.
            return map != null && map.m_HUD != null && button != null ? button.transform : null;
        }
    }

    /// <summary>Premium coins.</summary>
    public class Coins : CurrencyPrizeBase
    {
        public static bool Autocollect;
        protected override bool AutocollectOn { get { return Autocollect; } }
        protected override Transform DefaultTarget { get { return map != null && map.m_HUD != null ? HudTarget(map.m_HUD.m_CoinsButton) : null; } }
        protected override void Give() { State.current.PremiumCurrency += m_Count; }
        protected override void OnCollected() { Tutorial.Trigger(Tutorial.Signal.CoinRewardCollected); }
    }

    /// <summary>Magic dust, the game currency.</summary>
    public class Dust : CurrencyPrizeBase
    {
        protected override Transform DefaultTarget { get { return map != null && map.m_HUD != null ? HudTarget(map.m_HUD.m_DustButton) : null; } }
        protected override void Give() { State.current.GameCurrency += m_Count; }
        protected override void OnCollected() { Tutorial.Trigger(Tutorial.Signal.DustRewardCollected); }
    }

    /// <summary>Prestige points.</summary>
    public class Prestige : CurrencyPrizeBase
    {
        public static bool Autocollect;
        protected override bool AutocollectOn { get { return Autocollect; } }
        /// <summary>
        /// Takes the plain value out of the SafeInt; otherwise the same as the inherited int
        /// overload.
        /// </summary>
        public void SetCount(SafeInt count) { m_Count = count.Val; }
        protected override Transform DefaultTarget { get { return map != null && map.m_HUD != null && map.m_HUD.m_PrestigeProgress != null ? map.m_HUD.m_PrestigeProgress.transform : null; } }
        protected override void Give() { State.current.Prestige += m_Count; }
        protected override void OnCollected() { Tutorial.Trigger(Tutorial.Signal.PrestigeRewardCollected); }
    }
}
