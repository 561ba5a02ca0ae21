using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Exposes only a static count; no per-instance state is held here.
/// </summary>
public class GameInfo : MonoBehaviour {

	// Integer counting the levels available.
	public static int levelCount = 5;
}
