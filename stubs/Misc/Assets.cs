// Stand-in for small asset-store packages: LO_LoadingScreen, Amplify Color, NorroLix Tutorial Master.
using UnityEngine;
using UnityEngine.SceneManagement;
public static class LO_LoadingScreen
{
    /// <summary>
    /// Loads the scene at once, with no loading screen.
    /// </summary>
    public static void LoadScene(string sceneName) => SceneManager.LoadScene(sceneName);
}
public class AmplifyColorEffect : MonoBehaviour
{
    public float BlendAmount;
}
namespace NorroLix.TutorialMaster
{
    public class TutorialMasterManager : MonoBehaviour { }
    public enum FlyDirection { Up, Down, Left, Right }
    public enum Orientation { Vertical, Horizontal }
    public enum WaveType { Sin, Custom }
}
