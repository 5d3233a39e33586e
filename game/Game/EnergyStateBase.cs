/*
 * Abstract contract shared by the regular and infinity energy models: each keeps its elapsed time
 * in EnergyTimer and reads and writes its state through the prefs object given at construction.
 */
using UnityEngine;

namespace Game {
    public abstract class EnergyStateBase
    {
        public float EnergyTimer;
        protected readonly Prefs.Data Prefs;

        public abstract void ChangeEnergy(int targetValue, bool forceDropTimer = false);

        public abstract int GetCurrentEnergy();

        public abstract bool IsEnergyOver();

        public abstract int TimeLeftToZero();

        public abstract int LoadEnergyParamsForM3();

        public abstract void DoUpdate();

        public EnergyStateBase(Prefs.Data prefs)
        {
            Prefs = prefs;
        }
    }
}
