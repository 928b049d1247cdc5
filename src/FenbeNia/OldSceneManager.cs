/*
 * Loads Unity scenes asynchronously one at a time, reports progress to UIFramework.Loading each
 * frame, and then records the scene's root object in curRoot.
 */
#region using
using System.Collections;

using UnityEngine;
using UnityEngine.SceneManagement;
#endregion using

namespace FenbeNia
{
    public class OldSceneManager : PrinoToSingletonNewGameObject<OldSceneManager>
    {
        public virtual GameObject curRoot { get; set; }

        public virtual void Start()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void LoadLevel(string levelName, bool add)
        {
            StartCoroutine(_LoadLevel(levelName, add));
        }

        private IEnumerator _LoadLevel(string levelName, bool add)
        {
            // isLoading is static, so a request made while any load is running is dropped, not
            // queued.
            if (isLoading)
            {
                yield break;
            }

            isLoading = true;
            AsyncOperation asyn = null;
            if (add == true)
            {
                asyn = SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);
            }
            else
            {
                asyn = SceneManager.LoadSceneAsync(levelName);
                // A replacing load destroys the previous root as soon as loading begins.
                Destroy(curRoot);
            }

            while (!asyn.isDone)
            {
				StartCoroutine(UIFramework.Instance.Loading(asyn.progress));
                yield return new WaitForSeconds(0.001f);
            }

			StartCoroutine(UIFramework.Instance.Loading(asyn.progress, true));

            yield return asyn;
            isLoading = false;

            // Finds an object named after the scene; curRoot is null if none exists.
            curRoot = GameObject.Find(levelName);
            Debug.Log("curRoot : " + curRoot);
        }

        public static bool isLoading;
    }
}
