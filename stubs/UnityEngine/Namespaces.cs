// Stand-in for the Unity engine: the small namespaces the scripts import (social platforms, scenes, assertions, UI).
namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile { }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>There is one scene, built by the start object: loading another only logs its name.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Debug.Log("SceneManager.LoadScene: " + sceneName); }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>Like the engine's player: a failed assertion logs an error.</summary>
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null) { if (!condition) Debug.LogAssertion("Assertion failed. Value was False " + message); }
    }
}

namespace UnityEngine.UI
{
    /// <summary>The engine's UI widgets are not drawn.</summary>
    public class Graphic : Behaviour { }
}
