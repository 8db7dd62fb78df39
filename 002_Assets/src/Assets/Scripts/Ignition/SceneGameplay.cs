/*
 * Starts the gameplay scene. It makes sure Global exists, then either starts the default scenario
 * or rebuilds the game manager from a stored game state. At the end of the first frame it
 * re-applies the current language.
 */
using UnityEngine;
using System.Collections;

public class SceneGameplay : MonoBehaviour
{
	public ScenarioIndex scenarioIndex;
	bool firstFrame = true;

	IEnumerator ChangeLanguage ()
	{
		yield return new WaitForEndOfFrame ();
		// Assigning the language to itself runs the Language setter again once the frame has
		// finished.
		Global.Instance.Language = Global.Instance.Language;
	}

	void Start ()
	{
		Global.Create ();
		if (Global.Instance.GameState == null) {
			Global.Instance.StartGame (scenarioIndex.Scenarios [scenarioIndex.DefaultScenario].Path);
		} else {
			GameManager.Create (Global.Instance.GameState, Global.Instance.Gui);
		}
		Resources.UnloadUnusedAssets ();

		StartCoroutine (ChangeLanguage ());
	}
}
