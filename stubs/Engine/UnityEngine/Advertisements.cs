// Stand-in for UnityEngine.Advertisements (Unity Ads): every ad answers EngineHost.AdResult, Skipped unless a test sets it.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static void Show(string placementId = null, ShowOptions showOptions = null) { showOptions?.resultCallback?.Invoke(EngineHost.AdResult); }
	}
}
