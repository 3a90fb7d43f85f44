using UnityEngine;
using UnityEngine.UI;

// The main menu scene as the editor would hold it, and the lobby's placeholder.
public static class MenuScenes
{
    public static void Register()
    {
        Engine.RegisterScene("MainMenu", MainMenu);
        Engine.RegisterScene("Lobby", () => Build.Text("LobbyNote", Build.Go("Canvas").transform,
            "Lobby placeholder (its code is not among the game's files): use room, join"));
    }

    static CanvasGroup Panel(string name, Transform parent, bool open)
    {
        var g = Build.Panel(name, parent);
        g.alpha = open ? 1 : 0;
        g.interactable = g.blocksRaycasts = open;
        return g;
    }

    static void MainMenu()
    {
        Build.Add<SaveController>("SaveController");
        var canvas = Build.Go("Canvas").transform;
        var m = Build.Add<MenuController>("MenuController", canvas);
        var start = m.startMenuCanvasGroup = Panel("StartMenu", canvas, true);
        var story = m.storyPanel = Panel("StoryPanel", canvas, false);
        var endless = m.infinitePanel = Panel("InfinitePanel", canvas, false);
        var mp = m.multiplayerPanel = Panel("MultiplayerPanel", canvas, false);
        var startNew = m.startNewCanvasGroup = Panel("StartNewPanel", canvas, false);
        var consent = m.consentPanel = Panel("ConsentPanel", canvas, false);
        var disconnect = m.mpDisconnectPanel = Panel("DisconnectPanel", canvas, false);

        var s = start.transform;
        Build.Button("StoryButton", s, m.StoryButton);
        Build.Button("InfiniteButton", s, m.InfiniteButton);
        Build.Button("MultiplayerButton", s, m.MultiplayerButton);
        m.dropdown = Build.Add<Dropdown>("ControlDropdown", s);
        m.dropdown.onValueChanged.AddListener(m.ControlSchemeChange);
        Build.Button("Easy", s, () => m.DifficultyChange(0));
        Build.Button("Normal", s, () => m.DifficultyChange(1));
        Build.Button("Hard", s, () => m.DifficultyChange(2));

        Build.Button("StartNewButton", story.transform, m.StartNewStoryButton);
        Build.Button("ContinueButton", story.transform, m.PlayStoryButton);
        Build.Button("StoryBack", story.transform, () => m.BackButton(story));

        m.infiniteButtons = new Button[5];
        for (int i = 0; i < 5; i++)
        {
            int n = i + 1;
            // Child order read by MenuController.Start: label, score holder with its Text, lock image.
            var b = m.infiniteButtons[i] = Build.Button("Infinite" + n, endless.transform, () => m.PlayInfiniteButton(n));
            Build.Text("Infinite" + n + "Label", b.transform, "Endless " + n);
            Build.Text("Infinite" + n + "Score", Build.Go("ScoreBox", b.transform).transform);
            Build.Add<Image>("Infinite" + n + "Lock", b.transform).enabled = false;
        }
        Build.Button("InfiniteBack", endless.transform, () => m.BackButton(endless));

        Build.Button("PlayMultiplayer", mp.transform, m.PlayMultiplayerButton);
        Build.Button("MultiplayerBack", mp.transform, () => m.BackButton(mp));

        Build.Text("StartNewText", startNew.transform, "Start a new story? Your checkpoint will be lost.");
        Build.Button("AcceptButton", startNew.transform, m.AcceptOverride);
        Build.Button("DeclineButton", startNew.transform, m.DeclineOverride);

        Build.Text("ConsentText", consent.transform, "May ads be personalized?");
        Build.Button("ConsentYes", consent.transform, () => m.SetConsent(true));
        Build.Button("ConsentNo", consent.transform, () => m.SetConsent(false));

        Build.Text("DisconnectText", disconnect.transform, "The online match was lost.");
        var ok = Build.Button("DisconnectOK", disconnect.transform, m.DisconnectOKButton);
        ok.onClick.AddListener(() => m.DeactivatePanel(disconnect));

        var fps = Build.Text("FPSCounter", canvas);
        fps.enabled = false;
        fps.gameObject.AddComponent<FPSCounter>();
    }
}
