/*
 * Game state shared across scenes, kept in static fields so any script can read and change it
 * without a reference. Awake keeps a single persistent instance. Start initializes the mobile ads
 * SDK. SaveData writes a subset of the statics to PlayerPrefs and LoadData reads them back.
 * ShowInterstitial shows whatever ad RequestInterstitial last created, so the request has to come
 * first.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class SaveController : MonoBehaviour
{
    internal static int mpPlayerSelected;
    internal static int mpFirstPlayerSelected;
    internal static int mpSecondPlayerSelected;
    /// <summary>
    /// Both arrays hold 11 entries, and highScoreInfinite is sized to match.
    /// </summary>
    internal static int[] infiniteLevelsUnlock = { 0, 0, 1, 1, 1, 1, 1, 1, 1, 1, 1 };
    internal static int[] infiniteLevelsUnlockScore = { 0, 600, 700, 1000, 1200, 1500, 100, 100, 1, 1, 1 };
    internal static int[] highScoreInfinite = new int[11];
    internal static int currentCheckPoint = 0;

    internal static int nonpersonalizedads = -1;

    internal static int touchControls = 1; 

    internal static int mpLevelType = 1;
    internal static string currentLevelString;

    internal static bool mpCustomLobby = false;

    internal static bool mpDisconnect = false;

    internal static int currentDifficulty = 0;

    /// <summary>
    /// Three entries each, so a difficulty index has to stay within 0 to 2.
    /// </summary>
    internal static float[] difficultyMultipliers = { 1.00f, 1.15f, 1.30f };
    internal static float[] difficultyPlayerMultipliers = { 1.00f, 0.90f, 0.80f };

    internal static int tutorialSeen = 0;

    public static SaveController saveController;

    void Awake()
    {

        // The first instance becomes the shared reference and survives scene loads. Any copy that
        // a later scene brings in is destroyed, so only one instance stays alive.
        if (saveController == null)
        {
            saveController = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

    }

    internal static int storyMPPlayers = 0;
 
    public static InterstitialAd interstitial;

    internal static bool resChanged = false;

    // Start is called before the first frame update
    void Start()
    {
        string appID = "ca-app-pub-0000000000000000/0000000000";

        // Initialize the Google Mobile Ads SDK.
        MobileAds.Initialize(appID);
    }

    public static void RequestInterstitial()
    {
        string interstitialID = "ca-app-pub-0000000000000000/0000000000";

        interstitial = new InterstitialAd(interstitialID);

        // The ad request carries the stored ad preference as the "npa" extra. Until LoadData finds
        // a saved value, that is the default "-1".
        AdRequest request = new AdRequest.Builder().
            AddExtra("npa", SaveController.nonpersonalizedads.ToString()).
            Build();

        interstitial.LoadAd(request);
    }

    public static void ShowInterstitial()
    {
        interstitial.Show();
    }

    /// <summary>
    /// Only the unlock flags, infinite high scores, checkpoint, touch setting, ad preference and
    /// tutorial flag are saved. Every other static, such as difficulty or multiplayer choices,
    /// starts from its default on each launch.
    /// </summary>
    public static void SaveData()
    {
        PlayerPrefsX.SetIntArray("infiniteLevelsUnlock", infiniteLevelsUnlock);
        PlayerPrefsX.SetIntArray("highScoreInfinite", highScoreInfinite);

        PlayerPrefs.SetInt("currentCheckPoint", currentCheckPoint);

        PlayerPrefs.SetInt("touchControls", touchControls);

        PlayerPrefs.SetInt("nonpersonalizedads", nonpersonalizedads);
        PlayerPrefs.SetInt("tutorialSeen", tutorialSeen);

    }

    public static void LoadData()
    {
        // Each value is read only if its key exists, so on a first run the defaults above stay in
        // place. A loaded array replaces the default outright and takes whatever length was
        // stored.
        if (PlayerPrefs.HasKey("infiniteLevelsUnlock"))
            infiniteLevelsUnlock = PlayerPrefsX.GetIntArray("infiniteLevelsUnlock");
        if (PlayerPrefs.HasKey("highScoreInfinite"))
            highScoreInfinite = PlayerPrefsX.GetIntArray("highScoreInfinite");

        if (PlayerPrefs.HasKey("currentCheckPoint"))
            currentCheckPoint = PlayerPrefs.GetInt("currentCheckPoint");
        if (PlayerPrefs.HasKey("touchControls"))
            touchControls = PlayerPrefs.GetInt("touchControls");


        if (PlayerPrefs.HasKey("nonpersonalizedads"))
            nonpersonalizedads = PlayerPrefs.GetInt("nonpersonalizedads");

        if (PlayerPrefs.HasKey("tutorialSeen"))
            tutorialSeen = PlayerPrefs.GetInt("tutorialSeen");

    }
}
