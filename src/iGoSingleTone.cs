using UnityEngine;

public class iGoSingleTone<T> : MonoBehaviour where T : MonoBehaviour 
{
	protected static T s_instance = null;
	
	public static T Instance{
		get{
			return s_instance;
		}
	}

	protected virtual void Awake()
	{
		// A second copy of the component destroys its whole GameObject.
		if(s_instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}

		// Takes whatever instance the scene search finds first.
		s_instance = (T)FindObjectOfType(typeof(T));
		
		if(s_instance == null)
		{
            Debug.LogError ("an instance of " + typeof(T) + "is need in the scene, but ther is none.");
		}
	}

	
	protected virtual void OnDisable()
	{
		// Disabling the instance also clears Instance, so it reads null until another Awake runs.
		// A duplicate that destroys itself leaves the instance in place.
		if(Instance == this)
			s_instance = null;
	}

	protected virtual void OnDestroy()
	{
		if(Instance == this)
			s_instance = null;
	}
}
