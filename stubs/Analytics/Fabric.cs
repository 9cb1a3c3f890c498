// Stand-in for the Fabric SDK (crash reporting service, not rebuilt): logs its start.
using UnityEngine;

namespace Fabric.Runtime
{
    public static class Fabric
    {
        public static void Initialize()
        {
            Debug.Log("Fabric: initialised");
        }
    }
}
