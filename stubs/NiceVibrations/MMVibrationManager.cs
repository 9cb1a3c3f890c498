// Stand-in for Nice Vibrations (asset-store package, not on this machine): the vibration motor; logs each haptic.
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { MediumImpact, HeavyImpact }

    public static class MMVibrationManager
    {
        public static void Haptic(HapticTypes type)
        {
            Debug.Log("[MMVibrationManager] haptic " + type);
        }
    }
}
