// Stand-in for the Unity engine: the small namespaces the scripts import (social platforms, scenes, assertions, UI).
namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}

namespace UnityEngine.Assertions
{
    public static class Assert { }
}

namespace UnityEngine.UI
{
    /// <summary>The engine's UI widgets are not drawn.</summary>
    public class Graphic : Behaviour { }
}
