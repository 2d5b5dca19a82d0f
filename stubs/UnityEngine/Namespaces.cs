// Stand-in for the Unity engine: UnityEngine.SceneManagement, .SocialPlatforms, .U2D, .Rendering, .Serialization, .Playables and UnityEditor.
using System;
using UnityStandIn;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string __name;
        internal Scene(string name) { __name = name; }
        public string name { get { return __name; } }
        public GameObject[] GetRootGameObjects()
        {
            string n = __name;
            return Runtime.Objects.FindAll(go => go && go.transform.parent == null && go.scene.name == n).ToArray();
        }
    }

    /// <summary>Scenes are not written: loading one unloads the current scene's objects (not those kept by
    /// DontDestroyOnLoad) and records the name; UnityStandIn.Engine.SceneLoaded lets the host build the new one.</summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene(Runtime.SceneName); }
        public static void LoadScene(string sceneName) { Runtime.RequestScene(sceneName, false); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(Engine.SceneName(sceneBuildIndex)); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Runtime.RequestScene(sceneName, true); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(Engine.SceneName(sceneBuildIndex)); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Only Off and On exist in this stub, while Unity's ShadowCastingMode also defines TwoSided
    /// and ShadowsOnly.
    /// </summary>
    public enum ShadowCastingMode { Off = 0, On = 1 }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        /// <summary>
        /// The old name is dropped here, while Unity's attribute keeps it and exposes it through an
        /// oldName property.
        /// </summary>
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
    }
}

namespace UnityEditor
{
    public static class EditorApplication
    {
    }
}
