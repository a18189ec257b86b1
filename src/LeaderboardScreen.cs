/*
 * Runs the leaderboard screen. Showing it enables its canvas. When the player is logged in to
 * Facebook, it asks SocialController for the overall best scores; otherwise it shows the Facebook
 * button and hides both score lists. Score results arrive as one string through bestScoreLoaded or
 * bestScoreFriendsLoaded, are cached in PlayerPrefs under a key per list, and are written into the
 * Text rows of the matching scroll list. The player's own position, name and high score come from
 * PlayerPrefs. Start must run before show or hide, since it resolves every scene reference they
 * use.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Parse;
using Facebook;


public class LeaderboardScreen : UIScreen {

    private GameObject canvas;
    private Animator animator;
    private GameObject facebookLoginShadow, facebookLoginButton, scrollRecOverall, scrollRecFriends;
    private Text playerPos, playerName, playerScore;

    private int heightScrollRecWithFacebookBtn = 140,
                heightScrollRecWithoutFacebookBtn = 180;

    // Listeners
    private InternetChecker internetChecker;
    private TouchListener touchListener;   

    private Text[] bestScoresComponents;

    /// <summary>
    /// Every lookup is by exact object name and child path, so renaming any of these objects in the
    /// scene breaks this screen when it starts.
    /// </summary>
    void Start () {

        touchListener = GameObject.Find("TouchListener").GetComponent<TouchListener>();
        internetChecker = GameObject.Find("InternetChecker").GetComponent<InternetChecker>();

        canvas = GameObject.Find("LeaderboardCanvas");
        animator = canvas.GetComponent<Animator>();
        facebookLoginButton = canvas.transform.Find("LeaderboardPanel/FacebookButton").gameObject;        
        scrollRecOverall = canvas.transform.Find("LeaderboardPanel/ScrollRecOverall").gameObject;
        scrollRecFriends = canvas.transform.Find("LeaderboardPanel/ScrollRecFriends").gameObject;
        playerPos = canvas.transform.Find("LeaderboardPanel/YourScorePanel/Position").GetComponent<Text>();
        playerName = canvas.transform.Find("LeaderboardPanel/YourScorePanel/Name").GetComponent<Text>();
        playerScore = canvas.transform.Find("LeaderboardPanel/YourScorePanel/Score").GetComponent<Text>();        
                   
    }
	
	// Update is called once per frame
	void Update () {}

    /// <summary>
    /// The screen is marked active for TouchListener before the canvas appears. setPlayerData runs
    /// in both branches, so the player's own row is filled even when not logged in.
    /// </summary>
    public override void show()
    {
        // Checking for screen
        TouchListener.screen = TouchListener.GameScreen.LEADERBOARD;

        canvas.GetComponent<Canvas>().enabled = true;
        animator.Play("Leaderboard");

        if (FB.IsLoggedIn)
        {
            SocialController.Instance.GotUser();
            showLeaderboard();
        }
        else
        {
           hideLeaderboard();
        }  

        setPlayerData();
    }

    public override void hide()
    {
        canvas.GetComponent<Canvas>().enabled = false;
        animator.Play("Default");
    }

    /// <summary>
    /// In the logged-out state only the Facebook button is visible, with neither score list shown.
    /// </summary>
    public void hideLeaderboard() 
    {
        facebookLoginButton.SetActive(true);
        scrollRecOverall.SetActive(false);
        scrollRecFriends.SetActive(false);
    }

    public void showLeaderboard() 
    {
        facebookLoginButton.SetActive(false);

        getBestScoresOverall();
    }

    /// <summary>
    /// Each label keeps its previous text when its PlayerPrefs key is absent; the high score is
    /// stored as an int and the position as a string.
    /// </summary>
    public void setPlayerData() 
    {
        Debug.LogError("PARSE POS" + PlayerPrefs.GetString(ScoreManager.userPositionKey));
        Debug.LogError("PARSE SCORE" + PlayerPrefs.GetInt(ScoreManager.highscoreKey));

        if (PlayerPrefs.HasKey(ScoreManager.userPositionKey)) {
            playerPos.text = PlayerPrefs.GetString(ScoreManager.userPositionKey);
        }
        if (PlayerPrefs.HasKey(ScoreManager.userNameKey))
        {
            playerName.text = PlayerPrefs.GetString(ScoreManager.userNameKey);
        }
        if (PlayerPrefs.HasKey(ScoreManager.highscoreKey))
        {
            playerScore.text = "" + PlayerPrefs.GetInt(ScoreManager.highscoreKey);
        }        
    }
    
    /// <summary>
    /// Only one list is active at a time, and rows are not filled here; they are written when a
    /// score string reaches bestScoreLoaded.
    /// </summary>
    public void getBestScoresOverall()
    {
        scrollRecFriends.SetActive(false);
        scrollRecOverall.SetActive(true);
        SocialController.Instance.GetBestScoresOverall();
    }

    public void bestScoreLoaded(string scores)
    {
        scoresLoaded(scores, ScoreManager.overallScoreKey, scrollRecOverall);
    }

    public void bestScoreFriendsLoaded(string scores)
    {
        scoresLoaded(scores, ScoreManager.friendsScoreKey, scrollRecFriends);
    }

    // shows the loaded scores and caches them under scoreKey; with none, the cached ones, else empty rows
    private void scoresLoaded(string scores, string scoreKey, GameObject scrollRec)
    {
         // A non-empty result overwrites the cache, so a null or empty result falls back to the
         // last list stored under the same key.
         if (scores != null && scores != string.Empty)
             {
                getBestScores( scores, scrollRec );
                PlayerPrefs.SetString(scoreKey, scores);
                PlayerPrefs.Save();
            } else if (PlayerPrefs.HasKey(scoreKey)) {
                scores = PlayerPrefs.GetString(scoreKey);
                getBestScores( scores, scrollRec );
            }else{
                // With nothing received and nothing cached, names and scores are blanked while the
                // Position labels keep their text.
                setEmptyToScroll( scrollRec.transform.GetComponentsInChildren<Text>() );
            }           
    }

    /// <summary>
    /// This mirrors getBestScoresOverall for the friends list; its rows are written when a string
    /// reaches bestScoreFriendsLoaded.
    /// </summary>
    public void getBestScoresFriends()
    {
        scrollRecOverall.SetActive(false);
        scrollRecFriends.SetActive(true);
        SocialController.Instance.GetBestScoresFriends();
    }

    private void setEmptyToScroll(Text[] _bestScoresComponents)
    {
        foreach (Text text in _bestScoresComponents) {
            if (text.name != "Position") {
                text.text = string.Empty;
            }
        }

    }

    /// <summary>
    /// Expects entries separated by '/', each holding a name and a score joined by the last '-' in
    /// the entry, so names may contain hyphens: "Ann-Lee-120/Bob-90" gives Ann-Lee 120 and Bob 90.
    /// Text children are visited in hierarchy order, and only a Score label moves on to the next
    /// entry, so each row must list its Position, Name and Score labels in that order.
    /// </summary>
    public void getBestScores(string scores, GameObject _scrollRec)
    {   
        bestScoresComponents = _scrollRec.transform.GetComponentsInChildren<Text>();
 		// RemoveEmptyEntries drops a trailing or doubled '/', so "A-1/" yields a single entry.
 		string[] splittedScores = scores.Split(new char[]{ '/' }, System.StringSplitOptions.RemoveEmptyEntries);
        bool isOk = true;
		int indexInSplitted = 0;
		// The lookahead matches a '-' with no further '-' after it, so the split happens at the
		// last hyphen only.
		string[] currentSplitted = System.Text.RegularExpressions.Regex.Split(splittedScores[indexInSplitted], "-(?=[^-]*$)");		
		foreach (Text c in bestScoresComponents)
		{
            // Once the entries run out, the remaining rows are blanked except for their Position
            // labels.
            if (isOk == false) {
                if (c.name != "Position")
                {
                    c.text = string.Empty;
                }
            } else {
                switch (c.name)
                { 
                    case "Position":
                        // One-based rank taken from the index of the entry currently being
                        // written.
                        c.text = "" + (indexInSplitted + 1);
                            break;
                        case "Name":
                        if (isOk == true)
                        {
                            c.text = currentSplitted[0];
                        }
                        else
                        {
                            c.text = string.Empty;
                        }
                        break;
                    case "Score":                 
                        if (isOk == true)
                        {
                            c.text = currentSplitted[1];			
                            // With 2 entries, the second Score label moves the index to 2, which
                            // equals the length, so isOk turns false and every later row is
                            // cleared.
                            indexInSplitted++;
                            if (indexInSplitted < splittedScores.Length)
                            {
                                currentSplitted = System.Text.RegularExpressions.Regex.Split(splittedScores[indexInSplitted], "-(?=[^-]*$)");
                            }
                            else
                            {
                                isOk = false;
                            }
                        }
                        else
                        {
                            c.text = string.Empty;
                        }
                        break;
                    default:
                        break;
                 }
            }
		}
	}

}
