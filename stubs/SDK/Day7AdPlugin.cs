// Stand-in for the Day7 ad plugin's Android bridge (Day7AdPlugin.AndroidInterface): runtime permissions.
// There is no Android here. As on a device, the permission is not granted until it has been
// requested; the request grants it and is kept as a file under Application.persistentDataPath, so
// the next launch finds it granted.
using System.IO;
using UnityEngine;

namespace Day7AdPlugin
{
    public static class AndroidInterface
    {
        static string GrantFilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "permission_granted"); }
        }

        public static bool checkPermission()
        {
            return File.Exists(GrantFilePath);
        }

        public static void requestPermission()
        {
            Debug.Log("[Day7AdPlugin] requestPermission");
            File.WriteAllText(GrantFilePath, "granted");
        }
    }
}
