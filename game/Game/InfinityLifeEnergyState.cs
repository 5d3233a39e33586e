/*
 * Infinite-energy model: while on, energy always reads as full and never runs out, and EnergyTimer
 * counts up toward _infinityTimeCount. Once the timer passes that limit, DoUpdate switches
 * infinity off. Start time, total duration and the on flag are kept in prefs, so the countdown
 * continues across restarts.
 */
using Map;
using UnityEngine;

namespace Game
{
    public class InfinityLifeEnergyState : EnergyStateBase
    {
        public bool IsOnInfinityEnergy { get; private set;}
        private int _infinityTimeCount;

        public InfinityLifeEnergyState(Prefs.Data prefs) : base(prefs)
        {
            double timeStamp = prefs.Get<double>("infinity_energy_time");
            var timeEnd = prefs.Get<float>("TimeEnd");
            // Elapsed time is measured from the stored start timestamp. If that timestamp lies
            // ahead of RealTime, the value saved by SaveTimer under "TimeEnd" is used instead.
            float energyTimer = (float)(State.current.RealTime - timeStamp);
            _infinityTimeCount = prefs.Get<int>("infinity_timer");
            IsOnInfinityEnergy = prefs.Get<bool>("is_infinity_energy");
            // When infinity is off, the stored duration and timer are reset to 0.
            if(!IsOnInfinityEnergy)
                OffEnergyInfinity();
            if (energyTimer < 0)
                energyTimer = timeEnd;
            EnergyTimer = energyTimer;
        }

        public override void ChangeEnergy(int targetValue, bool forceDropTimer = false)
        {
            // Only a target of 0 has an effect: it ends infinity at once. Any other value is
            // ignored.
            if(targetValue == 0) OffEnergyInfinity();
        }

        public override int GetCurrentEnergy()
        {
            return GameConfig.MaxLifeCount;
        }

        public override bool IsEnergyOver()
        {
            return false;
        }

        /// <summary>
        /// Example: 3600 granted and 1200 elapsed leave 2400.
        /// </summary>
        public override int TimeLeftToZero()
        {
            return _infinityTimeCount - Mathf.RoundToInt(EnergyTimer);
        }

        public override int LoadEnergyParamsForM3()
        {
            return GameConfig.MaxLifeCount;
        }

        public override void DoUpdate()
        {
            EnergyTimer += Time.unscaledDeltaTime;

            if (EnergyTimer <= _infinityTimeCount) return;
            OffEnergyInfinity();
        }

        public void OffEnergyInfinity()
        {
            _infinityTimeCount = 0;
            EnergyTimer = 0;
            InfinityParams(false, 0);
        }

        private void InfinityParams(bool infinity, int time)
        {
            IsOnInfinityEnergy = infinity;
            Prefs.Set("is_infinity_energy", infinity);
            Prefs.Set("infinity_timer", time);
        }

        /// <summary>
        /// Granting while already on keeps the running timer and adds the seconds, so durations
        /// stack. The stored start is set to now minus elapsed, so a restart recomputes the same
        /// elapsed time.
        /// </summary>
        public void OnEnergyInfinity(int second)
        {
            if (!IsOnInfinityEnergy)
                EnergyTimer = 0;
            
            double currentTimeStamp = State.current.RealTime - EnergyTimer;
            Prefs.Set("infinity_energy_time", currentTimeStamp);
            _infinityTimeCount += second;
            InfinityParams(true, _infinityTimeCount);
            // Re-initialises the HUD counter beside the life button, if one is present, so it
            // shows the new duration.
            var infinityCounter = Singleton<Map.Map>.Instance.m_HUD.m_LifeButton.GetComponentInParent<EnergyTimerCounter>();
            if(infinityCounter != null) infinityCounter.Init();
        }

        public void SaveTimer()
        {
            Prefs.Set("TimeEnd", EnergyTimer);
        }
    }
}
