// Stand-in for the GameJolt API client (sign-in, leaderboards): no network; scores kept in memory and
// shown through Debug.Log. Own code written from this project's callers, not GameJolt's.
using System;
using System.Collections.Generic;
using System.Linq;
using GameJolt.API.Core;
using UnityEngine;

namespace GameJolt.API.Core
{
	public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
	{
		static T s_Instance;

		public static T Instance
		{
			get
			{
				if (s_Instance == null)
				{
					var go = new GameObject(typeof(T).Name);
					s_Instance = go.AddComponent<T>();
					DontDestroyOnLoad(go);
				}
				return s_Instance;
			}
		}

		protected virtual void Awake()
		{
			if (s_Instance == null) s_Instance = (T)this;
		}
	}
}

namespace GameJolt.API
{
	public class GameJoltAPI : MonoSingleton<GameJoltAPI>
	{
		internal readonly Dictionary<int, List<(string user, int score, string text)>> m_Tables
			= new Dictionary<int, List<(string, int, string)>>();

		public string UserName { get; private set; }
		public bool HasSignedInUser => UserName != null;

		// Host side.
		public void SignIn(string userName) => UserName = userName;
	}

	public static class Scores
	{
		/// <summary>
		/// The callback runs at once, inside this call, and nothing is sent over the network; the
		/// real GameJolt client calls it back later, when its web request finishes.
		/// </summary>
		public static void Add(int score, string text, int tableID = 0, string extraData = "", Action<bool> callback = null)
		{
			var api = GameJoltAPI.Instance;
			if (!api.HasSignedInUser) { callback?.Invoke(false); return; }
			if (!api.m_Tables.TryGetValue(tableID, out var table)) api.m_Tables[tableID] = table = new List<(string, int, string)>();
			table.Add((api.UserName, score, text));
			Debug.Log($"GameJolt: added \"{text}\" to table {tableID}");
			callback?.Invoke(true);
		}
	}
}

namespace GameJolt.UI
{
	public class GameJoltUI : MonoSingleton<GameJoltUI>
	{
		public void ShowLeaderboards(Action<bool> callback = null, int activeTable = 0)
		{
			Debug.Log($"GameJolt leaderboard {activeTable}:");
			API.GameJoltAPI.Instance.m_Tables.TryGetValue(activeTable, out var table);
			var rows = (table ?? new List<(string user, int score, string text)>()).OrderByDescending(r => r.score).ToList();
			if (rows.Count == 0) Debug.Log("(no scores)");
			for (int i = 0; i < rows.Count; i++) Debug.Log($"{i + 1}. {rows[i].user} {rows[i].text}");
			callback?.Invoke(true);
		}
	}
}
