// Stands in for the App42 score service SDK: no server, the scores are kept in memory for the run and
// every callback is called before the request returns.
using System;
using System.Collections.Generic;
using System.Linq;
using com.shephertz.app42.paas.sdk.csharp.game;

namespace com.shephertz.app42.paas.sdk.csharp
{
	public interface App42CallBack
	{
		void OnSuccess(object response);
		void OnException(Exception exception);
	}

	public static class App42API
	{
		internal static string apiKey, secretKey;

		public static void Initialize(string apiKey, string secretKey)
		{
			App42API.apiKey = apiKey;
			App42API.secretKey = secretKey;
		}

		public static ScoreBoardService BuildScoreBoardService()
		{
			return new ScoreBoardService();
		}
	}
}

namespace com.shephertz.app42.paas.sdk.csharp.game
{
	public class Game
	{
		public class Score
		{
			public string userName;
			public double value;
		}

		IList<Score> scoreList;

		internal Game(IList<Score> scoreList)
		{
			this.scoreList = scoreList;
		}

		public IList<Score> GetScoreList()
		{
			return scoreList;
		}
	}

	public class ScoreBoardService
	{
		// Each game's scores in the order they were saved, shared by every service for the run.
		static Dictionary<string, List<Game.Score>> store = new Dictionary<string, List<Game.Score>>();

		Dictionary<string, string> otherMetaHeaders = new Dictionary<string, string>();

		public void SetOtherMetaHeaders(Dictionary<string, string> headers)
		{
			otherMetaHeaders = headers;
		}

		public void SaveUserScore(string gameName, string userName, double score, App42CallBack callBack)
		{
			if (!KeysGiven(callBack))
				return;
			Game.Score saved = new Game.Score { userName = userName, value = score };
			List<Game.Score> scores;
			if (!store.TryGetValue(gameName, out scores))
				store[gameName] = scores = new List<Game.Score>();
			scores.Add(saved);
			callBack.OnSuccess(new Game(new List<Game.Score> { saved }));
		}

		public void GetTopRankings(string gameName, App42CallBack callBack)
		{
			if (!KeysGiven(callBack))
				return;
			List<Game.Score> scores;
			if (!store.TryGetValue(gameName, out scores))
				scores = new List<Game.Score>();
			IEnumerable<Game.Score> ordered = otherMetaHeaders.ContainsKey("orderByAscending")
				? scores.OrderBy(s => s.value)
				: scores.OrderByDescending(s => s.value);
			// One score a user: the first of theirs in the order asked.
			HashSet<string> seen = new HashSet<string>();
			List<Game.Score> ranking = ordered.Where(s => seen.Add(s.userName ?? "")).ToList();
			callBack.OnSuccess(new Game(ranking));
		}

		static bool KeysGiven(App42CallBack callBack)
		{
			if (!string.IsNullOrEmpty(App42API.apiKey) && !string.IsNullOrEmpty(App42API.secretKey))
				return true;
			callBack.OnException(new Exception("App42: the API key and the secret key must not be empty."));
			return false;
		}
	}
}
