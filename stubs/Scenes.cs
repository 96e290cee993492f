// Stand-in for Unity's scene manager (UnityEngine.SceneManagement): scenes are the builders registered
// with Host.AddScene, in build order; a load happens at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() =>
            new Scene { buildIndex = Host.activeScene, name = Host.activeScene < 0 ? "" : Host.scenes[Host.activeScene].name };

        public static void LoadScene(int sceneBuildIndex) => Host.RequestLoad(sceneBuildIndex);

        public static void LoadScene(string sceneName)
        {
            int index = Host.scenes.FindIndex(s => s.name == sceneName);
            if (index < 0) Debug.Log($"Scene '{sceneName}' couldn't be loaded: it is not in the build.");
            else LoadScene(index);
        }
    }
}
