/*
 * Exercises the game end to end through a static Host that loads the scene, feeds it text commands
 * such as "tap", "wait", "press" and "slider", and renders the visible canvases, music and sounds
 * as text for assertions. Each test writes its saved preferences and, where needed, a JSON score
 * store into its own temporary directory, then calls start to load the scene from them. Helpers
 * read live scene objects by name and step frames until a condition holds. Tests run one at a time
 * because Host and the process environment are shared.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game played through the example's scene.
public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own empty directory.
    /// </summary>
    private string dir = Directory.CreateTempSubdirectory().FullName;

    /// <summary>
    /// These variables are process-wide, so each test points them at its own directory before start
    /// calls Host.load; FB_FRIENDS makes u2 the only friend.
    /// </summary>
    public GameTests()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS", dir + "/prefs");
        Environment.SetEnvironmentVariable("PARSE_DB", dir + "/parse.json");
        Environment.SetEnvironmentVariable("FB_USER_ID", "u1");
        Environment.SetEnvironmentVariable("FB_USER_NAME", "Ann");
        Environment.SetEnvironmentVariable("FB_FRIENDS", "u2");
    }

    /// <summary>
    /// Preferences are written as key, tab, value lines, for example "highscore\t7\nmusic\t0.4";
    /// the default empty string gives an empty file.
    /// </summary>
    private string start(string prefs = "")
    {
        File.WriteAllText(dir + "/prefs", prefs);
        Host.load();
        return Host.look();
    }

    private static string run(params string[] commands)
    {
        foreach (string command in commands) Host.run(command);
        return Host.look();
    }

    private static LevelManager level { get { return GameObject.Find("LevelManager").GetComponent<LevelManager>(); } }
    private static BadRabbit rabbit { get { return GameObject.Find("Rabbit").GetComponent<BadRabbit>(); } }
    private static Bear[] bears { get { return GameObject.Find("BearCollection").GetComponent<BearsCollection>().GetComponentsInChildren<Bear>(); } }
    /// <summary>
    /// The rabbit's angle falls as it runs, so the bear ahead is the one with the largest angle
    /// still below it; Last throws if no bear is ahead.
    /// </summary>
    private static Bear next { get { return bears.Where(b => b.Angle < rabbit.Angle).OrderBy(b => b.Angle).Last(); } }

    private static void until(Func<bool> done)
    {
        // The 2000-frame cap stops a condition that never holds from hanging the test; the
        // assertions that follow then fail instead.
        for (int frame = 0; !done() && frame < 2000; frame++) Host.run("wait 0");
    }

    private static void gameover()
    {
        until(() => level.state == LevelManager.GameState.GAMEOVER);
    }

    // taps when the rabbit is 30 degrees before the next bear, until it has passed it
    private static void jumpOver()
    {
        // The bear is captured first, since next points at a different bear once the rabbit passes
        // this one; for a bear at 200 degrees, the tap comes once the rabbit drops below 230.
        Bear bear = next;
        until(() => rabbit.Angle < bear.Angle + 30);
        Host.run("tap");
        until(() => rabbit.Angle < bear.Angle);
    }

    // the online board, as "userId:name:score ..."
    private void board(string scores)
    {
        // "u2:Bob:9" becomes
        // {"className":"Score","objectId":"u2","userId":"u2","name":"Bob","score":9}; the score
        // goes in unquoted, and splitting on spaces means names cannot contain them.
        File.WriteAllText(dir + "/parse.json", "[" + string.Join(",", scores.Split(' ').Select(r => r.Split(':')).Select(r =>
            "{\"className\":\"Score\",\"objectId\":\"" + r[0] + "\",\"userId\":\"" + r[0] + "\",\"name\":\"" + r[1] + "\",\"score\":" + r[2] + "}")) + "]");
    }

    [Fact]
    public void StartShowsSavedBestAndMusicWhileTheRabbitRuns()
    {
        string seen = start("highscore\t7\nmusic\t0.4");
        Assert.Contains("MainMenuCanvas [tap_to_start]\n  MainMenuPanel/BestScoreText: BEST SCORE: 7", seen);
        Assert.Contains("music: mainmenu_music at 0.40", seen);
        Assert.NotEmpty(bears);
        run("wait 1");
        Assert.InRange(rabbit.Angle, 265f, 275f);
    }

    [Fact]
    public void TapStartsAGame()
    {
        start("highscore\t7");
        string seen = run("tap");
        Assert.Equal(LevelManager.GameState.RUN, level.state);
        Assert.Contains("HUDCanvas []\n  HUDCanvas/BestScoreText: BEST SCORE: 7\n  HUDCanvas/ScoreText: SCORE: 0", seen);
        Assert.Contains("music: game_music", seen);
    }

    [Fact]
    public void TapMakesTheNextBearJumpOnce()
    {
        start("sound\t0.5");
        // With speed 0 the rabbit holds still, so next stays the same bear through both taps.
        rabbit.speed = 0;
        Assert.Matches("sounds: jump[12] at 0.50", run("tap", "tap"));
        // Single fails unless exactly one bear is running after the two taps.
        Bear bear = bears.Single(b => b.IsRunning);
        Assert.Same(bear, next);
        run("wait 0.5");
        Assert.Equal(3.92f, bear.transform.position.magnitude, 2);
        // The last tap comes after the first jump has ended, and the bear is expected to be back
        // in its wait state.
        run("wait 0.6", "tap");
        Assert.Equal(2.32f, bear.transform.position.magnitude, 2);
        Assert.Equal("wait", bear.GetComponentInChildren<Animator>().state);
    }

    [Fact]
    public void ABearInTheAirScoresOnceAndOneOnTheGroundEndsTheGame()
    {
        start();
        run("tap");
        jumpOver();
        Assert.Equal(1, ScoreManager.score);
        gameover();
        // Reaching gameover must not add to the score of 1 earned by the jump.
        Assert.Equal(1, ScoreManager.score);
        Assert.Equal(1, level.BearsKills);
        Assert.Contains(bears, b => b.GetComponentInChildren<Animator>().state.StartsWith("dead") && b.transform.position.magnitude < 2f);
    }

    [Fact]
    public void ALapStartsTheNextLevelWithAtMostTwelveBears()
    {
        start();
        // The high speed makes the rabbit lap quickly, so 40 short waits cross several level
        // starts without any tap.
        rabbit.speed = 3600;
        int most = 0;
        for (int lap = 0; lap < 40; lap++)
        {
            run("wait 0.1");
            most = Math.Max(most, bears.Length);
            // Without a tap, no bear may have entered any animator state.
            Assert.All(bears, b => Assert.Null(b.GetComponentInChildren<Animator>().state));
        }
        Assert.InRange(most, 3, 12);
    }

    [Fact]
    public void GameoverShowsTheScoresAndKeepsOnlyABetterBest()
    {
        start();
        run("tap");
        jumpOver();
        gameover();
        Assert.Contains("GameoverCanvas [GameOver]\n  gameover_bg/YourScoreText: 1\n  gameover_bg/BestScoreText: 1", Host.look());
        Assert.DoesNotContain("HUDCanvas", Host.look());
        // Reloading from the saved preferences shows that the best score of 1 persisted.
        Host.load();
        Assert.Contains("BEST SCORE: 1", run("tap"));
        gameover();
        // A second game ending at 0 leaves the best at 1.
        Assert.Contains("YourScoreText: 0\n  gameover_bg/BestScoreText: 1", Host.look());
    }

    [Fact]
    public void GameoverLeadsToAnotherGameOrTheMenu()
    {
        start();
        run("tap");
        gameover();
        run("press PlayAgainButton");
        Assert.Equal(LevelManager.GameState.RUN, level.state);
        gameover();
        Assert.Contains("MainMenuCanvas [tap_to_start]", run("press MainMenuButton"));
        Assert.Equal(LevelManager.GameState.PRERUN, level.state);
    }

    [Fact]
    public void SettingsChangeAndKeepTheVolumes()
    {
        start();
        // A tap while settings are open must not start a game.
        run("press SettingsButton", "tap");
        Assert.Equal(LevelManager.GameState.PRERUN, level.state);
        Assert.Contains("music: mainmenu_music at 0.30", run("slider MusicSlider 0.3", "slider SoundSlider 0.5"));
        // The click on closing settings already uses the new sound volume of 0.50.
        Assert.Contains("sounds: click at 0.50", run("press SettingsCloseButton"));
        Host.load();
        Assert.Contains("SoundSlider: 0.50\n  MusicSlider: 0.30", run("press SettingsButton"));
    }

    [Fact]
    public void ClosingSettingsOrTheLeaderboardReturnsToTheMenu()
    {
        start();
        // "back" closes settings just as the close button does.
        Assert.DoesNotContain("SettingsCanvas", run("press SettingsButton", "back"));
        run("press LeaderboardButton", "press LeaderboardCloseButton", "tap");
        Assert.Equal(LevelManager.GameState.RUN, level.state);
    }

    [Fact]
    public void EveryButtonClicksAtTheSoundVolume()
    {
        start("sound\t0.25");
        Assert.Contains("sounds: click at 0.25, click at 0.25\n", run("press SettingsButton", "press SettingsCloseButton"));
    }

    [Fact]
    public void AnalyticsLogsScreensAndEvents()
    {
        StringWriter log = new StringWriter();
        // Analytics lines are written to standard error, so it is redirected into log to be read.
        Console.SetError(log);
        start();
        rabbit.speed = 3600;
        run("wait 0.1", "tap");
        gameover();
        // The pattern requires this order: the Main Menu screen, the level event from the fast
        // lap, the Game screen, the start event, then Game Over.
        Assert.Matches("screen: Main Menu\n(.|\n)*Next Level/6\n(.|\n)*screen: Game\n.*Game/Start/Start Game/0\n(.|\n)*Game Over/Game Over/5\n", log.ToString());
    }

    [Fact]
    public void LeaderboardLoginShowsTheBestScoresAndYourPosition()
    {
        board("u2:Bob:9 u3:Cy:3");
        start("highscore\t5");
        // Before login only the saved best of 5 and the Facebook button show; after login Ann
        // ranks second, between Bob's 9 and Cy's 3.
        Assert.Contains("[Leaderboard]\n  YourScorePanel/Score: 5\n  buttons: FacebookButton,", run("press LeaderboardButton"));
        Assert.Contains("Position: 2\n  YourScorePanel/Name: Ann\n  YourScorePanel/Score: 5\n  Row1/Position: 1\n  Row1/Name: Bob\n  Row1/Score: 9\n  Row2/Position: 2\n  Row2/Name: Cy\n  Row2/Score: 3\n  buttons: FriendsButton,",
            run("press FacebookButton"));
    }

    [Fact]
    public void FriendsTabListsYouAndYourFriends()
    {
        board("u2:Bob:9 u3:Cy:8 u1:Ann:5");
        start();
        // Only u2 is a friend, so the friends tab lists Bob and Ann, while the overall tab also
        // shows Cy.
        Assert.Contains("Row1/Name: Bob\n  Row1/Score: 9\n  Row2/Position: 2\n  Row2/Name: Ann\n  Row2/Score: 5\n  buttons: OverallButton",
            run("press LeaderboardButton", "press FacebookButton", "press FriendsButton"));
        Assert.Contains("Row2/Name: Cy", run("press OverallButton"));
    }

    [Fact]
    public void AScoreGoesOnlineOnlyWhenLoggedIn()
    {
        start();
        run("tap");
        gameover();
        // Without a login no score store file is created.
        Assert.False(File.Exists(dir + "/parse.json"));
        start();
        run("press LeaderboardButton", "press FacebookButton", "press LeaderboardCloseButton", "tap");
        gameover();
        Assert.Contains("\"name\":\"Ann\",\"score\":0", File.ReadAllText(dir + "/parse.json"));
    }

    [Fact]
    public void TheCachedListShowsWhenNothingLoadsAndLaterRowsAreEmptied()
    {
        // The cached overall list is stored as name-score entries ending in "/"; with no store
        // file it is what the leaderboard shows.
        start("overallScore\tOld-4/Eve-2/");
        Assert.Contains("Row1/Name: Old\n  Row1/Score: 4\n  Row2/Position: 2\n  Row2/Name: Eve", run("press LeaderboardButton", "press FacebookButton"));
        board("u2:Bob:9");
        // After reloading against a one-row board, the second row left from the cache no longer
        // shows Eve.
        Assert.DoesNotContain("Eve", run("press FriendsButton", "press OverallButton"));
    }
}
