// The game's settings
public class App
{
	public static string SystemName				= "ExampleGame";
	public static string Name					= "Example Game";
	public static string BundleID				= "com.example.game";
	public static string AndroidBundleID		= "com.example.game";
	public static string AppleID				= "100000000";
	public static string GoogleChartboostID		= "example-chartboost-id";
	public static string GoogleChartboostSig	= "example-chartboost-signature";
	
	public static MoreApp[] MoreApps = {
		new MoreApp { BundleID = "com.example.other", ImageName = "Other" },
		new MoreApp { BundleID = "", ImageName = "Soon" }
	};
	
	/// <summary>
	/// Score and GameCenterOnly are not set here, so every board starts at zero and false.
	/// </summary>
	public static LeaderboardClass[] Leaderboards = {
		new LeaderboardClass { ID = "friends", Name = "LB_Friends" },
		new LeaderboardClass { ID = "wins", Name = "LB_Wins" }
	};
	
	/// <summary>
	/// Value is the currency that Game.AchievementCompleted adds through AddCurrency: 25 for the
	/// first, 50 for the second. Progress, LocalReported and GameCenterOnly start at zero and
	/// false.
	/// </summary>
	public static AchievementClass[] Achievements = {
		new AchievementClass { ID = "firstwin", Name = "ACH_FirstWin", Description = "ACH_FirstWinDesc", Value = 25 },
		new AchievementClass { ID = "tenfriends", Name = "ACH_TenFriends", Description = "ACH_TenFriendsDesc", Value = 50 }
	};
	
	public static UnlockClass[] Unlocks = {
		new UnlockClass { Name = "hat", Value = 100 },
		new UnlockClass { Name = "cape", Value = 250 }
	};
}

public class MoreApp
{
	public string BundleID;
	public string ImageName;
}

public class LeaderboardClass
{
	public string ID;
	public string Name;
	public int Score;
	public bool GameCenterOnly;
}

public class AchievementClass
{
	public string ID;
	public string Name;
	public string Description;
	public float Progress;
	public bool LocalReported;
	public bool GameCenterOnly;
	public int Value;
}

public class UnlockClass
{
	public string Name;
	public int Value;
}
