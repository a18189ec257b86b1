// The host's part, standing in for the engine's scene and player: it builds the scene that the scripts
// look up (clips are blank placeholders named for what they are), runs the frames and takes typed
// commands. The tests build the same scene through it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// These are the rows made for each leaderboard list. The same number is handed to
    /// SocialController as scoresCount, so the queries fetch no more entries than there are rows.
    /// </summary>
    private const int ROWS = 5;
    private const string HELP = "commands: tap, back, wait <seconds>, press <button>, slider <SoundSlider|MusicSlider> <0..1>, look, quit\n";

    private static List<Canvas> canvases;

    /// <summary>
    /// Prints the help and a first look, then runs one command per input line until input ends or a
    /// line reads quit, printing whatever each command returns.
    /// </summary>
    public static void Main()
    {
        load();
        Console.Write(HELP + look());
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.Write(run(line));
        }
    }

    public static void load()
    {
        // The invariant culture makes float.Parse of command arguments and the "0.00" formats use
        // a dot, whatever the machine's settings.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Clearing first lets load be called again, as the tests do. Each call starts from an
        // empty scene and rereads PlayerPrefs from its file.
        Engine.clear();
        canvases = new List<Canvas>();
        // The two gameover buttons capture this variable, not its value, and read it only when
        // clicked. It is assigned further down, before any frame runs.
        LevelManager levelManager = null;

        make("Main Camera").AddComponent<AudioSource>();

        Transform settingsPanel = make("SettingsPanel", canvas("SettingsCanvas", false)).transform;
        make("SoundSlider", settingsPanel).AddComponent<Slider>();
        make("MusicSlider", settingsPanel).AddComponent<Slider>();
        // The panel's parent is the SettingsCanvas object, so the script sits on the canvas, where
        // TouchListener looks it up by that name.
        SettingsScreen settings = settingsPanel.parent.gameObject.AddComponent<SettingsScreen>();
        button("SettingsCloseButton", settingsPanel, settings.close);

        Transform hud = canvas("HUDCanvas", false);
        make("BestScoreText", hud).AddComponent<Text>();
        make("ScoreText", hud).AddComponent<Text>().gameObject.AddComponent<ScoreManager>();

        Transform gameoverBg = make("gameover_bg", make("gameoverPanel", canvas("GameoverCanvas", false)).transform).transform;
        make("YourScoreText", gameoverBg).AddComponent<Text>();
        make("BestScoreText", gameoverBg).AddComponent<Text>();
        button("PlayAgainButton", gameoverBg, () => levelManager.startGame());
        button("MainMenuButton", gameoverBg, () => levelManager.startMainMenu());

        Transform leaderboardPanel = make("LeaderboardPanel", canvas("LeaderboardCanvas", false)).transform;
        Transform yourScore = make("YourScorePanel", leaderboardPanel).transform;
        Transform overall = make("ScrollRecOverall", leaderboardPanel).transform;
        Transform friends = make("ScrollRecFriends", leaderboardPanel).transform;
        // Makes YourScorePanel plus Row1 to Row5 in each scroll list, 11 panels in all, and gives
        // every one of them Position, Name and Score texts.
        foreach (Transform panel in new[] { yourScore }.Concat(Enumerable.Range(1, ROWS).SelectMany(i => new[] { make("Row" + i, overall).transform, make("Row" + i, friends).transform })))
        {
            foreach (string name in new[] { "Position", "Name", "Score" }) make(name, panel).AddComponent<Text>();
        }
        LeaderboardScreen leaderboard = leaderboardPanel.parent.gameObject.AddComponent<LeaderboardScreen>();
        SocialController social = make("SocialController").AddComponent<SocialController>();
        social.scoresCount = ROWS;
        button("FacebookButton", leaderboardPanel, social.login);
        // Each list holds the button that switches to the other list, so only the switch away from
        // the list now shown can be pressed.
        button("FriendsButton", overall, leaderboard.getBestScoresFriends);
        button("OverallButton", friends, leaderboard.getBestScoresOverall);
        button("LeaderboardCloseButton", leaderboardPanel, leaderboard.close);

        // Only the main menu canvas starts enabled.
        Transform mainMenuPanel = make("MainMenuPanel", canvas("MainMenuCanvas", true)).transform;
        make("BestScoreText", mainMenuPanel).AddComponent<Text>();
        button("SettingsButton", mainMenuPanel, settings.show);
        button("LeaderboardButton", mainMenuPanel, leaderboard.show);

        make("TouchListener").AddComponent<TouchListener>();
        make("InternetChecker").AddComponent<InternetChecker>();
        make("BearCollection").AddComponent<BearsCollection>();
        make("Rabbit").AddComponent<BadRabbit>();
        TrashMan.manage("bear", bear);
        // The scene is not loaded yet, so no Awake has run. The fields set below are therefore in
        // place before the first frame sends Awake to every component, in the order the components
        // were added.
        levelManager = make("LevelManager").AddComponent<LevelManager>();
        levelManager.googleAnalytics = make("GAv3").AddComponent<GoogleAnalyticsV3>();
        levelManager.mainmmenuMusic = new AudioClip("mainmenu_music");
        levelManager.gameMusic = new AudioClip("game_music");
        // This first frame sends Awake, then Start, then one Update.
        Engine.frame();
    }

    private static GameObject make(string name, Transform parent = null)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.parent = parent;
        return gameObject;
    }

    /// <summary>
    /// Each canvas is a root object with its own Animator, whose state look reports. The canvases
    /// list keeps their creation order for look.
    /// </summary>
    private static Transform canvas(string name, bool enabled)
    {
        GameObject canvas = make(name);
        canvases.Add(canvas.AddComponent<Canvas>());
        canvas.GetComponent<Canvas>().enabled = enabled;
        canvas.AddComponent<Animator>();
        return canvas.transform;
    }

    // a button whose OnClick plays its click and calls onClick
    private static void button(string name, Transform parent, Action onClick)
    {
        GameObject button = make(name, parent);
        button.AddComponent<AudioSource>().clip = new AudioClip("click");
        PlayClickButtonSound click = button.AddComponent<PlayClickButtonSound>();
        button.AddComponent<Button>().onClick = () => { click.play(); onClick(); };
    }

    // the prefab "bear"
    private static GameObject bear()
    {
        // Each call makes a new root object. The Animator sits on the sprite child, which is where
        // look reads a bear's state from.
        GameObject bear = make("bear");
        bear.AddComponent<AudioSource>();
        make("sprite", bear.transform).AddComponent<Animator>();
        Bear script = bear.AddComponent<Bear>();
        script.jumpSounds = Enumerable.Range(1, 2).Select(i => new AudioClip("jump" + i)).ToArray();
        script.dieSounds = Enumerable.Range(1, 12).Select(i => new AudioClip("die" + i)).ToArray();
        return bear;
    }

    /// <summary>
    /// A disabled Canvas hides its children without deactivating them, so both the object's active
    /// state and its root canvas must be checked.
    /// </summary>
    private static bool shown(Transform t)
    {
        Transform root = t;
        while (root.parent != null) root = root.parent;
        return t.gameObject.activeInHierarchy && root.GetComponent<Canvas>().enabled;
    }

    /// <summary>
    /// The key commands only queue a key in Input.down. The frame run at the end lets the scripts
    /// see it, and that frame then clears it.
    /// </summary>
    public static string run(string line)
    {
        string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (word.FirstOrDefault())
        {
            case "tap":
                Input.down.Add(KeyCode.Mouse0);
                break;
            case "back":
                Input.down.Add(KeyCode.Escape);
                break;
            case "wait":
                // Runs seconds / deltaTime frames, rounded, counting the frame at the end. For
                // example, wait 1 gives 1 / 0.02 = 50, so 49 frames run here plus 1 after; wait 0
                // still runs that one frame.
                for (int i = (int)Math.Round(float.Parse(word[1]) / Time.deltaTime); i > 1; i--) Engine.frame();
                break;
            case "press":
                Button button = GameObject.Find(word[1])?.GetComponent<Button>();
                // A refused press returns before the frame, so time does not move.
                if (button == null || !shown(button.transform)) return "no button " + word[1] + " is shown\n";
                button.onClick();
                break;
            case "slider":
                // The canvas object stays active while it is hidden, so Find gets it either way
                // and shown decides.
                Transform slider = GameObject.Find("SettingsCanvas").transform.Find("SettingsPanel/" + word[1]);
                if (!shown(slider)) return "the settings are not shown\n";
                slider.GetComponent<Slider>().value = float.Parse(word[2]);
                break;
            case "look":
                // look and help return without running a frame.
                return look();
            default:
                return HELP;
        }
        Engine.frame();
        return "";
    }

    // what a player sees and hears
    public static string look()
    {
        string seen = "";
        // Only enabled canvases appear, in creation order. Texts that are still empty are left
        // out, and each text is labelled with its parent's name because several texts share a
        // name.
        foreach (Canvas canvas in canvases.Where(c => c.enabled))
        {
            seen += canvas.name + " [" + canvas.GetComponent<Animator>().state + "]\n";
            foreach (Text text in canvas.GetComponentsInChildren<Text>().Where(t => t.text != ""))
            {
                seen += "  " + text.transform.parent.name + "/" + text.name + ": " + text.text + "\n";
            }
            foreach (Slider slider in canvas.GetComponentsInChildren<Slider>())
            {
                seen += "  " + slider.name + ": " + slider.value.ToString("0.00") + "\n";
            }
            seen += "  buttons: " + string.Join(", ", canvas.GetComponentsInChildren<Button>().Select(b => b.name)) + "\n";
        }
        AudioSource music = GameObject.Find("Main Camera").GetComponent<AudioSource>();
        if (music.isPlaying) seen += "music: " + music.clip.name + " at " + music.volume.ToString("0.00") + "\n";
        seen += "sounds: " + string.Join(", ", AudioSource.heard) + "\n";
        // Clearing after reporting means each look lists only the sounds heard since the previous
        // look.
        AudioSource.heard.Clear();
        BadRabbit rabbit = GameObject.Find("Rabbit").GetComponent<BadRabbit>();
        seen += "rabbit at " + rabbit.Angle.ToString("0") + " degrees " + position(rabbit.transform) + "\n";
        // Only active bears under BearCollection are listed, so despawned bears drop out.
        foreach (Bear bear in GameObject.Find("BearCollection").GetComponent<BearsCollection>().GetComponentsInChildren<Bear>())
        {
            seen += "bear at " + bear.Angle.ToString("0") + " degrees " + position(bear.transform) + " " + bear.GetComponentInChildren<Animator>().state + "\n";
        }
        return seen;
    }

    private static string position(Transform t)
    {
        // 2.32 is the radius BadRabbit runs at (2 plus half of .64), so the rabbit reads height
        // 0.00, and a bear scores while its height is above 0.01.
        return "(" + t.position.x.ToString("0.00") + ", " + t.position.y.ToString("0.00") + ") height " + (t.position.magnitude - 2.32f).ToString("0.00");
    }

    // a button's OnClick, as the scene sets it
    private class Button : MonoBehaviour
    {
        /// <summary>
        /// Set once by button(). This nested class is the Button that GetComponent&lt;Button&gt;
        /// finds in run.
        /// </summary>
        public Action onClick;
    }
}
