// Stand-in for UnityEngine.Social (platform sign-in): it signs in only when EngineHost.SocialId is set (by a test, or the Player's --signin).
using System;

namespace UnityEngine
{
	public static class Social
	{
		public static LocalUser localUser { get; } = new LocalUser();
	}

	public class LocalUser
	{
		public string id { get { return EngineHost.SocialId ?? ""; } }
		public void Authenticate(Action<bool> callback) { callback(EngineHost.SocialId != null); }
	}
}
