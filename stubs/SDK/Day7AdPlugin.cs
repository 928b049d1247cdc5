// Stand-in for the Day7 ad plugin's Android bridge (Day7AdPlugin.AndroidInterface): runtime permissions.
// There is no Android here, so the permission counts as granted and a request only logs.
using UnityEngine;

namespace Day7AdPlugin
{
    public static class AndroidInterface
    {
        public static bool checkPermission()
        {
            return true;
        }

        public static void requestPermission()
        {
            Debug.Log("[Day7AdPlugin] requestPermission");
        }
    }
}
