using UnityEngine;
using Beldavik.SceneManagement;

public class LoadSceneAction : MonoBehaviour
{
	public string sceneName;

	public void LoadScene()
	{
		// Uses the game's own SceneManager wrapper, not Unity's, because of the
		// Beldavik.SceneManagement import.
		SceneManager.LoadSceneAsync(sceneName);
	}

	/// <summary>
	/// The parameter shadows the serialized sceneName field, which stays unchanged.
	/// </summary>
	public void LoadSceneOther(string sceneName)
	{
		SceneManager.LoadSceneAsync(sceneName);
	}
}
