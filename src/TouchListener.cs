/*
 * Turns each frame's input into game actions, using the static screen field that other scripts set
 * and that UIScreen.close resets to the main menu. Back closes the settings or the leaderboard,
 * whichever screen is current. A tap counts only on the main menu: it starts the game while the
 * state is PRERUN, or makes the next bear jump while it is RUN.
 */
using UnityEngine;

public class TouchListener : MonoBehaviour
{
    public enum GameScreen
    {
        MAINMENU, SETTINGS, LEADERBOARD
    };

    public static GameScreen screen;

    private LevelManager levelManager;
    private BadRabbit badRabbit;
    private BearsCollection bearCollection;
    private SettingsScreen settings;
    private LeaderboardScreen leaderboard;

    void Start()
    {
        levelManager = GameObject.Find("LevelManager").GetComponent<LevelManager>();
        badRabbit = GameObject.Find("Rabbit").GetComponent<BadRabbit>();
        bearCollection = GameObject.Find("BearCollection").GetComponent<BearsCollection>();
        settings = GameObject.Find("SettingsCanvas").GetComponent<SettingsScreen>();
        leaderboard = GameObject.Find("LeaderboardCanvas").GetComponent<LeaderboardScreen>();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (screen == GameScreen.SETTINGS)
            {
                settings.close();
            }
            else if (screen == GameScreen.LEADERBOARD)
            {
                leaderboard.close();
            }
        }
        // This is checked in the same frame as the back key, so a back that closes a screen lets a
        // tap in that same frame act on the main menu.
        if (Input.GetMouseButtonDown(0) && screen == GameScreen.MAINMENU)
        {
            if (levelManager.state == LevelManager.GameState.PRERUN)
            {
                levelManager.startGame();
            }
            else if (levelManager.state == LevelManager.GameState.RUN)
            {
                jumpNextBear();
            }
        }
    }

    // the nearest bear ahead of the rabbit that has not jumped yet
    private void jumpNextBear()
    {
        Bear next = null;
        foreach (Bear bear in bearCollection.GetComponentsInChildren<Bear>())
        {
            // The rabbit's angle falls as it runs, so bears ahead have smaller angles, and the
            // nearest is the largest of those. With the rabbit at 300 and idle bears at 280 and
            // 250, the bear at 280 jumps. If no bear qualifies, the tap does nothing.
            if (!bear.IsRunning && bear.Angle < badRabbit.Angle && (next == null || bear.Angle > next.Angle))
            {
                next = bear;
            }
        }
        if (next != null)
        {
            next.jump();
        }
    }
}
