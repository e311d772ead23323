/*
 * Loads one scene at a time by its Scenes value, and drops any call made while a load is running.
 * The coroutine closes the curtains, waits their full duration, loads the scene, waits one frame
 * for it and then opens the curtains again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Singleton that loads scenes behind the curtains
/// </summary>
public class SceneLoader : Singleton<SceneLoader>
{
    public bool isLoading;

    protected override void Init()
    {
    }

    public void LoadScene(Scenes scene, bool useCurtains = true, bool fadeMusic = false, bool resetTimeScale = false)
    {
        if (isLoading)
        {
            return;
        }

        StartCoroutine(Load(scene, useCurtains, fadeMusic, resetTimeScale));
    }

    private IEnumerator Load(Scenes scene, bool useCurtains, bool fadeMusic, bool resetTimeScale)
    {
        isLoading = true;

        if (resetTimeScale)
        {
            // Done first because WaitForSeconds runs on scaled time and would stall below if the
            // game were paused at a time scale of 0.
            Time.timeScale = 1f;
        }

        UICurtains curtains = UICurtains.Instance;

        if (fadeMusic)
        {
            AudioManager.Instance.FadeOutMusic(curtains.Duration);
        }

        if (useCurtains)
        {
            curtains.Close();
            yield return new WaitForSeconds(curtains.Duration);
        }

        // The enum value is used as the build index, so the order of Scenes must match the build
        // settings.
        SceneManager.LoadScene((int)scene);
        yield return null;

        if (useCurtains)
        {
            curtains.Open(0f);
        }

        isLoading = false;
    }
}
