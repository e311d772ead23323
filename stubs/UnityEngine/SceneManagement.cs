// Stand-in for Unity's SceneManager: scenes are builders the host registers by build index.
// Own code written from this project's callers, not Unity's.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

public struct Scene
{
	public int buildIndex { get; internal set; }
	public string name { get; internal set; }
}

public static class SceneManager
{
	static readonly Dictionary<int, (string name, Action build)> s_Builders = new Dictionary<int, (string, Action)>();
	static Scene s_Active = new Scene { buildIndex = -1, name = "" };
	static int s_Pending = -1;

	// Host side: the code that creates the scene's objects.
	public static void RegisterBuilder(int buildIndex, string name, Action build) => s_Builders[buildIndex] = (name, build);

	public static Scene GetActiveScene() => s_Active;

	// Inside a frame the load happens at the end of that frame; outside, at once.
	public static void LoadScene(int sceneBuildIndex)
	{
		if (Engine.s_InFrame) s_Pending = sceneBuildIndex;
		else Load(sceneBuildIndex);
	}

	internal static void RunPending()
	{
		if (s_Pending < 0) return;
		int index = s_Pending;
		s_Pending = -1;
		Load(index);
	}

	static void Load(int index)
	{
		if (!s_Builders.TryGetValue(index, out var scene))
		{
			Debug.LogError($"Scene with build index {index} couldn't be loaded: no builder is registered for it.");
			return;
		}
		Engine.UnloadScene();
		s_Active = new Scene { buildIndex = index, name = scene.name };
		Engine.BeginBuild();
		try { scene.build(); }
		catch (Exception e) { Debug.LogException(e); }
		finally { Engine.EndBuild(); }
	}

	internal static void Clear()
	{
		s_Builders.Clear();
		s_Pending = -1;
		s_Active = new Scene { buildIndex = -1, name = "" };
	}
}
