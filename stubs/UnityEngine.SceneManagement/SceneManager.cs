// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes by build order from the player's scene table.
using StandIn;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal Scene(int buildIndex)
        {
            this.buildIndex = buildIndex;
        }

        public int buildIndex { get; }

        public string name
        {
            get { return Engine.SceneName(buildIndex); }
        }

        public bool isLoaded
        {
            get { return Engine.CurrentScene.HasValue && Engine.CurrentScene.Value.buildIndex == buildIndex; }
        }

        public bool IsValid()
        {
            return buildIndex >= 0;
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.buildIndex == b.buildIndex;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.buildIndex != b.buildIndex;
        }

        public override bool Equals(object other)
        {
            return other is Scene s && s == this;
        }

        public override int GetHashCode()
        {
            return buildIndex;
        }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            sceneLoaded?.Invoke(scene, mode);
        }

        internal static void RaiseSceneUnloaded(Scene scene)
        {
            sceneUnloaded?.Invoke(scene);
        }

        public static int sceneCountInBuildSettings
        {
            get { return Engine.SceneCount; }
        }

        public static Scene GetActiveScene()
        {
            return Engine.CurrentScene ?? new Scene(-1);
        }

        /// <summary>
        /// The mode is not passed on here or in the overloads below, so Engine.QueueSceneLoad
        /// cannot tell Additive from Single. In Unity, Additive keeps the open scenes loaded.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Engine.QueueSceneLoad(sceneBuildIndex, new AsyncOperation());
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadScene(Engine.SceneIndex(sceneName), mode);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation operation = new AsyncOperation();
            Engine.QueueSceneLoad(sceneBuildIndex, operation);
            return operation;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return LoadSceneAsync(Engine.SceneIndex(sceneName), mode);
        }
    }
}
