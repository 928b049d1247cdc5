/*
 * Three singleton helpers. PrinoToSingleton holds an eagerly created plain object that SetInstance
 * can replace. PrinoToSingletonGameObject finds an existing scene component on first access and
 * destroys later duplicates in Awake. PrinoToSingletonNewGameObject creates a GameObject with the
 * component when none is found. Each closed generic type keeps its own static field.
 */
using UnityEngine;

namespace FenbeNia{
	[System.Serializable]
	public class PrinoToSingleton<T> where T : class, new() 
	{
		public PrinoToSingleton()
		{
			Debug.Log (this.GetType() +  "(Class) instance created.");
		}

		/// <summary>
		/// Built when the type's statics initialize, so the constructor's log line appears then.
		/// </summary>
		static T instance = new T();
		public static T Instance{
			get{
				return instance;
			}
		}

		static public void SetInstance(T newInstance){
			instance = newInstance;
		}
	}

	/// <summary>
	/// Should be attached to singleton instance gameobject.
	/// </summary>
	public class PrinoToSingletonGameObject<T> : MonoBehaviour where T : MonoBehaviour 
	{
		
		static T instance;
		public static T Instance {
			get {
				
				if (instance == null) {
					instance = FindObjectOfType (typeof(T)) as T;
					// When several exist, this logs an error and returns the first found, skipping
					// the found or not-found log. That instance stays cached.
					if (FindObjectsOfType (typeof(T)).Length > 1) {
						Debug.LogError ("[Singleton] Something went really wrong  - there should never be more than 1 singleton! Reopening the scene might fix it.");
						return instance;
					}

					if (instance != null) {
						Debug.Log ("[ PrinoTo F/W Log ] " + typeof(T) + "(Component) instance found.");
					} else {
						Debug.LogError ("[ PrinoTo F/W Log ] " + typeof(T) + "(Component) instance not found.");
					}
				}
				
				return instance;
			}
		}

		/// 중복된 인스턴스 삭제하기. 
		protected virtual void Awake ()
		{
			// The getter runs the lookup first, so any component other than the cached one
			// destroys its whole GameObject at once.
			if (Instance != null)
				if (instance != this) {
					Debug.LogWarning ("[ PrinoTo F/W Log ] " + this.name + "(" + this.GetInstanceID () + ") Destroyed by " + typeof(T));
					DestroyImmediate (this.gameObject);
				}
				
		}
	}

	
	/// <summary>
	/// Singleton for MonoBehavior class. It will create a gameobject if it does not exit
	/// </summary>
	public class PrinoToSingletonNewGameObject<T> : PrinoToSingletonGameObject<T> where T : PrinoToSingletonGameObject<T> 
	{
		/// <summary>
		/// Hides the base field, so this Instance and the base Instance cache separately.
		/// </summary>
		static T instance;
		public static new  T Instance {
			get {
				if (instance == null) {
					instance = FindObjectOfType (typeof(T)) as T;
					if (instance != null) {
						Debug.Log("[ PrinoTo F/W Log ] "+ instance.name + "(GameObject) instance found.");
					} else {
						// The new GameObject is named after T.
						instance = new GameObject (typeof(T).Name).AddComponent<T> ();
						Debug.Log("[ PrinoTo F/W Log ] "+ instance.name + "(GameObject) instance created & Added.");
					}
				}
				return instance;
			}
		}
	}
}
