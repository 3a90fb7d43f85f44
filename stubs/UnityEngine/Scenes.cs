// Stand-in for the Unity engine (UnityEngine.SceneManagement): loading a registered scene, the active scene's name.

namespace UnityEngine.SceneManagement;

public struct Scene { public string name { get; internal set; } }

public static partial class SceneManager
{
    // Loads at the end of the current frame (the next Engine.Step when called between frames).
    public static void LoadScene(string sceneName) => Engine.LoadLater(sceneName);
    public static Scene GetActiveScene() => new Scene { name = Engine.scene };
}
