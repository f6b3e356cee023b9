// Stand-in for the Facebook SDK (FB, AccessToken, results and delegates). Login signs in as the
// Facebook user named in the stand-in data, and fails (not logged in) when none is named.
using System.Collections.Generic;
using SimpleJson;

namespace Facebook.Unity
{
	public interface IResult
	{
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
		IDictionary<string, object> ResultDictionary { get; }
	}

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string TokenString { get; internal set; }
		public string UserId { get; internal set; }
	}

	public static class FB
	{
		class Result : ILoginResult, IGraphResult
		{
			public IDictionary<string, object> ResultDictionary { get; set; }
		}

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity, string authResponse)
		{
			IsInitialized = true;
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			string userId = ConvertJson.ToString(User().GetValue("userId"));
			AccessToken.CurrentAccessToken = userId == string.Empty ? null : new AccessToken { UserId = userId, TokenString = "token-" + userId };
			callback(new Result());
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		/// <summary>
		/// Answers the signed-in user's "me" query with their id and name.
		/// </summary>
		public static void API(string query, FacebookDelegate<IGraphResult> callback)
		{
			Dictionary<string, object> me = new Dictionary<string, object>();
			if (IsLoggedIn)
			{
				me["id"] = AccessToken.CurrentAccessToken.UserId;
				me["name"] = ConvertJson.ToString(User().GetValue("name"));
			}
			callback(new Result { ResultDictionary = me });
		}

		static JSONNode User()
		{
			return StandInData.Current["facebook"] ?? new JSONNode();
		}
	}
}
