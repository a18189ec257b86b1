/*
 * Drives a round of play. At start it finds the menu, HUD, game-over and settings objects; it then
 * tracks the GameState and places bears on a circle for each level. A new round goes through
 * prepareNewGame, which resets score, lives, difficulty and bears and then generates the first
 * level. run calls prepareNewGame and then restarts the rabbit, and both startMainMenu and
 * startGame go through run. nextLevel raises difficulty and regenerates the bears, decrementLive
 * ends the round when lives run out, and gameover stores the high score and logs progress to
 * Google Analytics.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour
{

    public enum GameState
    {
        PRERUN, RUN, PAUSE, GAMEOVER
    };

    /// <summary>
    /// Angle of the next spawn slot; generateLevel walks it down from START_ANGLE.
    /// </summary>
    private float curAngle;
    private float angle;
    /// <summary>
    /// w and h are 0.64 and are only used halved, adding 0.32 to circleR for a placement radius of
    /// 2.32.
    /// </summary>
    private float w = 2f * 0.32f;
    private float h = 2f * 0.32f;
    private float circleR = 2f;
    private float START_ANGLE = 288f;
    /// <summary>
    /// Base spawn chance in percent per slot; it starts at INIT_GAME_INDEX and rises by one with
    /// each nextLevel.
    /// </summary>
    private int gameIndex;
    /// <summary>
    /// 12 degrees between neighbouring spawn slots.
    /// </summary>
    private static float deltaAngle = 360f / 30;
    private int INIT_GAME_INDEX = 5;
    /// <summary>
    /// Percent added to the spawn chance after each slot roll that misses.
    /// </summary>
    private int generateChanceCorrection = 5;
    //events    
    private BadRabbit badRabbit;
    private int bearsKills;
    //main menu linkage
    private GameObject mainMenuCanvas;
    private Animator mainMenuAnimator;
    private UnityEngine.UI.Text mainMenuBestScore;
    private ScoreManager scoreManager;
    //HUD linkage
    private GameObject HUDCanvas;
    //game over linkage
    private GameObject gameoverCanvas;
    private UnityEngine.UI.Text gameoverText;
    private UnityEngine.UI.Text gameoverYourScore;
    private UnityEngine.UI.Text gameoverBestScore;
    private Animator gameoverAnimator;
    //game state 
    public GameState state;
    //MAX BEARS ON FACE ON LEVEL
    private int curMaxBearsCount = 2;
    /// <summary>
    /// Cap for curMaxBearsCount, reached from the starting 2 after ten calls to nextLevel.
    /// </summary>
    private int MAX_BEARS_COUNT = 12;
    //LIVES
    private int liveCount = 1;
    //AUDIO
    public AudioClip mainmmenuMusic, gameMusic;
    private SettingsScreen settings;

    
    public GoogleAnalyticsV3 googleAnalytics;

    void Update()
    {
    }
    // Use this for initialization
    void Start()
    {
        // Keeps the device screen from dimming while the game runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        //
        scoreManager = GameObject.Find("HUDCanvas").transform.Find("ScoreText").GetComponent<ScoreManager>();
        badRabbit = GameObject.Find("Rabbit").GetComponent<BadRabbit>();
        //
        mainMenuCanvas = GameObject.Find("MainMenuCanvas");
        mainMenuAnimator = mainMenuCanvas.GetComponent<Animator>();
        mainMenuBestScore = mainMenuCanvas.transform.Find("MainMenuPanel/BestScoreText").GetComponent<UnityEngine.UI.Text>();
        //
        gameoverCanvas = GameObject.Find("GameoverCanvas");
        gameoverAnimator = gameoverCanvas.GetComponent<Animator>();
        gameoverYourScore = gameoverCanvas.transform.Find("gameoverPanel/gameover_bg/YourScoreText").GetComponent<UnityEngine.UI.Text>();
        gameoverBestScore = gameoverCanvas.transform.Find("gameoverPanel/gameover_bg/BestScoreText").GetComponent<UnityEngine.UI.Text>();
        //
        HUDCanvas = GameObject.Find("HUDCanvas");
        settings = GameObject.Find("SettingsCanvas").GetComponent<SettingsScreen>();

        // startMainMenu leads to prepareNewGame, which uses scoreManager and badRabbit, so it must
        // come after those lookups.
        startMainMenu();
    }

    /// <summary>
    /// Places the bear at curAngle rather than at a random spot. The angle curAngle - 270 is
    /// measured from the x axis on a circle of radius 2.32; for curAngle 288 that is 18 degrees, at
    /// about (2.21, 0.72).
    /// </summary>
    private void SetRandomPosForBear(Bear bear)
    {
        float x = (w / 2f + circleR) * Mathf.Cos((90 - (360 - curAngle)) * Mathf.Deg2Rad);
        float y = (h / 2f + circleR) * Mathf.Sin((90 - (360 - curAngle)) * Mathf.Deg2Rad);
        bear.InitPos(x, y, curAngle);
    }

    /// <summary>
    /// Going from 288 down to 24 in 12-degree steps gives 23 slots. Each slot rolls 0-99 against
    /// chance. A hit spawns a bear if fewer than curMaxBearsCount have been placed and resets
    /// chance to gameIndex; a miss adds 5, so with gameIndex 5 the chance goes 5, 10, 15 until a
    /// hit. A hit after the cap is reached leaves chance unchanged.
    /// </summary>
    private void generateLevel()
    {
        Bear bear;
        int countBearsInGenerate = 0;
        int chance = gameIndex;

        while (curAngle > 20f)
        {
            int r = Random.Range(0, 100);
            if (r < chance)
            {
                if (countBearsInGenerate < curMaxBearsCount)
                {
                    // Bears come from the TrashMan pool and are parented under BearCollection,
                    // which clearPrevLevel empties.
                    bear = TrashMan.spawn("bear").GetComponent<Bear>();
                    bear.transform.parent = GameObject.Find("BearCollection").transform;
                    SetRandomPosForBear(bear);
                    chance = gameIndex;
                    countBearsInGenerate++;
                }                
            }
            else
            {
                chance += generateChanceCorrection;
            }

            curAngle -= deltaAngle;
        }
        
    }

    /// <summary>
    /// Order matters: the old bears are cleared and curAngle is reset before generateLevel spawns
    /// the new set.
    /// </summary>
    public void nextLevel()
    {
        gameIndex++;

        if (curMaxBearsCount < MAX_BEARS_COUNT)
        {
            curMaxBearsCount++;
        }
         curAngle = START_ANGLE;
        clearPrevLevel();
        generateLevel();
        
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Game")
            .SetEventAction("Next Level")
            .SetEventLabel("Next Level")
            .SetEventValue(gameIndex));
    }

    public int BearsKills
    {
        get { return bearsKills; }
        set { bearsKills = value; }
    }


    private void clearPrevLevel()
    {        
        BearsCollection collection = GameObject.Find("BearCollection").GetComponent<BearsCollection>();
        collection.clear();
    }

    private void gameover()
    {        
        state = GameState.GAMEOVER;

        setGameoverData();
        gameoverAnimator.Play("GameOver");

        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Game")
            .SetEventAction("Game Over")
            .SetEventLabel("Game Over")
            .SetEventValue(gameIndex));
    }

    //Gameover data and Settings high score
    private void setGameoverData()
    {
        HUDCanvas.GetComponent<Canvas>().enabled = false;
        gameoverCanvas.GetComponent<Canvas>().enabled = true;

        SetHighscore();
    }

    //high score
    private void SetHighscore()
    {
        // The stored high score and the social save change only when the key is missing, as on the
        // first game, or when the new score beats the stored one.
        if (PlayerPrefs.HasKey(ScoreManager.highscoreKey))
        {
            if (PlayerPrefs.GetInt(ScoreManager.highscoreKey) < ScoreManager.score)
            {  
                PlayerPrefs.SetInt(ScoreManager.highscoreKey, ScoreManager.score);
                // Saving in parse database
                if (SocialController.Instance.isLoggedIn()) 
                {
                    SocialController.Instance.SaveScore(ScoreManager.score); 
                }
            }
        }
        else
        {
            PlayerPrefs.SetInt(ScoreManager.highscoreKey, ScoreManager.score);
            // Saving in parse database
            if (SocialController.Instance.isLoggedIn())
            {
                SocialController.Instance.SaveScore(ScoreManager.score);
            }
        }
        PlayerPrefs.Save();
        gameoverYourScore.text = "" + ScoreManager.score;
        // The best score is read back after the possible update, so it shows the larger of the old
        // and new values.
        gameoverBestScore.text = "" + PlayerPrefs.GetInt(ScoreManager.highscoreKey);        
    }

    //decrement live
    public void decrementLive()
    {
        // Hits only count in RUN, so those during PRERUN or after game over are ignored; with
        // liveCount starting at 1, the first counted hit ends the game.
        if (state == GameState.RUN)
        {
            liveCount--;
            if (liveCount <= 0)
            {
                gameover();
            }
        }
    }

    /// <summary>
    /// Resets difficulty to gameIndex 5 and a cap of 2 bears, and zeroes the shared static score.
    /// It then refreshes the HUD best score from PlayerPrefs before the level is regenerated.
    /// </summary>
    public void prepareNewGame()
    {
        liveCount = 1;
        gameIndex = INIT_GAME_INDEX;
        curMaxBearsCount = 2;
        curAngle = START_ANGLE;
        ScoreManager.score = 0;
        scoreManager.checkBestScore();
        bearsKills = 0;
        clearPrevLevel();
        badRabbit.restart();
        generateLevel();
    }

    public void startGame()
    {

        googleAnalytics.LogScreen(new AppViewHitBuilder()
            .SetScreenName("Game"));

        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Game")
            .SetEventAction("Start")
            .SetEventLabel("Start Game")
            .SetEventValue(0));

        // run, called last, rebuilds the level that was set up behind the main menu, so the round
        // starts fresh.
        state = GameState.RUN;
        HUDCanvas.GetComponent<Canvas>().enabled = true;
        gameoverCanvas.GetComponent<Canvas>().enabled = false;
        gameoverAnimator.Play("Default");
        scoreManager.checkBestScore();
        settings.playMusic(gameMusic);

        run();
    }

    public void startMainMenu()
    {
        googleAnalytics.LogScreen(new AppViewHitBuilder()
            .SetScreenName("Main Menu"));

        TouchListener.screen = TouchListener.GameScreen.MAINMENU;
        // The game is prepared in PRERUN behind the menu, where decrementLive ignores hits.
        state = GameState.PRERUN;
        mainMenuAnimator.Play("tap_to_start");
        mainMenuCanvas.GetComponent<Canvas>().enabled = true;
        mainMenuBestScore.text = "BEST SCORE: " + PlayerPrefs.GetInt(ScoreManager.highscoreKey);
        HUDCanvas.GetComponent<Canvas>().enabled = false;
        gameoverCanvas.GetComponent<Canvas>().enabled = false;
        gameoverAnimator.Play("Default");
        settings.playMusic(mainmmenuMusic);

        run();
    }

    public void run()
    {
        prepareNewGame();
        badRabbit.run();
    }


}
