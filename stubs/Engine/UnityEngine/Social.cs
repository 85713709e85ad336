// Stand-in for UnityEngine.Social (platform sign-in): it signs in only when a test sets EngineHost.SocialId.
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
