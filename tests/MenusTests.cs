/*
 * Drives the menu layer through the Play harness. Each test either issues scripted commands (call,
 * tap, drag, type, wait, focus) or calls Menus directly, then advances frames with Host.Run. It
 * asserts on the scene listing, on whether named objects are shown, on saved preferences and on
 * the captured Output log. Side effects such as opened addresses, analytics events and
 * interstitials are seen only through that log, so many tests search it or count its lines.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MenusTests : Play
{
	/// <summary>
	/// Counts occurrences of the literal text in everything logged so far, including what startup
	/// already logged; Regex.Escape makes brackets and dots match as plain characters.
	/// </summary>
	private int Count (string Printed)
	{
		return Regex.Matches(Output.ToString(), Regex.Escape(Printed)).Count;
	}
	
	[Fact]
	public void StartShowsTheLocalisedMenuWithTheFirstAdAndFadesIn ()
	{
		// The listing exists before any frame runs: the title, both more-app buttons and localized
		// text for MORE1 only.
		Assert.Equal("Title: Example Game\n[MORE0]\n[MORE1]\nMORE1Text: Coming soon\n", Scene.Show());
		Assert.Equal("OK", Text("Popup1Text"));
		Assert.Equal("Friends", App.Leaderboards[0].Name);
		Assert.Equal("MoreOther", Scene.Find("MORE0").guiTexture.texture.name);
		// MORE0 carries the other app's texture, while MORE1 is drawn dimmed at 0.2 red.
		Assert.Equal(0.2f, Scene.Find("MORE1").guiTexture.color.r);
		Assert.DoesNotContain("Error", Output.ToString());
		// Startup shows exactly one interstitial, which is the baseline that later counts start
		// from.
		Assert.Equal(1, Count("interstitial shown"));
		
		GUITexture Fade = Scene.Find("Fade").guiTexture;
		Assert.True(Fade.enabled);
		// The fade overlay is on at start and off after 1.5 seconds of frames.
		Host.Run(1.5f);
		Assert.False(Fade.enabled);
	}
	
	[Fact]
	public void TapsOnHiddenButtonsDoNothingExitClosesItsParentAndTutorialsLetOneThrough ()
	{
		// HidRec hides the popup before its first button is tapped, so the tap must not reach the
		// handler that would open the store.
		Run("call Popup2 Head Text UnlockNotEnough", "call HidRec Popup", "tap PopupTwo1");
		Assert.False(Shown("Store"));
		
		// EXIT closes the Loading overlay that holds it.
		Run("call LoadingExit Wait", "tap EXIT");
		Assert.False(Shown("Loading"));
		
		// With the tutorial flag set, only the button named in TutorialAllow reacts: PopupTwo1 is
		// ignored and the popup stays up until PopupTwo2 is tapped.
		Menus.IsTutorial = true;
		Menus.TutorialAllow = "PopupTwo2";
		Run("call Popup2 Head Text x", "tap PopupTwo1");
		Assert.True(Shown("Popup"));
		Run("tap PopupTwo2");
		Assert.False(Shown("Popup"));
	}
	
	[Fact]
	public void DraggedScrollMovesWithinItsLimitAndGoesOn ()
	{
		Transform Scroll = Scene.Find("MoreScroll").transform;
		// A 96-pixel drag to the left moves the scroll to between -0.13 and -0.1 in local units.
		Run("drag MoreScroll -96 0");
		float Lifted = Scroll.localPosition.x;
		Assert.InRange(Lifted, -0.13f, -0.1f);
		
		// After the drag the scroll keeps moving left by at least another 0.05, but not past its
		// -0.5 limit.
		Host.Run(0.5f);
		Assert.InRange(Scroll.localPosition.x, -0.5f, Lifted - 0.05f);
		
		// An oversized drag is clamped, so the position ends exactly at -0.5.
		Run("drag MoreScroll -3000 0", "wait 0.5");
		Assert.Equal(-0.5f, Scroll.localPosition.x);
	}
	
	[Fact]
	public void PopupsShowTheirButtonsAndCloseByThem ()
	{
		// Popup texts are upper-cased, and the plain popup lists no buttons.
		Run("call Popup Head \"Some text\"");
		Assert.Equal("HEAD", Text("PopupHeadText"));
		Assert.Equal("SOME TEXT", Text("PopupText"));
		Assert.DoesNotContain("[Popup", Scene.Show());
		
		// Popup1's label is OK when no fifth argument is given, and SURE when one is.
		Run("call Popup1 H T x");
		Assert.Equal("OK", Text("Popup1Text"));
		Run("call Popup1 H T x Sure");
		Assert.Equal("SURE", Text("Popup1Text"));
		Run("tap Popup1");
		Assert.False(Shown("Popup"));
		
		Run("call Popup2 H T x", "tap PopupTwo2");
		Assert.False(Shown("Popup"));
		// Popup2 takes two labels, and Popup1 must stay hidden so only the two-button variant
		// shows.
		Run("call Popup2 H T x Go Stay");
		Assert.Equal("GO", Text("PopupTwo1Text"));
		Assert.Equal("STAY", Text("PopupTwo2Text"));
		Assert.False(Shown("Popup1"));
		Run("tap PopupTwo1");
		Assert.False(Shown("Popup"));
		
		Run("call PopupShare H T x");
		Assert.Contains("[PopupShareFacebook]\n[PopupShareTwitter]", Scene.Show());
		Run("tap PopupShareTwitter");
		Assert.False(Shown("Popup"));
		
		// Accepting the rate prompt logs an analytics event and opens the store page.
		Run("call RateApp", "tap PopupTwo1");
		Assert.Contains("Flurry: RateApp,Rated,Yes", Output.ToString());
		Assert.Contains("OpenURL: http://play.google.com/store/apps/details?id=com.example.game", Output.ToString());
	}
	
	[Fact]
	public void LoadingOverlaysShowTheirButtonsAndCycleTheWheel ()
	{
		Run("call Loading Wait");
		Assert.Equal("WAIT", Text("LoadingText"));
		// A plain Loading overlay has neither EXIT nor DARK.
		Assert.False(Shown("EXIT") || Shown("DARK"));
		
		GUITexture Wheel = Scene.Find("LoadingWheel").guiTexture;
		float Before = Wheel.color.r;
		// The wheel's animation is observed as a change in its red value within 0.2 seconds.
		Host.Run(0.2f);
		Assert.NotEqual(Before, Wheel.color.r);
		
		// Each variant shows only its own extra object, and calling one after the other switches
		// between them.
		Run("call LoadingDark Wait");
		Assert.True(Shown("DARK") && !Shown("EXIT"));
		Run("call LoadingExit Wait");
		Assert.True(Shown("EXIT") && !Shown("DARK"));
		Run("tap EXIT");
		Assert.False(Shown("Loading"));
	}
	
	[Fact]
	public void LoadGameFadesIntoAMatchAndBackAndAudioFades ()
	{
		// Waiting 1.5 seconds lets the start fade finish, so only LoadGame's fade is measured:
		// half a second in, alpha is between 0.1 and 0.3 and the mode has not switched yet.
		Run("wait 1.5", "call LoadGame 2", "wait 0.5");
		Assert.InRange(Scene.Find("Fade").guiTexture.color.a, 0.1f, 0.3f);
		Assert.Equal(0, Menus.GameMode);
		// Once the fade ends the mode switches, and LastMode keeps the mode left behind.
		Host.Run(3);
		Assert.Equal(2, Menus.GameMode);
		Assert.Equal(0, Menus.LastMode);
		Assert.False(Shown("Menu"));
		
		Run("call LoadGame 0", "wait 3");
		Assert.Equal(0, Menus.GameMode);
		Assert.Equal(2, Menus.LastMode);
		Assert.True(Shown("Menu"));
		Assert.False(Scene.Find("Fade").guiTexture.enabled);
		
		// Fading to 0.5 settles at alpha between 0.5 and 0.52.
		Run("call Fade 0.5", "wait 1.5");
		Assert.InRange(Scene.Find("Fade").guiTexture.color.a, 0.5f, 0.52f);
		
		Menus.EffectsSource.volume = 1;
		Menus.EffectsSource.Play();
		// After 0.1 seconds the volume is below 0.95 but still at least 0.5, and 0.6 seconds later
		// the source has stopped playing.
		Run("call FadeAudio EffectsSource 0 2", "wait 0.1");
		Assert.InRange(Menus.EffectsSource.volume, 0.5f, 0.95f);
		Host.Run(0.6f);
		Assert.False(Menus.EffectsSource.isPlaying);
	}
	
	[Fact]
	public void LoginKeepsAFilteredNameOfFiveCharactersOrMore ()
	{
		// Opening Login fills in a default name that begins with Player.
		Run("call Login");
		Assert.StartsWith("Player", Menus.PlayerName);
		
		// The filter keeps letters and digits and gives abcd; four characters fail the
		// five-character minimum, so Login stays open.
		Run("type ab c!d", "tap LoginSubmit");
		Assert.Equal("abcd", Text("LoginName"));
		Assert.Equal("Minimum characters: 5", Text("LoginError"));
		Assert.True(Shown("Login"));
		
		// Dots and underscores survive the filter, and the name is cut to twenty characters before
		// it is saved to PlayerPrefs.txt.
		Run("tap LoginNameBox", "type Name.is_longer_than_twenty", "tap LoginSubmit");
		Assert.False(Shown("Login"));
		Assert.Equal("Name.is_longer_than_", Menus.PlayerName);
		Assert.Contains("PlayerName\tName.is_longer_than_", File.ReadAllText("PlayerPrefs.txt"));
	}
	
	[Fact]
	public void UnlockOffersTheStoreOrTakesTheCurrency ()
	{
		// With no currency, accepting the unlock offer opens the store instead.
		Run("call UnlockTry hat", "tap PopupTwo1");
		Assert.True(Shown("Store"));
		Assert.False(Menus.Unlocked("hat"));
		
		// With 150 currency the hat takes 100, leaving 50.
		Saver.Set("Currency", 150);
		Run("call UnlockTry hat", "tap PopupTwo1");
		Assert.Equal(50, Saver.GetInt("Currency"));
		Assert.True(Menus.Unlocked("hat"));
	}
	
	[Fact]
	public void AchievementKeepsProgressAndAtAHundredShowsTheBannerAndPays ()
	{
		App.Achievements[0].LocalReported = false;
		Menus.Achievement("firstwin", 40);
		Assert.Equal(40, Saver.GetFloat("firstwin"));
		// At 40 progress Completion reads 20, and no banner appears below 100.
		Assert.Equal(20, Menus.Completion());
		Assert.False(Shown("AchievementsBanner"));
		
		// Reaching 100 shows the banner within a second, labelled +25, and pays 25 currency; the
		// banner is gone 3 seconds later.
		Menus.Achievement("firstwin", 100);
		Host.Run(1);
		Assert.True(Shown("AchievementsBanner"));
		Assert.Equal("+25", Text("AchievementsBannerText"));
		Assert.Equal(25, Saver.GetInt("Currency"));
		
		Host.Run(3);
		Assert.False(Shown("AchievementsBanner"));
	}
	
	[Fact]
	public void ExperienceMakesLevelsAndAGainedLevelIsSaved ()
	{
		// Completing level 1 is worth 100 experience and level 2 is worth 118.
		Assert.Equal(100, Menus.ExperienceForCompletingLevel(1));
		Assert.Equal(118, Menus.ExperienceForCompletingLevel(2));
		Assert.Equal(1, Menus.Level());
		
		// Of 159 experience, 100 completes level 1, and the remaining 59 of the 118 needed gives
		// 0.5 progress on level 2.
		Menus.AddExperience(159);
		Assert.Equal(2, Menus.Level());
		Assert.Equal(0.5f, Menus.Progress(), 2);
		// The experience total is saved under this key.
		Assert.Contains("n3d2er2sa\t159", File.ReadAllText("PlayerPrefs.txt"));
	}
	
	[Fact]
	public void UnlockRegisterKnowsOnlyItsItems ()
	{
		// The cape is registered with value 250, and its unlocked state is read from the
		// Unlocked-prefixed preference.
		Assert.Equal(250, Menus.UnlockValue("cape"));
		Assert.False(Menus.Unlocked("cape"));
		Saver.Set("Unlockedcape", true);
		Assert.True(Menus.Unlocked("cape"));
		
		// The boat is not registered, so even a set preference does not unlock it; its value is 0
		// and an error line is logged.
		Saver.Set("Unlockedboat", true);
		Assert.False(Menus.Unlocked("boat"));
		Assert.Equal(0, Menus.UnlockValue("boat"));
		Assert.Contains("boat does not exist in the App.Unlocks register", Output.ToString());
	}
	
	[Fact]
	public void KeyboardFiltersAndBreakText ()
	{
		// LetNum keeps letters and digits, LetNumSpace also keeps spaces, and LetNumUnd also keeps
		// dots and underscores. BreakText at width 8 keeps "one two" on one line, and each later
		// word starts a new line with its leading space kept.
		Assert.Equal("ab12", Menus.Menu.KeyboardLetNum("a b-1!2"));
		Assert.Equal("a b12", Menus.Menu.KeyboardLetNumSpace("a b-1!2"));
		Assert.Equal("a.b_1", Menus.Menu.KeyboardLetNumUnd("a.b -_1!"));
		Assert.Equal("one two\n three\n four", Menus.Menu.BreakText("one two three four", 8));
	}
	
	[Fact]
	public void PurchaseFailsUnpaidAndRestoreEndsItsLoading ()
	{
		// Here a purchase shows a dark connecting overlay, then within 0.1 seconds a failure
		// popup, and unlocks nothing.
		Run("call Purchase hat");
		Assert.Equal("CONNECTING TO STORE", Text("LoadingText"));
		Assert.True(Shown("DARK"));
		Host.Run(0.1f);
		Assert.False(Shown("Loading"));
		Assert.Equal("PURCHASE FAILED", Text("PopupHeadText"));
		Assert.False(Menus.Unlocked("hat"));
		
		// Restore shows Loading and clears it within 0.1 seconds without any popup.
		Run("tap EXIT", "call Restore");
		Assert.True(Shown("Loading"));
		Host.Run(0.1f);
		Assert.False(Shown("Loading") || Shown("Popup"));
	}
	
	[Fact]
	public void MoreAppsOpenTheStoreOfAnAppThatHasOne ()
	{
		// Only one of the two taps opens an address.
		Run("tap MORE0", "tap MORE1");
		Assert.Equal(1, Count("OpenURL"));
		Assert.Contains("OpenURL: http://play.google.com/store/apps/details?id=com.example.other", Output.ToString());
	}
	
	[Fact]
	public void SharingOpensItsAddresses ()
	{
		Saver.Set("code", "ABC123");
		// Shared text and addresses are URL-encoded, and the friend-code email carries the saved
		// code.
		Run("call ShareFacebook http://example.com/a?b", "call ShareTwitter \"hi there\"", "call Sho Friends", "tap FriendEmailCode");
		Assert.Contains("OpenURL: http://www.facebook.com/sharer/sharer.php?u=http%3A%2F%2Fexample.com%2Fa%3Fb", Output.ToString());
		Assert.Contains("OpenURL: http://twitter.com/intent/tweet?text=hi+there", Output.ToString());
		Assert.Matches("OpenURL: mailto:\\?subject=My%20friend%20code&body=Add%20me.*%3A%20ABC123%0A", Output.ToString());
	}
	
	[Fact]
	public void AdsComeOnTheirCountsAndNotAfterAPurchase ()
	{
		// Each regained focus shows an interstitial until a purchase is made.
		Host.Focus(true);
		Assert.Equal(1, Count("interstitial shown"));
		Host.Focus(true);
		Assert.Equal(2, Count("interstitial shown"));
		
		Run("call Purchase hat");
		Host.Focus(true);
		Host.Focus(true);
		Assert.Equal(2, Count("interstitial shown"));
		
		// Together, seven game-over calls and four menu-return calls add two interstitials.
		for (int i = 0; i < 7; i++) Menus.Menu.GameOverAd();
		for (int i = 0; i < 4; i++) Menus.Menu.MenuReturnAd();
		Assert.Equal(4, Count("interstitial shown"));
		
		// A completed purchase of the cape's store id unlocks it, after which game-over calls show
		// no more interstitials.
		Menus.Menu.PurchaseCompleted(new PurchasableItem { Id = "com.example.game.cape" });
		Assert.True(Menus.Unlocked("cape"));
		for (int i = 0; i < 7; i++) Menus.Menu.GameOverAd();
		Assert.Equal(4, Count("interstitial shown"));
	}
	
	[Fact]
	public void FocusLostInAMatchCountsALossAndGoesBackToTheMenu ()
	{
		// Losing focus mid-match records a loss and shows a disconnected popup; three seconds
		// later the game is back in mode 0 with the menu shown.
		Run("call LoadGame 1", "wait 3", "focus off");
		Assert.Equal(1, Saver.GetInt("totalLosses"));
		Assert.Equal("DISCONNECTED", Text("PopupHeadText"));
		Assert.True(Shown("Popup"));
		
		Host.Run(3);
		Assert.Equal(0, Menus.GameMode);
		Assert.True(Shown("Menu"));
	}
	
	[Fact]
	public void AnalyticsEventsCarryTheStats ()
	{
		// 100 experience reaches level 2, and the level is appended to every analytics event.
		Menus.AddExperience(100);
		Menus.Flurry("Test,Event");
		Assert.Contains("Flurry: Test,Event,Level,2", Output.ToString());
	}
	
	[Fact]
	public void ButtonNamesBeginAndTrim ()
	{
		// Begins needs a name longer than the prefix: MORE12 begins with MORE, but MORE3 does not
		// begin with MORE3. Trim reads the trailing number.
		Menus.SelectedButton = "MORE12";
		Assert.True(Menus.Menu.Begins("MORE"));
		Assert.Equal(12, Menus.Menu.Trim());
		
		Menus.SelectedButton = "MORE3";
		Assert.Equal(3, Menus.Menu.Trim());
		Assert.False(Menus.Menu.Begins("MORE3"));
		Assert.False(Menus.Menu.Begins("Popup"));
	}
	
	[Fact]
	public void TouchPhasesTakeATouchOnlyOnce ()
	{
		// Moved matches this touch only once, because a match removes it from Menus.Touches; the
		// other phases, and an unknown finger id, return false.
		CustomTouch Taken = new CustomTouch { fingerId = 3, phase = TouchPhase.Moved };
		Menus.Touches = new[] { Taken };
		
		Assert.False(Menus.Menu.Began(Taken));
		Assert.False(Menus.Menu.Stationary(Taken));
		Assert.False(Menus.Menu.Ended(Taken));
		Assert.True(Menus.Menu.Moved(Taken));
		Assert.False(Menus.Menu.Moved(Taken));
		Assert.False(Menus.Menu.RemoveTouch(new CustomTouch { fingerId = 4 }));
	}
	
	[Fact]
	public void GenerateRandomIsNeverZero ()
	{
		UnityEngine.Random.InitState(369); // its first draw is 0
		// GenerateRandom must replace a zero draw, and with this state it lands on -165.
		Menus.GenerateRandom();
		Assert.Equal(-165, Menus.RandomSeed);
	}
	
	[Fact]
	public void LiveMatchTakesTheLowerModeAndTheSmallerSeed ()
	{
		// The match string gives mode 2, opponent id 7, name Bob, seed -20 and 4 friends. The
		// lower mode wins over 3, and the seed becomes 20 because it is smaller than 50.
		Menus.NextMode = 3;
		Menus.RandomSeed = 50;
		Menus.Menu.StartMatch("2,7,Bob,-20,,,,4");
		
		Assert.False(Menus.IsSim);
		Assert.Equal(2, Menus.NextMode);
		Assert.Equal(20, Menus.RandomSeed);
		Assert.Equal(7, Menus.OpponentDatabaseID);
		Assert.Equal("Bob", Menus.OpponentName);
		Assert.Equal(4, Menus.OpponentFriends);
	}
	
	[Fact]
	public void ShortAnswersAreLeftAlone ()
	{
		// Answers too short to use are ignored, so no code or currency is saved.
		Menus.HandleUnlocks(new[] { "1", "ABC123" });
		Menus.HandleUnlocks(new[] { "6" });
		Assert.Equal("", Saver.Get("code"));
		Assert.Equal(0, Saver.GetInt("Currency"));
		
		// A leaderboard answer that cannot be read shows the error object and fills no names.
		Menus.Menu.LeaderboardsGotScores(new[] { "a-1,b", "", "0" });
		Assert.True(Scene.Find("LeaderboardsError").activeSelf);
		Assert.Equal("", Text("LeaderboardsLeftName"));
	}
}
