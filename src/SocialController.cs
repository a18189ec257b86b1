/*
 * Links the leaderboard to Facebook sign-in and to a Parse class named "Score". login stores the
 * user's name and rank in PlayerPrefs and then shows the leaderboard. SaveScore keeps one record
 * per user id. The two getters send the top scores, overall or among friends, to LeaderboardScreen
 * as a single string. Instance is set in Awake, but leaderboard is found only in Start, so the
 * methods that use it need Start to have run.
 */
using UnityEngine;
using System.Linq;
using Parse;
using Facebook;

public class SocialController : MonoBehaviour
{
    public static SocialController Instance;

    // rows of each leaderboard list
    public int scoresCount = 10;

    private string scoreClass = "Score";
    private LeaderboardScreen leaderboard;

    void Awake()
    {
        Instance = this;
        FB.Init();
    }

    void Start()
    {
        leaderboard = GameObject.Find("LeaderboardCanvas").GetComponent<LeaderboardScreen>();
    }

    public bool isLoggedIn()
    {
        return FB.IsLoggedIn;
    }

    // FacebookButton
    public void login()
    {
        FB.Login(() =>
        {
            if (FB.IsLoggedIn)
            {
                GotUser();
                leaderboard.showLeaderboard();
                leaderboard.setPlayerData();
            }
        });
    }

    // the user's name and position: 1 + the users with a higher score
    public void GotUser()
    {
        // Ties do not count as higher: with scores 50, 40, 40 and a high score of 40, higher is 1
        // and the position is 2.
        int higher = ParseObject.GetQuery(scoreClass).WhereGreaterThan("score", PlayerPrefs.GetInt(ScoreManager.highscoreKey)).CountAsync().Result;
        PlayerPrefs.SetString(ScoreManager.userNameKey, FB.UserName);
        PlayerPrefs.SetString(ScoreManager.userPositionKey, "" + (higher + 1));
        PlayerPrefs.Save();
    }

    // one record a user
    public void SaveScore(int score)
    {
        // Reusing the user's existing record keeps its objectId, so saving replaces that record
        // instead of adding a second one.
        ParseObject record = ParseObject.GetQuery(scoreClass).WhereEqualTo("userId", FB.UserId).FindAsync().Result.FirstOrDefault() ?? new ParseObject(scoreClass);
        record["userId"] = FB.UserId;
        record["name"] = FB.UserName;
        record["score"] = score;
        record.SaveAsync();
    }

    public void GetBestScoresOverall()
    {
        leaderboard.bestScoreLoaded(bestScores(ParseObject.GetQuery(scoreClass)));
    }

    public void GetBestScoresFriends()
    {
        // The user's own id is added, so their score appears among their friends' scores.
        leaderboard.bestScoreFriendsLoaded(bestScores(ParseObject.GetQuery(scoreClass).WhereContainedIn("userId", FB.FriendIds.Append(FB.UserId))));
    }

    // best first, as "name-score/name-score/"
    private string bestScores(ParseQuery query)
    {
        string scores = "";
        foreach (ParseObject record in query.OrderByDescending("score").Limit(scoresCount).FindAsync().Result)
        {
            // Each entry ends with a slash, as in "a-50/b-40/"; with no records the string is
            // empty.
            scores += record["name"] + "-" + record["score"] + "/";
        }
        return scores;
    }
}
