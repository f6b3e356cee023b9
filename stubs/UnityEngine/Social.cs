// Stand-in for Unity's Social API as the Google Play sign-in: Social.localUser signs in as the
// Google Play user named in the stand-in data, and fails when none is named.
using System;
using SimpleJson;

namespace UnityEngine
{
	public static class Social
	{
		public static readonly LocalUser localUser = new LocalUser();
	}

	public class LocalUser
	{
		public string id { get; private set; }

		public void Authenticate(Action<bool> callback)
		{
			JSONNode googlePlay = StandInData.Current["googlePlay"];
			id = googlePlay == null ? string.Empty : ConvertJson.ToString(googlePlay.GetValue("userId"));
			callback(id != string.Empty);
		}
	}
}
