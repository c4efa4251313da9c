// Stand-in for the iPhone leaderboard plug-in's singleton that InitGame touches: an instance made
// on first use, nothing more.
public class GameCenterSingleton
{
    static GameCenterSingleton instance;

    public static GameCenterSingleton Instance
    {
        get
        {
            if (instance == null) instance = new GameCenterSingleton();
            return instance;
        }
    }
}
