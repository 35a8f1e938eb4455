/*
 * Exercises the networked menu features against a local game server: friend codes, prize claims,
 * score posting and leaderboards, matchmaking from reported matches, and rematches. The helpers
 * swap Settings.DeviceID or the saved-data folder to act as another device and then restore them,
 * so one process plays both sides. Progress is awaited with Until on something observable, except
 * where a seeded Random fixes the timing. Stopping the server near the end of a test checks the
 * offline answers.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The online jobs, with the game server stand-in started in-process and the engine's web calls pointed at it
public class ServerTests : Play
{
	public ServerTests () : base(true)
	{
	}
	
	// The frames run until the server has answered every call sent
	private static void Answered ()
	{
		Until(() => WWW.Pending == 0);
	}
	
	// Runs the commands, then the frames until the Loading overlay is gone
	private static void Loaded (params string[] Commands)
	{
		Run(Commands);
		Until(() => !Shown("Loading"));
	}
	
	// Runs the commands, then the frames until the friend code's answer has come
	private static void Added (params string[] Commands)
	{
		Run(Commands);
		Until(() => Shown("FriendAdd"));
	}
	
	// A report of a match in mode 1 by another device
	private static void Report (string Device, string Name, int Seed)
	{
		// Swapping DeviceID makes the report count as another device's; it is restored afterwards,
		// together with GameMode.
		string Mine = Settings.DeviceID;
		Settings.DeviceID = Device;
		Menus.PlayerName = Name;
		Menus.GameMode = 1;
		Menus.RandomSeed = Seed;
		// Uses 101 characters because 100 is shown below to be too few to post.
		Menus.MatchAction = new string('x', 101);
		Saver.Set("friends", 3);
		Menus.ReportYourSimData();
		// The report must reach the server before the device id is restored.
		Answered();
		Settings.DeviceID = Mine;
		Menus.GameMode = 0;
	}
	
	[Fact]
	public void StartKeepsTheFriendCodeThatTheEmailCarries ()
	{
		// Startup has already fetched a six-character code.
		Assert.Matches("^[A-Z0-9]{6}$", Saver.Get("code"));
		Run("call Sho Friends", "tap FriendEmailCode");
		Assert.Contains("%3A%20" + Saver.Get("code") + "%0A", Output.ToString());
	}
	
	[Fact]
	public void FriendsAreAddedOnceByCodeAndTheOwnerGetsAGift ()
	{
		string Mine = Saver.Get("code");
		// A three-character code fails locally, without any request.
		Run("call Sho Friends", "tap FriendCodeBox", "type ABC", "tap FriendAdd");
		Assert.Equal("The code must be 6 characters long", Text("FriendEnterBoxBody"));
		Assert.DoesNotContain("friends.php", Output.ToString());
		
		// A fresh folder makes a second device with its own saved data and code; the first
		// device's code is typed in lower case and still accepted.
		Device(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
		Added("call Sho Friends", "tap FriendCodeBox", "type " + Mine.ToLower(), "tap FriendAdd");
		Assert.Equal("Friend added!", Text("FriendEnterBoxBody"));
		Assert.Equal(1, Saver.GetInt("friends"));
		Added("tap FriendAdd");
		Assert.Equal("You are friends already", Text("FriendEnterBoxBody"));
		
		// Both an unknown code and the device's own code get the no-such-code answer.
		foreach (string Code in new[] { "ZZZZZZ", Saver.Get("code") })
		{
			Added("tap FriendCodeBox", "type " + Code, "tap FriendAdd");
			Assert.Equal("There is no such code", Text("FriendEnterBoxBody"));
		}
		
		// Back on the first device, currency arrives as the gift for being added.
		Device(Home);
		Until(() => Saver.GetInt("Currency") != 0);
		Assert.Equal(GameServer.Gift, Saver.GetInt("Currency"));
		
		// With the server down, the answer asks the player to retry.
		Server.Stop();
		Added("call Sho Friends", "tap FriendCodeBox", "type ZZZZZZ", "tap FriendAdd");
		Assert.Equal("Please try again later", Text("FriendEnterBoxBody"));
	}
	
	[Fact]
	public void PrizesPayFirstTheInitialThenTheKeptOnceAnHour ()
	{
		// The first claim pays 50 locally, without calling claiming.php.
		Run("call ClaimPrizeHit");
		Assert.Equal("CONNECTING TO STORE", Text("LoadingText"));
		Host.Run(2);
		Assert.Equal(50, Saver.GetInt("Currency"));
		Assert.Equal("PRIZE CLAIMED!", Text("PopupHeadText"));
		Assert.DoesNotContain("claiming.php", Output.ToString());
		
		// The next claim pays the amount kept in prizeString; a claim straight after that pays
		// nothing and shows no popup.
		int Kept = Saver.GetInt("prizeString");
		Loaded("call HidRec Popup", "call ClaimPrizeHit");
		Assert.Equal(50 + Kept, Saver.GetInt("Currency"));
		Assert.True(Shown("Popup"));
		
		Loaded("call HidRec Popup", "call ClaimPrizeHit");
		Assert.Equal(50 + Kept, Saver.GetInt("Currency"));
		Assert.False(Shown("Loading") || Shown("Popup"));
		
		// Offline, the Loading overlay still goes away.
		Server.Stop();
		Loaded("call ClaimPrizeHit");
		Assert.False(Shown("Loading"));
	}
	
	[Fact]
	public void ScoresArePostedAndTheLeaderboardsShowThem ()
	{
		Loaded("call ShowLeaderboards");
		// If the first board shown is not FRIENDS, one step right reaches it.
		if (Text("LeaderboardsTitle") != "FRIENDS") Loaded("tap LeaderboardsArrowRight");
		Assert.Equal("FRIENDS", Text("LeaderboardsTitle"));
		Assert.True(Shown("LeaderboardsError"));
		
		Menus.SetPlayerName("Me");
		// Score adds, so 1 then 4 gives 5, while HighScore keeps the maximum, 7 over 3.
		Run("call Score friends", "call Score friends 4", "call HighScore wins 7", "call HighScore wins 3");
		Assert.Equal(5, Saver.GetInt("friends"));
		Assert.Equal(7, Saver.GetInt("wins"));
		
		string Mine = Settings.DeviceID;
		// Eleven other devices post 11 to 21 to the same board, so Rival11 leads with 21 and the
		// player's 5 is outranked.
		for (int i = 1; i <= 11; i++)
		{
			Settings.DeviceID = "rival" + i;
			Menus.Menu.PostScore("Rival" + i, 1, 10 + i, null);
		}
		Settings.DeviceID = Mine;
		
		Answered();
		// Stepping away and back reloads the friends board with the new scores.
		Loaded("tap LeaderboardsArrowLeft", "tap LeaderboardsArrowRight");
		Assert.Equal("FRIENDS", Text("LeaderboardsTitle"));
		Assert.False(Shown("LeaderboardsError"));
		Assert.StartsWith("Rival11\nRival10\n", Text("LeaderboardsLeftName"));
		Assert.EndsWith("10.\n", Text("LeaderboardsLeftNum"));
		Assert.StartsWith("6.\n", Text("LeaderboardsRightNum"));
		Assert.EndsWith("<b><color=#47e7ff>Me</color></b>\n", Text("LeaderboardsRightName"));
		
		Loaded("tap LeaderboardsArrowLeft");
		Assert.Equal("WINS", Text("LeaderboardsTitle"));
		Assert.Equal("7\n", Text("LeaderboardsLeftScore"));
		
		Server.Stop();
		Loaded("tap LeaderboardsArrowRight");
		Assert.True(Shown("LeaderboardsError"));
		Run("tap LeaderboardsExit");
		Assert.False(Shown("Leaderboards"));
	}
	
	[Fact]
	public void FindMatchStartsAReportedMatchOrFailsOrIsLeft ()
	{
		// A mode-1 match reported by another device is what FindMatch picks up.
		Report("rival", "Rival", 42);
		UnityEngine.Random.InitState(11); // a wait of 0.7 seconds
		Run("call FindMatch 1");
		Assert.Equal("FINDING MATCH", Text("LoadingText"));
		Assert.True(Shown("EXIT"));
		
		// The found match is replayed: IsSim is set and the reported name, seed and friends are
		// taken over.
		Loaded();
		Assert.True(Menus.IsSim);
		Assert.Equal("Rival", Menus.OpponentName);
		Assert.Equal(42, Menus.RandomSeed);
		Assert.Equal(3, Menus.OpponentFriends);
		Host.Run(2.5f);
		Assert.Equal(1, Menus.GameMode);
		
		// No match was reported for mode 2, so matchmaking fails.
		Loaded("call LoadGame 0", "wait 3", "call FindMatch 2");
		Assert.Equal("MATCHMAKING FAILED", Text("PopupHeadText"));
		
		// Leaving the search by EXIT cancels it, so after 5.5 seconds nothing is shown and no
		// match has begun.
		Run("call HidRec Popup", "call FindMatch 1", "tap EXIT", "wait 5.5");
		Assert.False(Shown("Popup") || Shown("Loading"));
		Assert.Equal(0, Menus.GameMode);
	}
	
	[Fact]
	public void ReportsArePostedOnlyPastTheMinimumAction ()
	{
		Menus.GameMode = 1;
		// Exactly 100 characters is not enough, so this report is not posted and the search fails.
		Menus.AppendMatchAction(new string('x', 100));
		Menus.ReportYourSimData();
		Menus.AppendMatchAction("y");
		Answered();
		Loaded("call FindMatch 1");
		Assert.Equal("MATCHMAKING FAILED", Text("PopupHeadText"));
		
		// After one more character the report from the other device id is found, and its full
		// action text becomes MatchActionOpp.
		Settings.DeviceID = "rival";
		Menus.ReportYourSimData();
		Settings.DeviceID = SystemInfo.deviceUniqueIdentifier;
		Answered();
		Loaded("call FindMatch 1");
		Assert.Equal(new string('x', 100) + "y", Menus.MatchActionOpp);
	}
	
	[Fact]
	public void RematchIsAskedForOrDeclinedAndQuitGoesBack ()
	{
		// Two reports are made with seeds 5 and 6; the first match uses 6 and the rematch uses 5.
		Report("rival", "Rival", 5);
		Report("rival", "Rival", 6);
		UnityEngine.Random.InitState(11);
		Run("call FindMatch 1");
		Until(() => Menus.GameMode == 1);
		Assert.Equal(6, Menus.RandomSeed);
		
		UnityEngine.Random.InitState(14); // the opponent asks after 0.7 seconds
		Run("call Sho GameOver", "call RematchProcessBegan");
		// RematchResponse turns nonzero once the opponent's answer arrives.
		Until(() => Menus.RematchResponse != 0);
		Assert.Equal("Your opponent wants to play again!", Text("GameOverSpeech"));
		Run("tap GameOverRematch");
		Until(() => !Shown("GameOver"));
		Assert.Equal(5, Menus.RandomSeed);
		Assert.False(Shown("GameOver"));
		
		UnityEngine.Random.InitState(102); // the opponent gives up after 0.6 seconds
		Run("wait 3", "call Sho GameOver", "call RematchProcessBegan", "wait 1");
		Assert.Equal("Your opponent gave up", Text("GameOverSpeech"));
		// A declined rematch dims the rematch button to 0.25.
		Assert.Equal(0.25f, Scene.Find("GameOverRematch").guiTexture.color.r);
		
		// Quit leaves the game-over screen and returns to mode 0.
		Run("tap GameOverQuit", "wait 3");
		Assert.False(Shown("GameOver"));
		Assert.Equal(0, Menus.GameMode);
	}
}
