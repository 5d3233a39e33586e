/*
 * Routes every energy query and change to one of two models sharing the same prefs: the infinity
 * model while it reports itself on, and otherwise the regular restoring-lives model. The choice is
 * made again on every call, so the switch takes effect as soon as infinity turns on or off.
 * Turning infinity on first fills regular energy to the maximum.
 */
using Map;
using UnityEngine;

namespace Game {
    public class EnergyState : EnergyStateBase
    {
        private readonly LifeEnergyState _lifeEnergyState;
        private readonly InfinityLifeEnergyState _infinityLifeEnergyState;
        public EnergyState(Prefs.Data prefs) : base(prefs)
        {
            _lifeEnergyState = new LifeEnergyState(Prefs);
            _infinityLifeEnergyState = new InfinityLifeEnergyState(Prefs);
        }

        public bool IsEnergyInfinity
        {
            get {
                return _infinityLifeEnergyState.IsOnInfinityEnergy;
            }
        }

        /// <summary>
        /// Example with a restore time of 1800, a maximum of 5, 3 lives and 600 on the timer: 1800
        /// × 2 - 600 = 3000.
        /// </summary>
        public int TimeLeftForFullEnergy
        {
            get {
                if (IsEnergyFull)
                    return 0;
                float energyTimer = IsEnergyInfinity ? _infinityLifeEnergyState.EnergyTimer : _lifeEnergyState.EnergyTimer;
                return GameConfig.LifeRestoreTime * (GameConfig.MaxLifeCount - GetCurrentEnergy()) - Mathf.RoundToInt(energyTimer);
            }
        }

        public bool IsEnergyFull
        {
            get {
                return GetCurrentEnergy() == GameConfig.MaxLifeCount;
            }
        }

        /// <summary>
        /// Formats TimeLeftToZero. In regular mode that is the time until the next life, not until
        /// infinity ends.
        /// </summary>
        public string InfinitySecond
        {
            get {
                return Misc.LeftTimeWithHourToString(TimeLeftToZero());
            }
        }

        /// <summary>
        /// Lives missing from the maximum; 0 while infinity is on, because the infinity model
        /// reports full energy.
        /// </summary>
        public int ToMaxEnergyLeft {
            get {
                return GameConfig.MaxLifeCount - GetCurrentEnergy();
            }
        }

        public override int GetCurrentEnergy() {
            if (IsEnergyInfinity) return _infinityLifeEnergyState.GetCurrentEnergy();
            return _lifeEnergyState.GetCurrentEnergy();
        }

        public override bool IsEnergyOver() {
            if (IsEnergyInfinity) return _infinityLifeEnergyState.IsEnergyOver();
            return _lifeEnergyState.IsEnergyOver();
        }

        public override int TimeLeftToZero() {
            if (IsEnergyInfinity) return _infinityLifeEnergyState.TimeLeftToZero();
            return _lifeEnergyState.TimeLeftToZero();
        }

        public override void ChangeEnergy(int targetValue, bool forceDropTimer = false) {
            if (IsEnergyInfinity)
                _infinityLifeEnergyState.ChangeEnergy(targetValue, forceDropTimer);
            else
                _lifeEnergyState.ChangeEnergy(targetValue, forceDropTimer);
        }

        public override int LoadEnergyParamsForM3()
        {
            if (IsEnergyInfinity)
                return _infinityLifeEnergyState.LoadEnergyParamsForM3();
            return _lifeEnergyState.LoadEnergyParamsForM3();
        }

        public override void DoUpdate() {
            if (IsEnergyInfinity)
                _infinityLifeEnergyState.DoUpdate();
            else
                _lifeEnergyState.DoUpdate();
        }

        /// <summary>
        /// Only acts while infinity is on, so the infinity prefs are not rewritten otherwise.
        /// </summary>
        public void OffEnergyInfinity() {
            if(IsEnergyInfinity) _infinityLifeEnergyState.OffEnergyInfinity();
        }

        /// <summary>
        /// Regular energy is set to the maximum first, so play continues from full lives when
        /// infinity later ends.
        /// </summary>
        public void OnEnergyInfinity(int infinityCount) {
            _lifeEnergyState.ChangeEnergy(GameConfig.MaxLifeCount);
            _infinityLifeEnergyState.OnEnergyInfinity(infinityCount);
        }

        /// <summary>
        /// Stores the infinity elapsed time. The infinity constructor falls back to it when its
        /// stored start timestamp lies ahead of the current RealTime.
        /// </summary>
        public void SaveTimer() {
            _infinityLifeEnergyState.SaveTimer();
        }
    }
}
