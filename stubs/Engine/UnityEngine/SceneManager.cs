// Stand-in for UnityEngine.SceneManagement and AsyncOperation, written from the game's calls: scenes come from the builders registered on EngineHost.
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's AsyncOperation, this one has no isDone.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		internal string mScene;
		internal int mFrame = Time.frameCount;
		public float progress { get; internal set; }
		public bool allowSceneActivation = true;
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene { name = EngineHost.sScene }; }
		public static void LoadScene(string sceneName) { EngineHost.sNext = sceneName; }
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation { mScene = sceneName };
			EngineHost.sOps.Add(op);
			return op;
		}
	}
}
