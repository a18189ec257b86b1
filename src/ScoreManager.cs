/*
 * Holds the current score as a static shared with LevelManager, along with the PlayerPrefs key
 * names used across screens, and shows the score and best score on the HUD. Awake reads the stored
 * high score, which is 0 when the key is absent. Update rewrites both labels every frame, and
 * checkBestScore reloads the best score after it may have changed.
 */
using UnityEngine;
using Parse;

public class ScoreManager : MonoBehaviour
{
    public static int score;
    public static string highscoreKey = "highscore";
    public static string userNameKey = "name";
    public static string userPositionKey = "position";
    public static string overallScoreKey = "overallScore";
    public static string friendsScoreKey = "friendsScore";
    private int bestScore;
    private int BEST_SCORE;

    private UnityEngine.UI.Text scoreText;
    private UnityEngine.UI.Text bestScoreText;

    private string friendsScoreString;
    private string[] friendsName;
    private int[] friendsScore;

    private string bestScoreTextString;

    void Awake()
    {
        scoreText = GetComponent<UnityEngine.UI.Text>();
        bestScoreText = GameObject.Find("HUDCanvas").transform.Find("BestScoreText").GetComponent<UnityEngine.UI.Text>();
        BEST_SCORE = PlayerPrefs.GetInt(highscoreKey);
        bestScore = BEST_SCORE;
        score = 0;
    }
	
    void Update()
    {
        scoreText.text = "SCORE: " + score;
        // Until checkBestScore runs, bestScoreTextString is null and the label shows the number
        // alone.
        bestScoreText.text = bestScoreTextString + bestScore;
    }

    public void checkBestScore()
    {
        BEST_SCORE = PlayerPrefs.GetInt(highscoreKey);
        bestScore = BEST_SCORE;
        bestScoreTextString = "BEST SCORE: ";
        bestScoreText.text = bestScoreTextString + bestScore;
    }
}
