// Stand-in for Facebook's FB, the sign-in service: not logged in until Login, which signs in the account
// of the settings FB_USER_ID, FB_USER_NAME and FB_FRIENDS (the friends' ids, comma-separated), and
// refuses when FB_USER_ID is not set.
using System;

namespace Facebook;

public static class FB
{
    public static bool IsLoggedIn { get; private set; }
    public static string UserId { get; private set; }
    public static string UserName { get; private set; }
    public static string[] FriendIds { get; private set; }

    public static void Init()
    {
        IsLoggedIn = false;
    }

    public static void Login(Action callback)
    {
        UserId = Environment.GetEnvironmentVariable("FB_USER_ID");
        UserName = Environment.GetEnvironmentVariable("FB_USER_NAME") ?? UserId;
        FriendIds = (Environment.GetEnvironmentVariable("FB_FRIENDS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
        IsLoggedIn = UserId != null;
        callback();
    }
}
