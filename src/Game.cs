/*
 * Answers Menus from the same GameObject. At start it calls Menus.InitializeAds and starts the
 * LoadGame(0) coroutine on Menus.Menu, and every Update has Menus check its buttons. SetupGame
 * with mode 0 plays FirstAd once, then MenuReturnAd on later returns; any other mode hides all
 * menus. Currency, unlocks, friend counts and prize timing pass through Saver and Menus's static
 * fields, and every purchase, unlock or level gain ends in Saver.Save.
 */
using UnityEngine;
using Array = UnityScript.Lang.Array;

// The game on Menus's GameObject: it opens on the menu and receives what Menus sends
public class Game : MonoBehaviour
{
	public virtual void Start ()
	{
		Menus.InitializeAds();
		Menus.Menu.StartCoroutine(Menus.Menu.LoadGame(0));
	}
	
	public virtual void Update ()
	{
		Menus.Menu.CheckButtons();
	}
	
	public virtual void ResetVariables ()
	{
		Menus.Menu.RestartMenus();
	}
	
	public virtual void SetupGame (int Mode)
	{
		if (Mode != 0)
			Menus.Menu.Hid("ALL");
		else
		if (Menus.FirstOpen)
		{
			Menus.FirstOpen = false;
			Menus.Menu.FirstAd();
		}
		else
			Menus.Menu.MenuReturnAd();
	}
	
	public virtual void BeginGame (int Mode)
	{
		Menus.Menu.StartCoroutine(Menus.Menu.LoadGame(Mode));
	}
	
	public virtual void AddCurrency (int Value)
	{
		// A missing Currency reads as 0, so the first 25-point achievement stores 25, and a second
		// one makes 50.
		Saver.Set("Currency", Saver.GetInt("Currency") + Value);
		Saver.Save();
	}
	
	public virtual void MatchPrefixGenerate ()
	{
		Menus.MatchPrefix = Saver.GetInt("friends").ToString();
	}
	
	public virtual void MatchPrefixOpponent (Array Stats)
	{
		// Stats[0] must hold a whole number as text, or int.Parse throws.
		Menus.OpponentFriends = int.Parse(Stats[0].ToString());
	}
	
	public virtual void FlurryStatsGenerate ()
	{
		Menus.FlurryStats = "Level," + Menus.Level();
	}
	
	public virtual void ShowStore ()
	{
		Menus.Menu.Sho("Store");
	}
	
	// The store sells App.Unlocks items, kept for good
	public virtual void CompletePurchase (string ItemID)
	{
		Saver.Set("Unlocked" + ItemID, true);
		UnlockCompleted(ItemID);
	}
	
	public virtual void UnlockCompleted (string Instance)
	{
		Saver.Save();
	}
	
	public virtual void GainedLevel (int Level)
	{
		Saver.Save();
	}
	
	public virtual void PrizeClaimed ()
	{
		Menus.TimeUntilNextPrize = 3600;
	}
	
	public virtual void AchievementCompleted (AchievementClass Check)
	{
		AddCurrency(Check.Value);
	}
}
