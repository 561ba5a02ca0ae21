using UnityEngine;

/// <summary>
/// One instance, reachable as Instance and kept across scene loads. A second one that wakes while
/// the first exists removes itself.
/// </summary>
public class SingletonMonobehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	static T instance;

	public static T Instance
	{
		get { return instance; }
	}

	protected virtual void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(this);
			return;
		}
		instance = this as T;
		DontDestroyOnLoad(gameObject);
	}
}
