using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a fresh engine, empty prefs in memory and the saved values' first-run defaults.
public abstract class SceneTest
{
    protected SceneTest()
    {
        Setup.Init();
        PhotonNetwork.Disconnect();
        Engine.Reset();
        PlayerPrefs.FilePath = null;
        PlayerPrefs.DeleteAll();
        SaveController.infiniteLevelsUnlock = new[] { 0, 0, 1, 1, 1, 1, 1, 1, 1, 1, 1 };
        SaveController.highScoreInfinite = new int[11];
        SaveController.currentCheckPoint = 0;
        SaveController.nonpersonalizedads = -1;
        SaveController.touchControls = 1;
        SaveController.mpLevelType = 1;
        SaveController.currentLevelString = null;
        SaveController.mpDisconnect = false;
        SaveController.currentDifficulty = 0;
        SaveController.resChanged = false;
        GlobalPlayerData.PlayerHUDPortrait = null;
        EnemyManager.enemyList.Clear();
        Random.InitState(1);
    }

    // Loads a scene as the start does: the load at the end of a frame, Start on the next.
    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Step();
        Engine.Step();
    }

    protected static string Do(string command) => Commands.Execute(command);

    protected static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    protected static GameObject Go(string name) => GameObject.Find(name);

    // The name of a level's i-th enemy, wave by wave: Level1's third is its gunman.
    protected static string EnemyName(int i) => i == 3 && Go("Gunman1") != null ? "Gunman1" : "Enemy" + i;
}
