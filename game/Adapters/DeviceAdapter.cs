/*
 * Static device helpers: a device counts as low-end when its YearClass year is below 2015, and
 * Vibrate calls Handheld.Vibrate at most once per m_deltaT seconds of Time.time, and not at all
 * after EnableVibration(false).
 */
using UnityEngine;
using Game.Obbero.DeviceInfo;
namespace Adapters
{
    public class DeviceAdapter
    {

        [SerializeField, Tooltip("minimum time to vibration")]
        static float m_deltaT = 0.2f;
        private static float m_CurrentdeltaT = 0;

        private static bool _enableVibration = true;
        
        public static bool IsLowDevice()
        {
            return DeviceYearClass() < 2015;
        }

        public static void EnableVibration(bool value)
        {
            _enableVibration = value;
        }
        
        public static void Vibrate()
        {
            if (!_enableVibration)
            {
                return;
            }
            // With a last vibration at 1.0 s and a gap of 0.2 s, a call at 1.15 s is skipped and a
            // call at 1.25 s vibrates and records 1.25.
            if (Time.time - m_CurrentdeltaT > m_deltaT)
            {
                Handheld.Vibrate();
                m_CurrentdeltaT = Time.time;
            }
        }
        
        public static int DeviceYearClass()
        {
            return YearClass.get();
        }
    }
}
