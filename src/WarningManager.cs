/*
 * Shows a warning screen unless the player has opted out, in which case it goes straight to the
 * menu.
 */
using UnityEngine;

public class WarningManager : MonoBehaviour
{
	private void Start()
	{
		// An unset key reads as 0, so the warning shows by default.
		if (PlayerPrefs.GetInt("dontShowWarning") == 0)
		{
			Singleton<UICurtains>.Instance.Open(0f);
		}
		else
		{
			Singleton<SceneLoader>.Instance.LoadScene(Scenes.Menu, true, false, false);
		}
	}

	public void DontShowAgain()
	{
		PlayerPrefs.SetInt("dontShowWarning", 1);
	}

	public void GotoMenu()
	{
		Singleton<SceneLoader>.Instance.LoadScene(Scenes.Menu);
	}
}
