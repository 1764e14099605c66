// Part of the Unity engine stand-in (stubs/UnityEngine): scenes. A load destroys every root not
// kept by DontDestroyOnLoad at the end of the frame, then calls the builder the host registered
// for that scene name (EngineHost.RegisterScene).
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
		public bool isLoaded => true;
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene { name = EngineHost.activeScene };
		public static void LoadScene(string sceneName) => EngineHost.RequestScene(sceneName, null);
		public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(sceneName);
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation();
			EngineHost.RequestScene(sceneName, op);
			return op;
		}
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName);
	}
}
