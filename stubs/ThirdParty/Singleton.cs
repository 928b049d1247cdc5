// Stand-in for the generic MonoBehaviour singleton of Stan's Assets (SA.Common.Pattern.Singleton<T>), also
// reachable under the bare name Singleton<T>. Instance is the one component of type T: found in the loaded
// scenes, or else created on a new GameObject named after the type and kept across scene loads.
using UnityEngine;

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T sInstance;

        public static T Instance
        {
            get
            {
                // A destroyed component compares equal to null: it is looked up again.
                if (sInstance == null)
                {
                    sInstance = Object.FindObjectOfType<T>();
                    if (sInstance == null)
                    {
                        GameObject go = new GameObject(typeof(T).Name);
                        sInstance = go.AddComponent<T>();
                        Object.DontDestroyOnLoad(go);
                    }
                }
                return sInstance;
            }
        }
    }
}

// The same singleton under the name the game's files use without a using directive.
public abstract class Singleton<T> : SA.Common.Pattern.Singleton<T> where T : MonoBehaviour
{
}
