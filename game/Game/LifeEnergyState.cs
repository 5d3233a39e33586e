/*
 * Regular lives model: the energy count lives in prefs under "energy", with the maximum as
 * default. A timestamp marks the start of the current restore period, and one life is added for
 * each full LifeRestoreTime while energy is below the maximum. The constructor grants lives that
 * were earned while the game was closed, and DoUpdate continues the count from frame time.
 */
using UnityEngine;

namespace Game {
    public class LifeEnergyState : EnergyStateBase
    {
        public LifeEnergyState(Prefs.Data prefs) : base(prefs)
        {
            double timeStamp = prefs.Get<double>("life_energy_time");
            float energyTimer = (float)(State.current.RealTime - timeStamp);

            // Example with a restore time of 1800: 4000 elapsed grants 2 lives and leaves 400 on
            // the timer. ChangeEnergy then stores RealTime - 400 as the new timestamp.
            int restoredLifesCount = Mathf.FloorToInt(energyTimer / GameConfig.LifeRestoreTime);
            EnergyTimer = energyTimer - restoredLifesCount * GameConfig.LifeRestoreTime;
            if (restoredLifesCount > 0)
            {
                ChangeEnergy(GetCurrentEnergy() + restoredLifesCount, true);
            }
        }

        public sealed override int GetCurrentEnergy()
        {
            return Prefs.Get<int>("energy", GameConfig.MaxLifeCount);
        }

        public override bool IsEnergyOver()
        {
            return GetCurrentEnergy() == 0;
        }

        public override int TimeLeftToZero()
        {
            return GameConfig.LifeRestoreTime - Mathf.RoundToInt(EnergyTimer);
        }

        public override int LoadEnergyParamsForM3()
        {
            return Prefs.Get<int>("energy", GameConfig.MaxLifeCount);
        }

        public override void DoUpdate()
        {
            if (GetCurrentEnergy() < GameConfig.MaxLifeCount)
            {
                // Uses unscaled frame time, so slowing game time does not slow restoring.
                EnergyTimer += Time.unscaledDeltaTime;
                if (EnergyTimer > GameConfig.LifeRestoreTime)
                {
                    EnergyTimer -= GameConfig.LifeRestoreTime;
                    ChangeEnergy(GetCurrentEnergy() + 1, true);
                }
            }
            else
            {
                // At full energy the timer stays at 0, so a restore period starts fresh when a
                // life is spent.
                EnergyTimer = 0;
            }
        }

        public sealed override void ChangeEnergy(int targetValue, bool forceDropTimer = false)
        {
            int previousValue = GetCurrentEnergy();
            // Targets are clamped to the range 0 to MaxLifeCount, e.g. 7 with a maximum of 5
            // stores 5.
            targetValue = Mathf.Clamp(targetValue, 0, GameConfig.MaxLifeCount);
            if (GetCurrentEnergy() != targetValue)
            {
                Prefs.Set("energy", (int)targetValue);
                // The timestamp is moved only when forced or when leaving full energy. Spending a
                // life below the maximum keeps the restore period that is already running.
                if (forceDropTimer || previousValue == GameConfig.MaxLifeCount)
                {
                    if (targetValue < previousValue && targetValue == GameConfig.MaxLifeCount)
                    {
                        EnergyTimer = 0;
                    }
                    Prefs.Set("life_energy_time", State.current.RealTime - EnergyTimer);
                }
            }
            // Saves even when the value did not change.
            Prefs.Save(false);
        }
    }
}
