/*
 * Loads the named level additively when started, then destroys its own object.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class LevelLoader : MonoBehaviour 
{
	public string level;

	void Start() 
	{
		Application.LoadLevelAdditive(level);
		Destroy(gameObject);
	}
}
