/*
 * Runs the menu layer of a Unity game built from GUITexture and GUIText objects under one "GUI"
 * root. At startup it walks that hierarchy and reads tags written into object names to size,
 * anchor and register every element. Each CheckButtons pass then turns touches, or the editor
 * mouse, into highlights, scrolling and a ButtonWasPressed message that is routed by name prefix.
 * Around this sit loading screens, popups, fades, purchases, ads, scores, achievements, levels,
 * prizes and matchmaking, most talking to a web backend through CallScript. State lives in static
 * fields and the static Menu instance, which Awake must set first.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using Array = UnityScript.Lang.Array;

[Serializable]
public class Menus : MonoBehaviour
{
	private GameObject GUI;
	
	
	/// <summary>
	/// The single live instance, set in Awake; static methods such as ReportScore, Achievement and
	/// the experience helpers reach instance members through it, so they can only work after Awake
	/// has run.
	/// </summary>
	public static Menus	Menu					= null;
	
	/// <summary>
	/// True when the opponent is played back from recorded actions rather than live; StartMatch
	/// sets it from the shape of the server reply, and LoadGame clears it for negative modes.
	/// </summary>
	public static bool IsSim 				= true;
	/// <summary>
	/// Current mode: 0 is the menu, positive values are matches (OnApplicationFocus treats them as
	/// in progress), negative values clear IsSim in LoadGame.
	/// </summary>
	public static int GameMode					= 0;
	public static int LastMode					= 0;
	/// <summary>
	/// Mode to start next; FindMatch and StartMatch settle it before BeginGame is sent.
	/// </summary>
	public static int NextMode					= 0;
	/// <summary>
	/// Shared seed for the match; GenerateRandom keeps it nonzero, and StartMatch may replace it
	/// with the negated server game code.
	/// </summary>
	public static int RandomSeed;
	public static bool GameEnded				= false;
	
	/// <summary>
	/// Name of the button released during the current CheckButtons pass, or ""; it is reset at the
	/// start of every pass, so it is non-empty for one frame only, and coroutines such as FindMatch
	/// and UnlockResponse poll it.
	/// </summary>
	public static string SelectedButton 		= "";
	public static bool FirstOpen				= true;
	
	public static bool IsTutorial				= false;
	/// <summary>
	/// Advanced by ClaimPrizeHit on the first prize; while IsTutorial is true, only the button
	/// named TutorialAllow is passed on to ButtonWasPressed.
	/// </summary>
	public static int TutorialState				= 0;
	public static string TutorialAllow;
	
	
	// Touch
	public static CustomTouch[] Touches;
	/// <summary>
	/// The button currently drawn as pressed and its first child label; the Original fields below
	/// hold what ReleaseButton puts back.
	/// </summary>
	private GameObject HighlightedButton		= null;
	private GameObject HighlightedText			= null;
	private Color HighlightedButtonOriginalColor = new Color();
	private bool HighlightedButtonOriginalEnabled = false;
	private Color HighlightedTextOriginalColor 	= new Color();
	/// <summary>
	/// Scroll being dragged; its limit and direction are copied from the parallel scroll arrays
	/// when the drag begins.
	/// </summary>
	private GameObject ActiveScroll			 	= null;
	private float ActiveScrollLimit;
	private bool CurrentScrollHorizontal;
	/// <summary>
	/// fingerId that owns the current press or drag, or -1 when none does; while it is set, other
	/// fingers are ignored by CheckButtons.
	/// </summary>
	private int TouchOnMenuButton				= -1;
	
	/// <summary>
	/// Used to build the editor mouse touch's delta and to tell Moved from Stationary.
	/// </summary>
	private Vector2 MousePositionLastFrame;
	/// <summary>
	/// Touch count of the previous pass; the mouse becomes a touch only when there were no real
	/// touches in this frame or the last.
	/// </summary>
	private int TouchCountLastFrame				= 0;
	
	// Localization
	public Material[] LocalizedMaterials;
	
	/// <summary>
	/// The on-screen keyboard, if one is open; while it is active, CheckButtons discards all
	/// touches.
	/// </summary>
	public static TouchScreenKeyboard Keyboard;
	private bool EditorKeyboardOpen;
	
	/// <summary>
	/// Named colours that ResizeText applies when a text object's tag contains that name.
	/// </summary>
	public FontColors[] Colors;
	
	// Menus
	private bool[] OriginalState;
	/// <summary>
	/// These UnityScript Arrays are filled during TraverseMenuHierarchy and then copied into the
	/// typed arrays next to them, keeping the same order.
	/// </summary>
	private Array MenusArray;
	/// <summary>
	/// Every object under the GUI root in depth-first order, paired by index with OriginalState for
	/// RestartMenus.
	/// </summary>
	private GameObject[] MenuObjects;
	
	// Parents
	private Array ParentsArray;
	/// <summary>
	/// Objects with neither GUITexture nor GUIText, that is the group nodes that Sho, Hid, ShoRec
	/// and HidRec look up by name.
	/// </summary>
	private GameObject[] Parents;
	
	// Children
	private Array ChildrenArray;
	/// <summary>
	/// Objects with a GUITexture or GUIText, plus the direct children of every button; Get searches
	/// these before the parents.
	/// </summary>
	private GameObject[] Children;
	
	// Buttons
	private Array ButtonsArray;
	/// <summary>
	/// Buttons and ButtonsTouchZones are parallel: a button's index is the slot CheckButtonTouch
	/// uses to find its touch zone.
	/// </summary>
	private GameObject[] Buttons;
	private Array ButtonsTouchZonesArray;
	/// <summary>
	/// Fraction of each button's width and height that responds to touch; (1,1) when the tag gives
	/// none.
	/// </summary>
	private Vector2[] ButtonsTouchZones;
	
	// Scrolls
	private Array ScrollsArray;
	/// <summary>
	/// Scrolls, ScrollsDirection and ScrollsLimitArray are parallel by index; a direction of true
	/// means horizontal, and the limit bounds how far the scroll may travel.
	/// </summary>
	private GameObject[] Scrolls;
	private Array ScrollsDirectionArray;
	private Array ScrollsLimitArray;
	private bool[] ScrollsDirection;
	/// <summary>
	/// Scroll velocity built up while dragging and spent by ScrollInertia after release; it is
	/// static and shared, so only one scroll coasts at a time.
	/// </summary>
	private static float Inertia;
	
	
	// Loading
	private Texture2D DarkTexture;
	/// <summary>
	/// Found by name in InitializeLoading; CycleWheel keeps pulsing these for as long as the wheel
	/// is active.
	/// </summary>
	private GUITexture LoadingWheel;
	private GUIText LoadingText;
	private GameObject LoadingExitButton;
	private GameObject LoadingDarkButton;
	
	// Popup
	public static string PopupInstance;
	/// <summary>
	/// 0 no buttons, 1 one button, 2 two buttons, 3 share; set by the Popup methods.
	/// </summary>
	private int PopupType = 0;
	private GUITexture PopupImage;
	private GUIText PopupHeadText;
	private GUIText PopupText;
	private GUIText Popup1Text;
	private GUIText PopupTwo1Text;
	private GUIText PopupTwo2Text;
	
	// Fade
	private GUITexture FadeTexture;
	/// <summary>
	/// True while FadeInOut darkens the screen; CheckButtons discards every touch meanwhile.
	/// </summary>
	private bool IsFadingOut				= false;
	
	// Audio
	public static AudioSource EffectsSource;
	public AudioClip TapSound;
	public float TapVolume					= 0.8f;
	public AudioClip BackSound;
	public float BackVolume					= 0.3f;
	
	// IAP
	public static bool MadePurchase			= false;
	
	// Ads
	private int AdFirstRun					= 0;
	/// <summary>
	/// Counts menu returns since the last ad; like AdFirstRun it is compared against a fresh random
	/// threshold on each call.
	/// </summary>
	private int ReturnAdFirstRun			= 0;
	/// <summary>
	/// ResumeAd shows an ad on every second focus regain; HoldAds, set for 20 seconds by AdHold
	/// during a purchase, stops that counting.
	/// </summary>
	private int ResumeAdCounter				= 0;
	private bool HoldAds					= false;
	
	// Flurry
	public static string FlurryStats		= "";
	
	// Leaderboards
	private GUIText BoardsLeftNum;
	private GUIText BoardsLeftName;
	private GUIText BoardsLeftScore;
	private GUIText BoardsRightNum;
	private GUIText BoardsRightName;
	private GUIText BoardsRightScore;
	private GUIText BoardsTitle;
	private GUIText BoardsError;
	
	/// <summary>
	/// Index into App.Leaderboards of the board on screen; the server is asked for CurrentBoard +
	/// 1.
	/// </summary>
	private static int CurrentBoard			= 0;
	private static string GameName;
	
	// Achievements
	private static GUITexture AchievementsBannerImage;
	/// <summary>
	/// Banner components and their resting heights; AchievementsBanner captures the resting heights
	/// once for each banner object it finds and slides relative to them.
	/// </summary>
	private static GUIText AchievementsBannerText;
	private static int AchievementsBannerImageOrigY;
	private static int AchievementsBannerTextOrigY;
	
	// Levels
	public int kMaxLevel					= 100;
	/// <summary>
	/// kMaxLevel caps Level and scales the experience curve; kFactor multiplies every level's cost.
	/// </summary>
	public int kFactor						= 20;
	
	// User
	public static string PlayerName			= "";
	/// <summary>
	/// Saver key under which experience is stored as a string and read back with GetInt.
	/// </summary>
	private static string kExperienceKey	= "n3d2er2sa";
	
	// Prizes
	public int InitialPrize					= 50;
	/// <summary>
	/// Bounds for the random next prize; the upper bound is never drawn, because
	/// UnityEngine.Random.Range excludes its top for ints.
	/// </summary>
	public int RandomPrizeMin				= 10;
	public int RandomRizeMax				= 30;
	public static float TimeUntilNextPrize;
	
	// Matching
	public int MinActionForReporting	= 100;
	/// <summary>
	/// Opponent details filled by StartMatch; the name is only taken while GameMode is 0.
	/// </summary>
	public static string OpponentName;
	public static int OpponentDatabaseID;
	public static int OpponentFriends;
	
	/// <summary>
	/// Filled by a MatchPrefixGenerate handler just before ReportYourSimData sends it.
	/// </summary>
	public static string MatchPrefix;
	public static int Advantage;
	
	/// <summary>
	/// This player's actions in the current match: appended by AppendMatchAction, cleared by
	/// StartMatch, and uploaded by ReportYourSimData once long enough.
	/// </summary>
	public static string MatchAction		= "";
	public static string MatchActionOpp;
	public static bool IsFriendMatch;
	/// <summary>
	/// Queue of further recorded opponents taken from one server reply, consumed one per rematch;
	/// FindMatch clears it.
	/// </summary>
	public static Array RematchData			= new Array();
	/// <summary>
	/// 0 while undecided, 1 once the opponent asks for a rematch, -1 once the opponent declines.
	/// </summary>
	public static int RematchResponse			= 0;
	/// <summary>
	/// Set when the player presses rematch; RematchRequestedByOpponent waits for it.
	/// </summary>
	public static bool WaitingForRematch		= false;
	
	// GameCenter
	private static bool GameCenterFoundMatchRecently	= false;
	private static bool GameCenterYouDisconnectedRecently	= false;
	
	public virtual void Awake ()
	{
		// Settings is added before anything reads its fields; Unity runs a component's Awake
		// during AddComponent on an active object.
		gameObject.AddComponent(typeof(Settings));
			
		Menu					= this;
		
		InitializeTouch();
	
		// Without a "GUI" root nothing else initializes, and touch handling keeps its empty array.
		GUI						= GameObject.Find("GUI");
		
		if (!GUI) return;
	
		// InitializeMenus must come first: popup, loading and leaderboard setup find their objects
		// through Get, and the fade reuses DarkTexture, all of which it builds.
		InitializeMenus();
		InitializePopup();
		InitializeLoading();
		InitializeFade();
		InitializeAudio();
		InitializeIAP();
		InitializePrizes();
		
		InitializeAchievements();
		InitializeLeaderboards();
		
		InitializePush();
		
		InitializeUser();
	}
	
	public virtual IEnumerator LoadGame (int Mode)
	{
		// Waits until the screen is half dark before the game state is swapped underneath.
		yield return StartCoroutine("Fade", 0.5f);
		
		// Negative modes are never simulated, and mode 0 ends any friend match.
		if (Mode < 0) IsSim = false;
		if (Mode == 0) IsFriendMatch = false;
		
		LastMode = GameMode;
		GameMode = Mode;
		GameEnded = false;
		Saver.Save();
		
		
		((Game)GetComponent(typeof(Game))).StopAllCoroutines();
		
		// ResetVariables and SetupGame reach every component on this object; the fade back to
		// clear is started without waiting, so setup runs while it plays.
		SendMessage("ResetVariables");
		
		StartCoroutine(Fade(0));
		
		SendMessage("SetupGame", Mode);
		
	}
	
	public static void GenerateRandom ()
	{
		// The int overload gives -200 to 199; zero is drawn again, so the seed is never zero.
		RandomSeed = UnityEngine.Random.Range(-200,200);
		
		while (RandomSeed == 0)
			RandomSeed = UnityEngine.Random.Range(-200,200);
	}
	
	public virtual void InitializeTouch ()
	{
		Touches = new CustomTouch[0];
	}
	
	/// <summary>
	/// These four helpers let other code claim a touch of one phase: each returns true only when
	/// the phase matches and the touch was not yet claimed, and claims it as a side effect.
	/// </summary>
	public virtual bool Began (CustomTouch TheTouch)
	{
		if (TheTouch.phase == TouchPhase.Began && RemoveTouch(TheTouch))
			return true;
		else
			return false;
	}
	
	public virtual bool Moved (CustomTouch TheTouch)
	{
		if (TheTouch.phase == TouchPhase.Moved && RemoveTouch(TheTouch))
			return true;
		else
			return false;
	}
	
	public virtual bool Stationary (CustomTouch TheTouch)
	{
		if (TheTouch.phase == TouchPhase.Stationary && RemoveTouch(TheTouch))
			return true;
		else
			return false;
	}
	
	public virtual bool Ended (CustomTouch TheTouch)
	{
		if (TheTouch.phase == TouchPhase.Ended && RemoveTouch(TheTouch))
			return true;
		else
			return false;
	}
	
	/// <summary>
	/// Claims a touch by setting the matching entry in Touches to fingerId -1; returns false for a
	/// touch already claimed or not in this frame's array.
	/// </summary>
	public virtual bool RemoveTouch (CustomTouch TheTouch)
	{
		if (TheTouch.fingerId >= 0)
		{
			for (int i = 0; i < Touches.Length; i++)
			{
				if (TheTouch.fingerId == Touches[i].fingerId)
				{
					Touches[i].fingerId = -1;
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Each pass rebuilds Touches from Input and handles every touch by phase: Began picks the
	/// front-most scroll or button under it, Moved drags the active scroll, Stationary bleeds off
	/// velocity, and Ended fires the press if the finger is still over the highlighted button and
	/// then releases everything.
	/// </summary>
	public virtual void CheckButtons ()
	{
		int NumFakeTouches = 0;
		
		// In the editor, a held or just-released left mouse button becomes one extra touch, but
		// only when there are no real touches now or last frame.
		if (Application.isEditor == true)
		{
			if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
				if (Input.touchCount == 0 && TouchCountLastFrame == 0)
					NumFakeTouches = 1;
		}
		
		TouchCountLastFrame = Input.touchCount;
		
		// Touches is replaced every pass, so claims made by RemoveTouch last only until the next
		// pass.
		Touches = new CustomTouch[Input.touchCount + NumFakeTouches];
		
		int i;
		for (i = 0; i < Input.touchCount; i++)
		{
			Touches[i] = new CustomTouch();
			Touches[i].fingerId = Input.GetTouch(i).fingerId;
			Touches[i].position = Input.GetTouch(i).position;
			Touches[i].phase = Input.GetTouch(i).phase;
			Touches[i].delta = Input.GetTouch(i).deltaPosition;
		}
		
		if (NumFakeTouches == 1)
		{
			Touches[i] = new CustomTouch();
			// The fixed id 999 lets the mouse own TouchOnMenuButton across frames the way a finger
			// does.
			Touches[i].fingerId = 999;
			
			
			Touches[i].position = Input.mousePosition;
			
			Touches[i].delta = Touches[i].position - MousePositionLastFrame;
			
			// Press beats release, release beats hold; a held mouse is Moved when its position
			// changed since last frame, else Stationary.
			if (Input.GetMouseButtonDown(0))
					Touches[i].phase = TouchPhase.Began;
			else
			{
				if (Input.GetMouseButtonUp(0))
					Touches[i].phase = TouchPhase.Ended;
				else
				if (Input.GetMouseButton(0))
				{
					if (MousePositionLastFrame != (Vector2)Input.mousePosition)
						Touches[i].phase = TouchPhase.Moved;
					else
						Touches[i].phase = TouchPhase.Stationary;
				}
			}
		}
		
		MousePositionLastFrame = Input.mousePosition;
		
		// Touches are dropped while a keyboard is open or the screen is fading out, so no button
		// can fire then.
		if ((Keyboard != null && Keyboard.active == true) || IsFadingOut == true)
			Touches = new CustomTouch[0];
		
		
		SelectedButton = "";
		
		{
			foreach (CustomTouch Touch in Touches)
			{
				// Only the finger that began the current interaction, or any finger when none has,
				// is processed; the owner's touch is claimed each frame so other code ignores it.
				if (TouchOnMenuButton < 0 || TouchOnMenuButton == Touch.fingerId)
				{
					if (TouchOnMenuButton == Touch.fingerId)
					{
						RemoveTouch(Touch);
					}
					
					if (Touch.phase == TouchPhase.Began)
					{
						bool IsScroll = false;
						
						int ScrollIndex;
						int o = 0;
						// Room for ten candidates: at most one scroll plus the buttons under the
						// touch.
						GameObject[] TouchedObjects = new GameObject[10];
						
						// Only the first active scroll under the touch is taken; scrolls have no
						// touch-zone slot, so -1 is passed.
						for (ScrollIndex = 0; ScrollIndex < Scrolls.Length; ScrollIndex++)
						{
							if (Scrolls[ScrollIndex].activeInHierarchy == true && CheckButtonTouch(Scrolls[ScrollIndex].guiTexture, -1, Touch))
							{
								TouchedObjects[o] = Scrolls[ScrollIndex];
								o += 1;
								IsScroll = true;
								break;
							}
						}
						
						// Buttons pass their index so CheckButtonTouch applies their touch zone.
						for (i = 0; i < Buttons.Length; i++)
						{
							if (Buttons[i].activeInHierarchy == true && CheckButtonTouch(Buttons[i].guiTexture, i, Touch))
							{
								TouchedObjects[o] = Buttons[i];
								o += 1;
							}
						}
						
						if (o > 0)
						{
							GameObject ClosestObject = null;
							
							// The candidate with the greatest z wins, so a button in front of a
							// scroll takes the press, and the scroll is dragged only when nothing
							// is in front of it.
							for (i = 0; i < o; i++)
							{
								if (!ClosestObject)
									ClosestObject = TouchedObjects[i];
								else
								if (TouchedObjects[i].transform.position.z > ClosestObject.transform.position.z)
									ClosestObject = TouchedObjects[i];
							}
							
							// ScrollIndex still holds the index where the scroll loop broke; when
							// no scroll was hit it equals Scrolls.Length, but IsScroll is false
							// then, so it is not read.
							if (IsScroll == true && ClosestObject == Scrolls[ScrollIndex])
							{
								TouchOnMenuButton = Touch.fingerId;
								RemoveTouch(Touch);
							
								ActiveScroll = Scrolls[ScrollIndex];
								
								ActiveScrollLimit = (float)ScrollsLimitArray[ScrollIndex];
								CurrentScrollHorizontal = ScrollsDirection[ScrollIndex];
								
								// A new drag discards the old velocity and stops any coasting
								// coroutine.
								Inertia = 0;
								StopCoroutine("ScrollInertia");
							}
							else
							{
								TouchOnMenuButton = Touch.fingerId;
								RemoveTouch(Touch);
							
								HighlightedButton = ClosestObject;
								
								// Colour and enabled state are saved for ReleaseButton; the press
								// darkens the button to 0.25 grey while keeping its alpha.
								HighlightedButtonOriginalColor = ClosestObject.guiTexture.color;
								HighlightedButtonOriginalEnabled = ClosestObject.guiTexture.enabled;
								
								ClosestObject.guiTexture.color = new Color(0.25f,0.25f,0.25f,ClosestObject.guiTexture.color.a);
								
								// EXIT objects carry the dark full-screen texture from
								// ResizeTexture, and pressing one also makes that overlay 0.15
								// more opaque.
								if (HighlightedButton.name == "EXIT") {
									Color exitColor = HighlightedButton.guiTexture.color;
									exitColor.a += 0.15f;
									HighlightedButton.guiTexture.color = exitColor;
								}
								
								// Enabling the texture makes even buttons hidden until pressed
								// show while held.
								ClosestObject.guiTexture.enabled = true;
								
								// The first child, if any, is treated as the button's label and
								// dimmed with it.
								Transform ChildText = null;
								if (ClosestObject.transform.childCount != 0)
								{
									foreach (Transform Child in ClosestObject.transform)
									{
										ChildText = Child;
										break;
									}
								}
								
								if (ChildText)
								{
									HighlightedText = ChildText.gameObject;
									HighlightedTextOriginalColor = ChildText.guiText.material.color;
									ChildText.guiText.material.color = new Color(0.25f,0.25f,0.25f,0.5f);
								}
								
								if (TapSound)
								{
									EffectsSource.clip = TapSound;
									EffectsSource.volume = TapVolume;
									EffectsSource.Play();
								}
							}
						}
					}
					else
					if (Touch.phase == TouchPhase.Moved && ActiveScroll) // Moving, and has active scroll
					{
						Vector3 ScrollPosition = ActiveScroll.transform.localPosition;
						
						if (CurrentScrollHorizontal == true)
						{
							// Pixel deltas are divided by the screen size to move the transform in
							// screen fractions: a 48-pixel drag on a 960-wide screen moves the
							// scroll 0.05.
							ScrollPosition.x = ScrollPosition.x + Touch.delta.x / Screen.width;
							ActiveScroll.transform.localPosition = ScrollPosition;
							// Velocity grows by three times the drag measured in inches (pixels
							// over DPI); ScrollInertia spends it after release.
							Inertia += Touch.delta.x / Settings.DPI * 3;
							// Horizontal travel is clamped between the limit, converted from the
							// 960-wide reference for this screen and Settings.Scale, and 0;
							// vertical travel below is clamped between 0 and the limit in the
							// 640-high reference.
							ScrollPosition.x = Mathf.Clamp(ActiveScroll.transform.localPosition.x,ActiveScrollLimit * 960/Screen.width * Settings.Scale/2,0);
							ActiveScroll.transform.localPosition = ScrollPosition;
						}
						else
						{
							ScrollPosition.y = ScrollPosition.y + Touch.delta.y / Screen.height;
							ActiveScroll.transform.localPosition = ScrollPosition;
							Inertia += Touch.delta.y / Settings.DPI * 3;
							ScrollPosition.y = Mathf.Clamp(ActiveScroll.transform.localPosition.y, 0, ActiveScrollLimit * 640/Screen.height * Settings.Scale/2);
							ActiveScroll.transform.localPosition = ScrollPosition;
						}
					}
					else
					if (Touch.phase == TouchPhase.Stationary && ActiveScroll) // Stationary, and has active scroll
					{
						// Holding a finger still drains velocity at 18 per second, so pausing
						// before release leaves little coasting.
						Inertia -= Inertia * Time.deltaTime * 18;
					}
					else
					if (Touch.phase == TouchPhase.Ended) // Released
					{
						if (HighlightedButton)
						{
							for (i = 0; i < Buttons.Length; i++)
							{
								// The press fires only when the finger is released over the same
								// button it pressed.
								if (Buttons[i].activeInHierarchy == true && CheckButtonTouch(Buttons[i].guiTexture, i, Touch) && HighlightedButton == Buttons[i])
								{
									SelectedButton = HighlightedButton.name;
									
									// EXIT closes its own parent group here and never reaches
									// ButtonWasPressed; other names are withheld during the
									// tutorial unless they equal TutorialAllow.
									if (HighlightedButton.name == "EXIT")
										HighlightedButton.transform.parent.gameObject.SetActive(false);
									else
									if (!IsTutorial || HighlightedButton.name == TutorialAllow)
										SendMessage("ButtonWasPressed", HighlightedButton.name);
									
									break;
								}
							}
						}
						
						// Coasting starts before ReleaseButton clears ActiveScroll; the coroutine
						// keeps its own reference to the scroll.
						if (ActiveScroll)
							StartCoroutine("ScrollInertia", ActiveScroll);
						
						ReleaseButton();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Moves the scroll by the velocity each frame and decays it by 4 per second until its size
	/// falls to 0.02: from 1 at 60 frames per second each frame keeps about 93%, so it stops after
	/// about 57 frames. It reads CurrentScrollHorizontal and ActiveScrollLimit, which a new drag
	/// overwrites.
	/// </summary>
	public virtual IEnumerator ScrollInertia (GameObject Scroll)
	{
		while (Mathf.Abs(Inertia) > 0.02f)
		{
			Vector3 ScrollPosition = Scroll.transform.localPosition;
			
			if (CurrentScrollHorizontal == true)
			{
				ScrollPosition.x = ScrollPosition.x + Inertia * Time.deltaTime * 1;
				Scroll.transform.localPosition = ScrollPosition;
				ScrollPosition.x = Mathf.Clamp(Scroll.transform.localPosition.x,ActiveScrollLimit * 960/Screen.width * Settings.Scale/2,0);
				Scroll.transform.localPosition = ScrollPosition;
			}
			else
			{
				ScrollPosition.y = ScrollPosition.y + Inertia * Time.deltaTime * 1;
				Scroll.transform.localPosition = ScrollPosition;
				ScrollPosition.y = Mathf.Clamp(Scroll.transform.localPosition.y, 0, ActiveScrollLimit * 640/Screen.height * Settings.Scale/2);
				Scroll.transform.localPosition = ScrollPosition;
			}
			
			Inertia -= Inertia * Time.deltaTime * 4;
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Ends the current interaction: frees the owning finger and restores the highlighted button
	/// and label. It runs right after ButtonWasPressed, so a handler that recolours the pressed
	/// button in that frame has its colour put back.
	/// </summary>
	public virtual void ReleaseButton ()
	{
		TouchOnMenuButton = -1;
		
		if (HighlightedButton) {
			HighlightedButton.guiTexture.color = HighlightedButtonOriginalColor;
			HighlightedButton.guiTexture.enabled = HighlightedButtonOriginalEnabled;
			HighlightedButton = null;
		}
		
		if (HighlightedText)
		{
			HighlightedText.guiText.material.color = HighlightedTextOriginalColor;
			HighlightedText = null;
		}
		
		if (ActiveScroll)
			ActiveScroll = null;
	}
	
	// A scroll has no touch zone of its own: its slot is -1, and all of it is touched
	public virtual bool CheckButtonTouch (GUITexture TargetButton, int ButtonArraySlot, CustomTouch Touch)
	{
		// The hit test treats pixelInset as an offset from the screen centre, so half the screen
		// size is added to its edges; the bounds are strict, so a touch exactly on an edge misses.
		Vector2 TheScreen = new Vector2(Screen.width, Screen.height);
		Rect ButtonDimensions;
		Vector2 TouchZone = ButtonArraySlot < 0 ? new Vector2(1,1) : ButtonsTouchZones[ButtonArraySlot];
			
		// Calculate dimensions once
		ButtonDimensions = TargetButton.pixelInset;
		
		// Zone fractions shrink the hit area evenly from both sides: with width 200 and zone x
		// 0.5, the gap is 50 on each side, leaving the central 100 pixels.
		Vector2 TouchZoneGap = new Vector2(ButtonDimensions.width / 2 * (1 - TouchZone.x),ButtonDimensions.height / 2 * (1 - TouchZone.y));
		
		// Touch.position in screen space, centre = (240,160)
		// TargetButton.pixelInset is all sorts of complicated
		// Basically the way it goes is that the button takes location & dimensions from the editor, and doesn't care about Screen.width or Screen.height... they're completely ignored
		// BUT, if there is not a 3:2 ratio to the Screen.width or Screen.height, it will keep the largest width or height based from centre and decrements the other side from it
		// Example, pixelInset = (56,320,960,960); modifying width causes a problem
		if (Touch.position.x > TheScreen.x/2 + ButtonDimensions.x + TouchZoneGap.x &&
			Touch.position.x < TheScreen.x/2 + ButtonDimensions.x + ButtonDimensions.width - TouchZoneGap.x &&
		
			Touch.position.y > TheScreen.y/2 + ButtonDimensions.y + TouchZoneGap.y &&
			Touch.position.y < TheScreen.y/2 + ButtonDimensions.y + ButtonDimensions.height - TouchZoneGap.y)
			return true;
		else
			return false;
	}
	
	/// <summary>
	/// Dispatches on SelectedButton, not on Name; the two agree when this comes from CheckButtons,
	/// which sets SelectedButton first. Because Begins needs a name longer than the prefix, a
	/// button named exactly "Popup" routes nowhere.
	/// </summary>
	public virtual void ButtonWasPressed (string Name)
	{
		if (Begins("Popup"))
			PopupWasPressed(Name);
		else
		if (Begins("MORE"))
			MoreWasPressed(Name);
		else
		if (Begins("Leaderboards"))
			LeaderboardsWasPressed(Name);
		else
		if (Begins("Login"))
			LoginWasPressed(Name);
		else
		if (Begins("Friend"))
			FriendsWasPressed(Name);
		else
		if (Begins("GameOver"))
			RematchWasPressed(Name);
	}
	
	public virtual void InitializeMenus ()
	{
		// Each localized material swaps to a same-named texture from the language folder when one
		// exists, and otherwise keeps the texture it had.
		Loc.LoadResource("Localization/" + Settings.Language + "/Localizable");
		
		foreach (Material LocMat in LocalizedMaterials)
		{
			Texture2D Image = (Texture2D)LocMat.mainTexture;
			Texture2D LocImage = (Texture2D)Resources.Load("Localization/" + Settings.Language + "/" + Image.name);
			
			if (LocImage != null)
				LocMat.mainTexture = LocImage;
			else
				LocMat.mainTexture = Image;
		}

		MenusArray = new Array();
		ParentsArray = new Array();
		ChildrenArray = new Array();
		ButtonsArray = new Array();
		ButtonsTouchZonesArray = new Array();
		ScrollsArray = new Array();
		ScrollsDirectionArray = new Array();
		ScrollsLimitArray = new Array();

		// Create the dark texture
		DarkTexture = new Texture2D(1,1, TextureFormat.ARGB32, false);
		DarkTexture.SetPixel(0,0,Color.black);
		DarkTexture.Apply();
		
		TraverseMenuHierarchy(GUI.transform);

		int i;
		MenuObjects = new GameObject[MenusArray.length];
		OriginalState = new bool[MenusArray.length];
		for (i = 0; i < MenusArray.length; i++)
		{
			MenuObjects[i] = (GameObject)MenusArray[i];
			// Names are cut to their first word only after the traversal, because ResizeTexture
			// and ResizeText read the tags after the space, on ancestors too; afterwards every
			// lookup by name uses the short form.
			string[] Split = MenuObjects[i].name.Split(' ');
			MenuObjects[i].name = Split[0];
			// The activation each object had in the scene is kept for RestartMenus.
			OriginalState[i] = MenuObjects[i].activeSelf;
		}
		
		Parents = new GameObject[ParentsArray.length];
		for (i = 0; i < ParentsArray.length; i++)
			Parents[i] = (GameObject)ParentsArray[i];
		
		Children = new GameObject[ChildrenArray.length];
		for (i = 0; i < ChildrenArray.length; i++)
			Children[i] = (GameObject)ChildrenArray[i];
		
		Buttons = new GameObject[ButtonsArray.length];
		ButtonsTouchZones = new Vector2[ButtonsArray.length];
		for (i = 0; i < ButtonsArray.length; i++)
		{
			Buttons[i] = (GameObject)ButtonsArray[i];
			ButtonsTouchZones[i] = (Vector2)ButtonsTouchZonesArray[i];
		}
		
		Scrolls = new GameObject[ScrollsArray.length];
		ScrollsDirection = new bool[ScrollsArray.length];
		for (i = 0; i < ScrollsArray.length; i++)
		{
			Scrolls[i] = (GameObject)ScrollsArray[i];
			ScrollsDirection[i] = (bool)ScrollsDirectionArray[i];
		}
	}
	
	/// <summary>
	/// Depth-first walk that classifies each object under Root by its name, a base name followed by
	/// space-separated tags. On a texture, a tag starting with B registers a button, optionally
	/// "B,x,y" giving its touch zone, and a tag starting with S registers a scroll as "S,H,limit",
	/// H meaning horizontal and anything else vertical. Texts are resized and listed as children;
	/// objects with neither component are parent groups.
	/// </summary>
	public virtual void TraverseMenuHierarchy (Transform Root)
	{
		foreach (Transform TheChild in Root)
		{
			// The camera's whole subtree is skipped.
			if (TheChild.name == "-GUICamera")
				continue;
			
			if (TheChild.gameObject.GetComponent<GUITexture>())
			{
				ResizeTexture(TheChild.gameObject.GetComponent<GUITexture>());
				ChildrenArray.Add(TheChild.gameObject);
				
				string[] Split = TheChild.name.Split(' ');
				
				if (Split.Length > 1)
				{
					for (int i = 1; i < Split.Length; i++)
					{
						if (Split[i].StartsWith("B"))
						{
							ButtonsArray.Add(TheChild.gameObject);
							
							Split = Split[i].Split(',');
							
							if (Split.Length > 1)
								ButtonsTouchZonesArray.Add(new Vector2(float.Parse(Split[1]),float.Parse(Split[2])));
							else
								ButtonsTouchZonesArray.Add(new Vector2(1,1));
							
							if (TheChild.childCount != 0)
							{
								foreach (Transform ChildrenOfButton in TheChild)
								ChildrenArray.Add(ChildrenOfButton.gameObject);
							}
						}
						else
						if (Split[i].StartsWith("S"))
						{
							ScrollsArray.Add(TheChild.gameObject);
							
							Split = Split[i].Split(',');
							
							if (Split[1] == "H")
								ScrollsDirectionArray.Add(true);
							else
								ScrollsDirectionArray.Add(false);
							
							ScrollsLimitArray.Add(float.Parse(Split[2]));
						}
					}
				}
			}
			else
			if (TheChild.gameObject.GetComponent<GUIText>())
			{
				ResizeText(TheChild.gameObject.GetComponent<GUIText>());
				ChildrenArray.Add(TheChild.gameObject);
			}
			else
				ParentsArray.Add(TheChild.gameObject);
			
			// Every object is recorded before its own children, whatever its kind.
			MenusArray.Add(TheChild.gameObject);
			
			TraverseMenuHierarchy(TheChild);
		}
	}
	
	/// <summary>
	/// True only when SelectedButton starts with Name and is strictly longer: "Popup1" begins with
	/// "Popup", "Popup" does not.
	/// </summary>
	public virtual bool Begins (string Name)
	{
		if (SelectedButton.Length > Name.Length && SelectedButton.Substring(0,Name.Length) == Name)
			return true;
		else return false;
	}
	
	/// <summary>
	/// Reads the number at the end of SelectedButton: the last two characters when they parse, else
	/// the last one; "Level12" gives 12, and "Level3" gives 3 because "l3" does not parse.
	/// </summary>
	public virtual int Trim ()
	{
		int num = 0;
		
		if (int.TryParse(SelectedButton.Substring(SelectedButton.Length - 2, 2), out num))
			return num;
		else
			return int.Parse(SelectedButton.Substring(SelectedButton.Length - 1, 1));
	}
	
	public virtual void RestartMenus ()
	{
		for (int i = 0; i < MenuObjects.Length; i++)
		{
			MenuObjects[i].SetActive(OriginalState[i]);
		}
	}
	
	/// <summary>
	/// Activates the first parent and the first child with this name, one of each when both lists
	/// hold it; descendants keep their own active state.
	/// </summary>
	public virtual void Sho (string MenuName)
	{
		int i;
		for (i = 0; i < Parents.Length; i++)
		{
			if (MenuName == Parents[i].name)
			{
				Parents[i].SetActive(true);
				break;
			}
		}
		
		for (i = 0; i < Children.Length; i++)
		{
			if (MenuName == Children[i].name)
			{
				Children[i].SetActive(true);
				break;
			}
		}
	}
	
	/// <summary>
	/// "ALL" deactivates every parent group and leaves children as they are; any other name
	/// deactivates the first matching parent and first matching child.
	/// </summary>
	public virtual void Hid (string MenuName)
	{
		int i;
		if (MenuName == "ALL")
		{
			for (i = 0; i < Parents.Length; i++)
			{
				Parents[i].SetActive(false);
			}
		}
		else
		{
			for (i = 0; i < Parents.Length; i++)
			{
				if (MenuName == Parents[i].name)
				{
					Parents[i].SetActive(false);
					break;
				}
			}
			
			for (i = 0; i < Children.Length; i++)
			{
				if (MenuName == Children[i].name)
				{
					Children[i].SetActive(false);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Unlike Sho, acts on every parent with the name and also switches each descendant that has
	/// children of its own; descendants without children keep their state.
	/// </summary>
	public virtual void ShoRec (string MenuName)
	{
		for (int i = 0; i < Parents.Length; i++)
		{
			if (MenuName == Parents[i].name)
			{
				Parents[i].SetActive(true);
				TraverseChildren(Parents[i].transform, true);
			}
		}
	}
	
	public virtual void HidRec (string MenuName)
	{
		for (int i = 0; i < Parents.Length; i++)
		{
			if (MenuName == Parents[i].name)
			{
				Parents[i].SetActive(false);
				TraverseChildren(Parents[i].transform, false);
			}
		}
	}
	
	public virtual void TraverseChildren (Transform TheParent, bool MakeActive)
	{
		foreach (Transform TheChild in TheParent)
		{
			if (TheChild.childCount != 0)
			{
				TheChild.gameObject.SetActive(MakeActive);
			}
			
			TraverseChildren(TheChild, MakeActive);
		}
	}
	
	/// <summary>
	/// Returns a GUITexture, a GUIText or, for a parent, its Transform, and callers read
	/// .guiTexture or .guiText from it. An active child wins over an inactive one with the same
	/// name, and null comes back when nothing matches.
	/// </summary>
	public virtual Component Get (string MenuName)
	{
		int i;
		
		// Priority to active children
		for (i = 0; i < Children.Length; i++)
		{
			if (Children[i].activeInHierarchy && Children[i].name == MenuName)
			{
				if (Children[i].guiTexture)
					return Children[i].guiTexture;
				else
					return Children[i].guiText;
			}
		}
		
		// Failing priority, just find an object with the id
		for (i = 0; i < Children.Length; i++)
		{
			if (Children[i].name == MenuName)
			{
				if (Children[i].guiTexture)
					return Children[i].guiTexture;
				else
					return Children[i].guiText;
			}
		}
		
		// Parents only have transforms
		for (i = 0; i < Parents.Length; i++)
		{
			if (Parents[i].name == MenuName)
				return Parents[i].transform;
		}
		
		return null;
	}
	
	/// <summary>
	/// Sets a texture object's image, size and anchoring from its name tags. EXIT and DARK become
	/// full-screen dark overlays; others load an image named after the base name, or a quoted tag,
	/// plus Settings.Suffix, then scale the authored inset by Settings.Scale and re-anchor it from
	/// a 960x640 reference layout to the real screen edges or centre.
	/// </summary>
	public virtual void ResizeTexture (GUITexture Target)
	{
		string[] TargetName = Target.gameObject.name.Split(' ');
		string Instance = TargetName[0];
		
		
		// Specified ones
		if (Instance == "EXIT" || Instance == "DARK")
		{
			Target.pixelInset = new Rect(-Screen.width/2, -Screen.height/2, Screen.width, Screen.height);
			Target.texture = DarkTexture;
		}
		else
		{
			// Load from resource folder the Suffix version of the object name
			
			bool Stretch = false;
			// A tag starting with S keeps the texture already assigned in the scene; scroll tags
			// also start with S, so scrolls keep theirs too.
			if (TargetName.Length > 1) // Find stretching texture detection
			{
				for (int i = 1; i < TargetName.Length; i++)
				{
					if (TargetName[i].StartsWith("S")) // Super-wide
						Stretch = true;
				}
			}
			
			
			// Find localization
			int ii = 0;
			Transform Parent = Target.transform;
			bool Go = true;
			string[] LevelStart = null;
			
			// Searches this object's tags, then each ancestor's, for the first tag whose first
			// comma part is an integer, such as "-1,1", giving horizontal then vertical alignment:
			// -1 left or bottom, 0 centre, 1 right or top. A quoted tag such as 'Title' met on the
			// way up replaces the image name.
			while (Go == true)
			{
				for (int i = 1; i < TargetName.Length; i++)
				{
					if (TargetName[i].StartsWith("'")) // Localization ' name '
						Instance = TargetName[i].Substring(1,TargetName[i].Length - 2);
					
					string[] AlignOnOther = TargetName[i].Split(',');
					
					if (int.TryParse(AlignOnOther[0], out ii))
					{
						LevelStart = TargetName[i].Split(',');
						Go = false;
					}
				}
				
				Parent = Parent.parent;
				
				TargetName = Parent.name.Split(' ');
			}

			// Determine parent alignment
			int HorzAlign = int.Parse(LevelStart[0]);
			int VertAlign = int.Parse(LevelStart[1]);
				
			// A Scale of 2 keeps authored sizes; other values scale them by Scale/2.
			int TheScale = Settings.Scale;
			
			
			// MORE images are resolved from App.MoreApps by ProcessMoreImage.
			if (Instance == "MORE")
				Instance = ProcessMoreImage(Target);
				
			
			if (!Stretch)
			{
				Texture2D TheImage;
				// The unlocalized image is tried first and the language folder second; an empty
				// name leaves the scene texture untouched and logs nothing.
				TheImage = (Texture2D)Resources.Load(Instance + Settings.Suffix);
				
				if (TheImage == null)
					TheImage = (Texture2D)Resources.Load("Localization/" + Settings.Language + "/" + Instance + Settings.Suffix);
				
				if (Instance != "")
				{
					if (TheImage == null)
						Debug.LogError("Couldn't find texture with name: " + Instance);
					
					// Apply to button
					Target.texture = TheImage;
				}
			}
			
			int OriginalWidth = (int)(Target.pixelInset.width / 2);
			int OriginalHeight = (int)(Target.pixelInset.height / 2);
			
			// Resize button
			Rect Inset = Target.pixelInset;
			Inset.width = Inset.width / 2 * TheScale;
			Inset.height = Inset.height / 2 * TheScale;

			// Left anchoring keeps the scaled distance from the reference left edge at -480: on a
			// 1136-wide screen at Scale 2, x -460 becomes -568 + 20 = -548, still 20 pixels in.
			// Right anchoring uses the reference right edge at 480: x 380 with width 100 becomes
			// 568 - 50 - 50 = 468, so the right edge stays flush.
			if (HorzAlign == -1) Inset.x = -Screen.width/2 - (-480 - Inset.x) * TheScale / 2;
			else
			if (HorzAlign == 0) Inset.x = (Inset.x + OriginalWidth / 2) * TheScale / 2 - Inset.width / 4;
			else
			if (HorzAlign == 1) Inset.x = Screen.width/2 - (480 - Inset.x - OriginalWidth) * TheScale / 2 - Inset.width  / 2;
			
			// Vertical anchoring follows the same pattern with the 640-high reference, whose edges
			// are -320 and 320.
			if (VertAlign == -1) Inset.y = -Screen.height/2 - (-320 - Inset.y) * TheScale / 2;
			else
			if (VertAlign == 0) Inset.y = (Inset.y + OriginalHeight / 2) * TheScale / 2 - Inset.height / 4;
			else
			if (VertAlign == 1) Inset.y = Screen.height/2 - (320 - Inset.y - OriginalHeight) * TheScale / 2 - Inset.height / 2;
			
			Target.pixelInset = Inset;
		}
	}
	
	/// <summary>
	/// Like ResizeTexture, but for text. The first tag is split on commas: integer parts give
	/// horizontal then vertical alignment, and other parts are looked up in Colors. Without its own
	/// alignment it climbs the ancestors to the first whose tag has an integer second part. Quoted
	/// words are then localized, and font size and pixel offset are scaled by Settings.Scale/2.
	/// </summary>
	public virtual void ResizeText (GUIText Target)
	{
		int TheScale = Settings.Scale;
		
		string[] TargetName = Target.gameObject.name.Split(' ');
		
		int HorzAlign = -2;
		int VertAlign = -2;
		
		if (TargetName.Length > 1)
		{
			TargetName = TargetName[1].Split(',');
			
			int checkVar;
			
			for (int i = 0; i < TargetName.Length; i++)
			{
				if (!int.TryParse(TargetName[i], out checkVar))
				{
					for (int j = 0; j < Colors.Length; j++)
						if (Colors[j].Name == TargetName[i]) Target.material.color = Colors[j].Col;
				}
				else
				if (HorzAlign == -2)
					HorzAlign = int.Parse(TargetName[i]);
				else
					VertAlign = int.Parse(TargetName[i]);
			}
		}
		
		Transform Parent = Target.transform;
		bool Go = true;
		
		// HorzAlign is still -2 when the name carried no integer tag.
		if (HorzAlign == -2)
		{
			int a;
			
			while (Go == true)
			{
				if (TargetName.Length == 1 || TargetName.Length > 1 && !int.TryParse(TargetName[1], out a))
				{
					Parent = Parent.parent;
					TargetName = Parent.gameObject.name.Split(' ');
					
					if (TargetName.Length > 1) TargetName = TargetName[1].Split(',');
				}
				else
					Go = false;
			}
			
				
			// Determine parent alignment
			HorzAlign = int.Parse(TargetName[0]);
			VertAlign = int.Parse(TargetName[1]);
		}
		
		// Each pass replaces the first "key" pair with Loc.L(key) and splits again until no quote
		// is left: Play "Start" becomes Play followed by the localized Start.
		for (string[] Case = Target.text.Split('"'); Case.Length > 1; Case = Target.text.Split('"'))
			Target.text = Target.text.Replace("\"" + Case[1] + "\"", Loc.L(Case[1]));
		
		Target.fontSize = Target.fontSize * TheScale / 2;
		
		Vector2 Offset = Target.pixelOffset;
		
		// Offsets use the same 960x640 reference edges as textures, with no width term.
		if (HorzAlign == -1) Offset.x = -Screen.width/2 - (-480 - Offset.x) * TheScale / 2;
		else
		if (HorzAlign == 0) Offset.x = Offset.x * TheScale / 2;
		else
		if (HorzAlign == 1) Offset.x = Screen.width/2 - (480 - Offset.x) * TheScale / 2;
		
		if (VertAlign == -1) Offset.y = -Screen.height/2 - (-320 - Offset.y) * TheScale / 2;
		else
		if (VertAlign == 0) Offset.y = Offset.y * TheScale / 2;
		else
		if (VertAlign == 1) Offset.y = Screen.height/2 - (320 - Offset.y) * TheScale / 2;
		
		Target.pixelOffset = Offset;
	}
	
	/// <summary>
	/// Every LineLength characters, inserts a newline before the last space at or before that
	/// point, so the space starts the next line, and the next step is measured from that break;
	/// "aaaa bbbb cccc" with 6 becomes "aaaa\n bbbb\n cccc". A stretch without a new space in range
	/// stays unbroken.
	/// </summary>
	public virtual string BreakText (string text, int LineLength)
	{
		int LastBreak = -1;
		for (int i = LineLength; i < text.Length; i += LineLength) {
			int j = text.LastIndexOf(" ", i);
			// j must lie past the previous break, otherwise the same space would be found again.
			if (j > LastBreak + 1) {
				text = text.Substring(0, j) + "\n" + text.Substring(j, text.Length - j);
				i = j;
				LastBreak = j;
			}
		}
		return text;
	}
	
	public virtual void InitializeLoading ()
	{
		LoadingWheel	= Get("LoadingWheel").guiTexture;
		LoadingText		= Get("LoadingText").guiText;
		
		LoadingExitButton = GUI.transform.Find("Loading").transform.Find("EXIT").gameObject;
		LoadingDarkButton = GUI.transform.Find("Loading").transform.Find("DARK").gameObject;
	}
	
	/// <summary>
	/// The three loading variants differ only in the overlay shown: none, the dark one, or the EXIT
	/// overlay the player can tap to leave, which FindMatch watches for.
	/// </summary>
	public virtual void Loading (string TheText)
	{
		LoadingExitButton.SetActive(false);
		LoadingDarkButton.SetActive(false);
		LoadingText.text = TheText.ToUpper();
		StartCoroutine(CycleWheel());
	}
	
	public virtual void LoadingDark (string TheText)
	{
		LoadingExitButton.SetActive(false);
		LoadingDarkButton.SetActive(true);
		LoadingText.text = TheText.ToUpper();
		StartCoroutine(CycleWheel());
	}
	
	public virtual void LoadingExit (string TheText)
	{
		LoadingExitButton.SetActive(true);
		LoadingDarkButton.SetActive(false);
		LoadingText.text = TheText.ToUpper();
		StartCoroutine(CycleWheel());
	}
	
	/// <summary>
	/// Shows Loading and pulses the wheel between 0.25 and 0.75 grey, the text 0.3 brighter, about
	/// one cycle per 1.6 seconds, until the wheel is hidden, usually by Hid("Loading").
	/// </summary>
	public virtual IEnumerator CycleWheel ()
	{
		Sho("Loading");
		
		float Counter = 0;
		
		while (LoadingWheel.gameObject.activeInHierarchy == true)
		{
			Counter += Time.deltaTime * 4;
			
			float ColValue = 0.5f + Mathf.Sin(Counter) * 0.25f;
			LoadingWheel.color = new Color(ColValue, ColValue, ColValue, 0.5f);
			LoadingText.material.color = new Color(ColValue + 0.3f, ColValue + 0.3f, ColValue + 0.3f, 0.75f);
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Get falls back to inactive objects, so these labels are found while the popup is hidden.
	/// </summary>
	public virtual void InitializePopup ()
	{
		PopupImage =		Get("PopupImage").guiTexture;
		PopupHeadText =		Get("PopupHeadText").guiText;
		PopupText =			Get("PopupText").guiText;
		Popup1Text =		Get("Popup1Text").guiText;
		PopupTwo1Text =		Get("PopupTwo1Text").guiText;
		PopupTwo2Text =		Get("PopupTwo2Text").guiText;
	}
	
	/// <summary>
	/// A popup without buttons; its instance is empty, so no PopupWasPressed branch depends on it.
	/// </summary>
	public virtual void Popup (string TheHeadText, string TheText)
	{
		PopupType = 0;
		
		ShoRec("PopupZero");
		
		ShowPopup(TheHeadText, TheText, "");
	}
	
	public virtual void Popup1 (string TheHeadText, string TheText, string Instance)
	{
		PopupType = 1;
		ShoRec("PopupOne");
		
		Popup1Text.text = Loc.L("OK").ToUpper();
		ShowPopup(TheHeadText, TheText, Instance);
	}
	
	public virtual void Popup1 (string TheHeadText, string TheText, string Instance, string ButtonOne)
	{
		PopupType = 1;
		
		ShoRec("PopupOne"); // Popup types: PopupOne = One Button, PopupTwo = Two Buttons, PopupShare = Share
		Popup1Text.text = ButtonOne.ToUpper();
		
		ShowPopup(TheHeadText, TheText, Instance);
	}
	
	public virtual void Popup2 (string TheHeadText, string TheText, string Instance)
	{
		PopupType = 2;
		
		ShoRec("PopupTwo");
		
		PopupTwo1Text.text = Loc.L("Yes").ToUpper();
		PopupTwo2Text.text = Loc.L("No").ToUpper();
		
		ShowPopup(TheHeadText, TheText, Instance);
	}
	
	public virtual void Popup2 (string TheHeadText, string TheText, string Instance, string ButtonOne, string ButtonTwo)
	{
		PopupType = 2;
		
		ShoRec("PopupTwo"); // Popup types: PopupOne = One Button, PopupTwo = Two Buttons, PopupShare = Share
		PopupTwo1Text.text = ButtonOne.ToUpper();
		PopupTwo2Text.text = ButtonTwo.ToUpper();
		
		ShowPopup(TheHeadText, TheText, Instance);
	}
	
	public virtual void PopupShare (string TheHeadText, string TheText, string Instance)
	{
		PopupType = 3;
		
		ShoRec("PopupShare");
		
		ShowPopup(TheHeadText, TheText, Instance);
	}
	
	/// <summary>
	/// PopupInstance tells PopupWasPressed and UnlockResponse's caller which question was asked;
	/// the body is wrapped at 27 characters before being upper-cased.
	/// </summary>
	public virtual void ShowPopup (string TheHeadText, string TheText, string Instance)
	{
		PopupInstance = Instance;
		
		TheText = BreakText(TheText, 27);
		
		Sho("Popup");
		PopupHeadText.text = TheHeadText.ToUpper();
		PopupText.text = TheText.ToUpper();
		
		if (BackSound)
		{
			EffectsSource.clip = BackSound;
			EffectsSource.volume = BackVolume;
			EffectsSource.Play();
		}
	}
	
	/// <summary>
	/// PopupTwo1 is the first (yes) button and PopupTwo2 the second; every branch closes the popup
	/// recursively after acting on PopupInstance.
	/// </summary>
	public virtual void PopupWasPressed (string Name)
	{
		if (Name == "PopupTwo1")
		{
			if (PopupInstance == "UnlockNotEnough")
			{
				SendMessage("ShowStore");
			}
			else
			if (PopupInstance == "Rate")
			{
				// The store page opened depends on the platform the billing library reports.
				Flurry("RateApp,Rated,Yes");
				
				if (Unibill.Biller.getConfig().CurrentPlatform == Unibill.Impl.BillingPlatform.GooglePlay)
					Application.OpenURL("http://play.google.com/store/apps/details?id=" + App.BundleID);
				else
					Application.OpenURL("amzn://apps/android?p=" + App.BundleID + "&tag=YOUR_ASSOCIATE_TAG");
			}
			
			HidRec("Popup");
		}
		else
		if (Name == "PopupTwo2")
		{
			if (PopupInstance == "Rate")
				Flurry("RateApp,Rated,No");
			
			HidRec("Popup");
		}
		else
		if (Name == "Popup1")
		{
			HidRec("Popup");
		}
		else
		if (Name == "PopupShareFacebook")
		{
			HidRec("Popup");
		}
		else
		if (Name == "PopupShareTwitter")
		{
			HidRec("Popup");
		}
	}
	
	public virtual void RateApp ()
	{
		Menu.Popup2(Loc.L("RateHead"), Loc.L("RateBody"), "Rate", Loc.L("Rate"), Loc.L("No"));
	}
	
	public virtual void InitializeFade ()
	{
		// A screen-sized dark GUITexture; zero scale makes pixelInset alone set its size, and z
		// 300 decides its draw order among GUI textures, where higher z draws on top.
		GameObject FadeObject = new GameObject("Fade");
	
		FadeObject.layer = GUI.layer;
		FadeObject.transform.position = new Vector3(0,0,300);
		FadeObject.transform.localScale = new Vector3(0,0,1);
		FadeObject.transform.parent = GUI.transform;
		FadeTexture = (GUITexture)FadeObject.AddComponent("GUITexture");
		
		FadeTexture.pixelInset = new Rect(0,0,Screen.width,Screen.height);
		FadeTexture.texture = DarkTexture;
	}

	/// <summary>
	/// Stops the running fade so two never fight over the alpha, then waits for the new one to
	/// finish.
	/// </summary>
	public virtual IEnumerator Fade (float TargetAlpha)
	{
		StopCoroutine("FadeInOut");
		yield return StartCoroutine("FadeInOut", TargetAlpha);
	}
	
	/// <summary>
	/// Moves alpha by 0.4 per second toward the target, so 0 to 0.5 takes about 1.25 seconds and
	/// the last step may overshoot slightly; fading to 0 disables the texture at the end.
	/// </summary>
	public virtual IEnumerator FadeInOut (float TargetAlpha)
	{
		float Speed = 0.4f; // Speed of transition
		
		float CurrentAlpha = FadeTexture.color.a;
		
		FadeTexture.enabled = true;
		
		// Only darkening sets IsFadingOut and so blocks input.
		if (TargetAlpha > CurrentAlpha) IsFadingOut = true;
		
		while (CurrentAlpha > TargetAlpha)
		{
			CurrentAlpha -= Speed * Time.deltaTime;
			Color FadeColor = FadeTexture.color;
			FadeColor.a = CurrentAlpha;
			FadeTexture.color = FadeColor;
			yield return null;
		}
		
		while (CurrentAlpha < TargetAlpha)
		{
			CurrentAlpha += Speed * Time.deltaTime;
			Color FadeColor = FadeTexture.color;
			FadeColor.a = CurrentAlpha;
			FadeTexture.color = FadeColor;
			yield return null;
		}
		
		if (TargetAlpha == 0) FadeTexture.enabled = false;
		
		IsFadingOut = false;
	}
	
	public virtual void InitializeAudio ()
	{
		EffectsSource =	(AudioSource)gameObject.AddComponent("AudioSource");
	}
	
	/// <summary>
	/// Ramps volume at TheSpeed per second; a nonzero target starts playback first, and a target of
	/// 0 stops the source at the end.
	/// </summary>
	public virtual IEnumerator FadeAudio (AudioSource TheSource, float TargetVolume, float TheSpeed)
	{
		if (TargetVolume != 0) TheSource.Play();
		float SourceVolume = TheSource.volume;
		
		if (SourceVolume < TargetVolume)
			while (SourceVolume < TargetVolume)
			{
				SourceVolume += Time.deltaTime * TheSpeed;
				TheSource.volume = SourceVolume;
				
				yield return null;
			}
		else
			while (SourceVolume > TargetVolume)
			{
				SourceVolume -= Time.deltaTime * TheSpeed;
				TheSource.volume = SourceVolume;
				
				yield return null;
			}
		
		if (TargetVolume == 0) TheSource.Stop();
	}
	
	public virtual void InitializeIAP ()
	{
		// Handlers are attached before Initialise so no callback is missed.
		Unibiller.onBillerReady += Initialized; // Register for ready signal.
        Unibiller.onPurchaseComplete += PurchaseCompleted; // Register for item purchase
        Unibiller.onPurchaseCancelled += PurchaseCancelled; // Register for item purchase cancelled event
        Unibiller.onPurchaseFailed += PurchaseFailed; // Register for item purchase failed event
        Unibiller.onTransactionsRestored += TransactionsRestored; // Register for transaction restore
        
        Unibiller.Initialise();
    }
    
	public virtual void Initialized (UnibillState result)
	{
	}
	
	/// <summary>
	/// AdHold keeps ResumeAd from counting for 20 seconds. The product ID is the lower-cased bundle
	/// ID, a dot and ItemID.
	/// </summary>
	public virtual void Purchase (string ItemID)
	{
		StartCoroutine(AdHold());
		
		BeginTransaction();
		Unibiller.initiatePurchase(App.BundleID.ToLower() + "." + ItemID);
		Flurry("StartPurchase,Pack," + ItemID);
	}
	
	public virtual void Restore ()
	{
		Unibiller.restoreTransactions();
		BeginTransaction();
	}
	
	public virtual void BeginTransaction ()
	{
		LoadingDark(Loc.L("Connecting to store"));
	}
	
	public virtual void PurchaseCompleted (PurchasableItem Item)
	{
		MadePurchase = true;
		Saver.Set("MadePurchase", MadePurchase);
		
		// The handler receives the item ID with the bundle prefix removed, matching the ItemID
		// given to Purchase.
		SendMessage("CompletePurchase", Regex.Replace(Item.Id.ToLower(), App.BundleID.ToLower() + ".", String.Empty));
		
		Hid("Loading");
		Flurry("FinishPurchase,Pack," + Item.Id.ToLower());
	}
	
	/// <summary>
	/// Every store outcome hides the loading screen that BeginTransaction showed.
	/// </summary>
	public virtual void PurchaseCancelled (PurchasableItem Item)
	{
		Popup(Loc.L("PurchaseCancelled"), Loc.L("TryLater"));
		Hid("Loading");
	}
	
	public virtual void PurchaseFailed (PurchasableItem Item)
	{
		Popup(Loc.L("PurchaseFailed"), Loc.L("TryLater"));
		Hid("Loading");
	}
	
	public virtual void TransactionsRestored (bool Successful)
	{
		if (Successful != true)
			Popup(Loc.L("Error"), Loc.L("RestoreFailed"));
		
		Hid("Loading");
	}
	
	public virtual void InitializePush ()
	{
	}
	
	/// <summary>
	/// The last character of the base name is the index into App.MoreApps, so "MORE3" uses entry 3
	/// and only indices 0 to 9 can be reached. An entry without a bundle ID is dimmed and its child
	/// labels shown; the returned "More" + ImageName is the texture ResizeTexture loads.
	/// </summary>
	public virtual string ProcessMoreImage (GUITexture TheObject)
	{
		string[] Split = TheObject.name.Split(' ');
		string MoreID = Split[0];
		string TheID = MoreID.Substring(MoreID.Length-1,1);
		
		if (App.MoreApps[int.Parse(TheID)].BundleID == "")
		{
			TheObject.color = new Color(0.2f,0.2f,0.2f,0.5f);
			
			foreach (Transform Child in TheObject.transform)
			{
				Color ChildColor = Child.guiText.material.color;
				ChildColor.a = 0.9f;
				Child.guiText.material.color = ChildColor;
				Child.gameObject.SetActive(true);
			}
		}
		
		string MoreAppThumbnail = "More" + App.MoreApps[int.Parse(TheID)].ImageName;
		
		return MoreAppThumbnail;
	}
	
	/// <summary>
	/// Uses the same last-character index; entries without a bundle ID do nothing.
	/// </summary>
	public virtual void MoreLink (string ImageName)
    {
    	string ButtonID = ImageName.Substring(ImageName.Length-1,1);
    	
    	MoreApp ImageTouched = App.MoreApps[int.Parse(ButtonID)];
    	
    	if (ImageTouched.BundleID != "")
		{
			if (Unibill.Biller.getConfig().CurrentPlatform == Unibill.Impl.BillingPlatform.GooglePlay)
				Application.OpenURL("http://play.google.com/store/apps/details?id=" + ImageTouched.BundleID);
			else
				Application.OpenURL("amzn://apps/android?p=" + ImageTouched.BundleID + "&tag=YOUR_ASSOCIATE_TAG");
		}
    }
	
	public virtual void MoreWasPressed (string Name)
	{
		if (Name.Substring(0,4) == "MORE") MoreLink(Name);
	}
	
	/// <summary>
	/// ShareCompleted is optional for other components and is sent as soon as the page is opened,
	/// not when any share is confirmed.
	/// </summary>
	public virtual void ShareFacebook (string Link)
	{
		Application.OpenURL("http://www.facebook.com/sharer/sharer.php?u=" + WWW.EscapeURL(Link));
		
		SendMessage("ShareCompleted", SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void ShareTwitter (string Text)
	{
		Application.OpenURL("http://twitter.com/intent/tweet?text=" + WWW.EscapeURL(Text));
		
		SendMessage("ShareCompleted", SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Initializes the ad library and caches an interstitial so a first RunAd can show one.
	/// </summary>
	public static void InitializeAds ()
    {
        ChartBoostAndroid.init(App.GoogleChartboostID, App.GoogleChartboostSig);
        ChartBoostAndroid.onStart();
        ChartBoostAndroid.cacheInterstitial(null);
    }
    
    /// <summary>
    /// The purchase flag is reloaded before the first ad, so a buyer never sees it.
    /// </summary>
    public virtual void FirstAd ()
    {
    	MadePurchase = Saver.GetBoolean("MadePurchase");
    	
    	ResumeAdCounter = 0;
    	RunAd("");
    }
    
    public virtual void ResumeAd ()
    {
    	if (HoldAds == false)
    	{
    		ResumeAdCounter += 1;
    		if (ResumeAdCounter >= 2)
    		{
    			ResumeAdCounter = 0;
    			RunAd("");
    		}
    	}
    }
    
    /// <summary>
    /// The counter must beat a fresh draw of 3 to 6 each call, the 7 being excluded, so an ad shows
    /// after 4 to 7 game overs; the count is saved.
    /// </summary>
    public virtual void GameOverAd ()
    {
    	if (!ChartBoostAndroid.hasCachedInterstitial(null)) ChartBoostAndroid.cacheInterstitial(null);
    	
    	AdFirstRun += 1;
        if (AdFirstRun > UnityEngine.Random.Range(3,7))
		{
			RunAd("");
			AdFirstRun = 0;
		}
		
		Saver.Set("AdFirstRun", AdFirstRun);
    }
    
    /// <summary>
    /// Same scheme with a draw of 2 or 3, so an ad shows after 3 or 4 returns; this count is not
    /// saved.
    /// </summary>
    public virtual void MenuReturnAd ()
    {
    	if (!ChartBoostAndroid.hasCachedInterstitial(null)) ChartBoostAndroid.cacheInterstitial(null);
    	
    	ReturnAdFirstRun += 1;
        if (ReturnAdFirstRun > UnityEngine.Random.Range(2,4))
		{
			RunAd("");
			ReturnAdFirstRun = 0;
		}
    }
    
    /// <summary>
    /// Buyers never see ads; when nothing is cached, the call only caches an ad for next time.
    /// </summary>
    public virtual void RunAd (string message)
    {
        if (MadePurchase == false)
        {
	        if (ChartBoostAndroid.hasCachedInterstitial(null))
	        	ChartBoostAndroid.showInterstitial(null);
	        else
	        	ChartBoostAndroid.cacheInterstitial(null);
	        
	        PlayerPrefs.SetString("AltAd", "1");
	    }
    }
    
    public virtual IEnumerator AdHold ()
    {
    	HoldAds = true;
    	yield return new WaitForSeconds(20);
    	HoldAds = false;
    }
    
    public virtual void InitializeLeaderboards ()
	{
		// Saved scores are loaded and board names localized once, so Name holds display text from
		// here on.
		GameName			=  App.SystemName;
		
		BoardsLeftNum		= Get("LeaderboardsLeftNum").guiText;
		BoardsLeftName		= Get("LeaderboardsLeftName").guiText;
		BoardsLeftScore		= Get("LeaderboardsLeftScore").guiText;
		BoardsRightNum		= Get("LeaderboardsRightNum").guiText;
		BoardsRightName		= Get("LeaderboardsRightName").guiText;
		BoardsRightScore	= Get("LeaderboardsRightScore").guiText;
		BoardsTitle			= Get("LeaderboardsTitle").guiText;
		BoardsError			= Get("LeaderboardsError").guiText;
		
		foreach (LeaderboardClass Category in App.Leaderboards)
		{
			Category.Score = Saver.GetInt(Category.ID);
			Category.Name = Loc.L(Category.Name);
		}
	}
	
	public virtual void ShowLeaderboards ()
	{
		Sho("Leaderboards");
		LeaderboardsSetup();
	}
	
	/// <summary>
	/// Restarting by name cancels a request still in its 0.65-second wait; a CallScript already
	/// started keeps running.
	/// </summary>
	public virtual void LeaderboardsSetup ()
	{
		StopCoroutine("LeaderboardsCall");
		StartCoroutine("LeaderboardsCall");
	}
	
	public virtual IEnumerator LeaderboardsCall ()
	{
		BoardsError.gameObject.SetActive(false);
		BoardsTitle.text = App.Leaderboards[CurrentBoard].Name.ToUpper();
		
		Loading(Loc.L("Getting Scores"));
		
		BoardsLeftNum.text = "";
		BoardsLeftName.text = "";
		BoardsLeftScore.text = "";
		BoardsRightNum.text = "";
		BoardsRightName.text = "";
		BoardsRightScore.text = "";
		
		yield return new WaitForSeconds(0.65f);
		
		// Board numbers sent to the server are 1-based.
		GetScores(CurrentBoard + 1, LeaderboardsGotScores, LeaderboardsScoresFailed);
	}
	
	/// <summary>
	/// Message is the reply split on ':': [0] the top list, [1] the list around this player, and
	/// [2] the rank before that list's first entry. Each list holds comma-separated "name-score"
	/// entries with URL-escaped names, such as "ann-120,bob-90", turned into newline-joined name,
	/// score and rank columns.
	/// </summary>
	public virtual void LeaderboardsGotScores (string[] Message)
	{
		Hid("Loading");
		
		BoardsError.gameObject.SetActive(false);
		
		string[] Entries		= Message[0].Split(',');
		
		string Names			= null;
		string Scores			= null;
		string Numbers			= null;
		
		for (int i = 0; i < Entries.Length; i++)
		{
			string[] SubString = Entries[i].Split('-');
			
			// A malformed top entry shows the error state instead.
			if (SubString.Length < 2) {
				LeaderboardsScoresFailed();
				return;
			}
			
			Names += SubString[0] + "\n";
			Scores += SubString[1] + "\n";
			// Top ranks simply count from 1.
			Numbers += (i + 1) + ".\n";
		}
			
		BoardsLeftName.text		= WWW.UnEscapeURL(Names);
		BoardsLeftScore.text	= Scores;
		BoardsLeftNum.text		= Numbers;
		
		Entries					= Message[1].Split(',');
		
		Names					= "";
		Scores					= "";
		Numbers					= "";
		
		int myRank				= int.Parse(Message[2]);
		
		for (int i = 0; i < Entries.Length; i++)
		{
			string[] SubString	= Entries[i].Split('-');

			// Only the entry at index 6 carrying this player's escaped name is drawn bold and
			// coloured; every other row is plain.
			if (i != 6 || SubString[0] != WWW.EscapeURL(PlayerName))
			{
				Names += SubString[0] + "\n";
				Scores += SubString[1] + "\n";
				// Ranks continue from Message[2]: with 40, the rows read 41, 42 and on.
				Numbers += (myRank + 1) + ".\n";
			}
			else
			{
			    Names += "<b><color=#47e7ff>" + SubString[0] + "</color></b>" + "\n";
	            Scores += "<b><color=#47e7ff>" + SubString[1] + "</color></b>" + "\n";
	            Numbers += "<b><color=#47e7ff>" + (myRank + 1) + ".</color></b>" + "\n";
			}
			
			myRank += 1;
		}
		
		BoardsRightName.text	= WWW.UnEscapeURL(Names);
		BoardsRightScore.text	= Scores;
		BoardsRightNum.text		= Numbers;
	}
	
	public virtual void LeaderboardsScoresFailed ()
	{
		Hid("Loading");
		
		BoardsError.gameObject.SetActive(true);
		
		BoardsLeftNum.text		= "";
		BoardsLeftName.text		= "";
		BoardsLeftScore.text	= "";
		BoardsRightNum.text		= "";
		BoardsRightName.text	= "";
		BoardsRightScore.text	= "";
	}
	
	public static void Score(string ID)
	{
		ReportScore(ID, 1, false);
	}
	
	public static void Score(string ID, int Score)
	{
		ReportScore(ID, Score, false);
	}
	
	public static void HighScore(string ID, int Score)
	{
		ReportScore(ID, Score, true);
	}
	
	/// <summary>
	/// For a matching board ID, adds Score to the saved total or, in high-score mode, replaces it
	/// only when higher; the result is saved and posted under the 1-based board number. Unknown IDs
	/// do nothing, and Score(ID) alone adds 1, as FriendCompleted does.
	/// </summary>
	public static void ReportScore (string ID, int Score, bool HighScoreMode)
	{
		for (int i = 0; i < App.Leaderboards.Length; i++)
		{
			if (ID == App.Leaderboards[i].ID)
			{
				int PlayerScore = Saver.GetInt(ID);
				if (HighScoreMode == true)
				{
					if (PlayerScore >= Score) return;
					App.Leaderboards[i].Score = Score;
				}
				else
					App.Leaderboards[i].Score = PlayerScore + Score;
					
				Saver.Set(ID, App.Leaderboards[i].Score);
				
				Menu.PostScore(WWW.EscapeURL(PlayerName), i + 1, App.Leaderboards[i].Score, null);
				
				break;
			}
		}
	}
	
	public virtual void PostScore (string name, int catNum, int score, Action failFunction)
	{
		WWWForm form = new WWWForm();
		
		form.AddField("uID", Settings.DeviceID);
		form.AddField("tag", name);
		form.AddField("game", App.SystemName);
		form.AddField("cat", catNum.ToString());
		form.AddField("score", score.ToString());
		
		// The check value comes from name length, game name length, category and score: with
		// lengths 8 and 5, category 1 and score 10 it is 120 + 420 + 410 = 950.
		int VerificationCode = (name.Length + 32) * 3 + (((App.SystemName.Length + 7) * (App.SystemName.Length + 2) * (catNum + 4)) + (catNum + 9) * (score + 31));
		form.AddField("vcode", VerificationCode.ToString());
		
		WWW www = new WWW("http://games.example/System/Soards.php", form);
	}
	
	public virtual void GetScores (int catNum, Action<string[]> returnFunction, Action failFunction)
	{
		string TempGameName = GameName;
		
		GameName = "System";
		
		StartCoroutine(Menu.CallScript("Boards.php?game=" + App.SystemName + "&uID=" + Settings.DeviceID + "&cat=" + catNum, returnFunction, failFunction));

		GameName = TempGameName;
	}
	
	public virtual void LeaderboardsWasPressed(string Name)
	{
		if (Name == "LeaderboardsExit")
		{
			Hid("Leaderboards");
			Hid("Loading");
		}
		else
		if (Name == "LeaderboardsArrowLeft")
		{
			// Both arrows wrap around and skip boards marked GameCenterOnly unless
			// GameCenterAuthenticated returns true.
			while (true)
			{
				CurrentBoard -= 1;
				if (CurrentBoard < 0) CurrentBoard = App.Leaderboards.Length - 1;
				
				if (!App.Leaderboards[CurrentBoard].GameCenterOnly || GameCenterAuthenticated() == true)
					break;
			}
			
			LeaderboardsSetup();
		}
		else
		if (Name == "LeaderboardsArrowRight")
		{
			while (true)
			{
				CurrentBoard += 1;
				if (CurrentBoard > App.Leaderboards.Length - 1) CurrentBoard = 0;
				
				if (!App.Leaderboards[CurrentBoard].GameCenterOnly || GameCenterAuthenticated() == true)
					break;
			}
			
			LeaderboardsSetup();
		}
	}
	
	/// <summary>
	/// Loads saved progress and reported flags and localizes names once.
	/// </summary>
	public static void InitializeAchievements ()
	{
		foreach (AchievementClass Check in App.Achievements)
		{
			Check.Progress = Saver.GetFloat(Check.ID);
			if (Saver.GetBoolean(Check.ID + "LocalReported") == true) Check.LocalReported = true;
			Check.Name = Loc.L(Check.Name);
			Check.Description = Loc.L(Check.Description);
		}
	}
	
	/// <summary>
	/// Progress is clamped to 0..100 and saved as given, lower or higher than before, until
	/// completion; exactly 100 marks it reported, which freezes it, and the banner and
	/// AchievementCompleted fire once.
	/// </summary>
	public static void Achievement (string ID, float Progress)
	{
		Progress = Mathf.Clamp(Progress, 0, 100);
		
		foreach (AchievementClass Check in App.Achievements)
			if (Check.ID == ID)
			{
				if (Check.GameCenterOnly == true && !GameCenterAuthenticated()) return;
				
				// Local Achievement
				if (!Check.LocalReported)
				{
					Saver.Set(Check.ID, Progress);
					Check.Progress = Progress;
					
					if (Check.Progress == 100)
					{
						Saver.Set(Check.ID + "LocalReported", true);
						Check.LocalReported = true;
						
						// Local Popup
						Menu.StopCoroutine("AchievementsBanner");
						// Restarting the banner coroutine makes a second completion replace a
						// banner already sliding.
						Menu.StartCoroutine("AchievementsBanner", Check);
						Menu.SendMessage("AchievementCompleted", Check);
					}
				}
			}
	}
	
	public static void ReportAllGameCenterAchievements ()
	{
		foreach (AchievementClass Check in App.Achievements)
			if (Check.Progress != 0)
				ReportGameCenterAchievement(Check);
	}
	
	public static void ReportGameCenterAchievement (AchievementClass TheAchievement)
	{
	}
	
	/// <summary>
	/// Slides the banner down from one banner height above rest at 250 pixels per second, holds it
	/// 2 seconds, slides it back and hides the banner group; the text reads "+" and the
	/// achievement's value.
	/// </summary>
	public virtual IEnumerator AchievementsBanner (AchievementClass TheAchievement)
	{
		GUITexture PreviousBannerImage = AchievementsBannerImage;
		AchievementsBannerImage = Menu.Get("AchievementsBannerImage").guiTexture;
		AchievementsBannerText = Menu.Get("AchievementsBannerText").guiText;
		
		// The origin is taken once per banner object, while it rests: a banner that has run, or is running, is away from it
		if (AchievementsBannerImage != PreviousBannerImage)
		{
			AchievementsBannerImageOrigY = (int)AchievementsBannerImage.pixelInset.y;
			AchievementsBannerTextOrigY = (int)AchievementsBannerText.pixelOffset.y;
		}
		
		yield return new WaitForSeconds(0.2f);
		
		AchievementsBannerImage.transform.parent.gameObject.SetActive(true);
		
		float Offset = AchievementsBannerImage.pixelInset.height;
		float OriginalOffset = Offset;
		
		AchievementsBannerText.text = "+" + TheAchievement.Value;
		
		while (Offset > 0)
		{
			Rect BannerInset = AchievementsBannerImage.pixelInset;
			BannerInset.y = AchievementsBannerImageOrigY + Offset;
			AchievementsBannerImage.pixelInset = BannerInset;
			
			Vector2 BannerOffset = AchievementsBannerText.pixelOffset;
			BannerOffset.y = AchievementsBannerTextOrigY + Offset;
			AchievementsBannerText.pixelOffset = BannerOffset;
			
			Offset -= Time.deltaTime * 250;
			// The clamp stops the slide exactly at rest.
			Offset = Mathf.Clamp(Offset, 0, 999);
			yield return null;
		}
		
		yield return new WaitForSeconds(2);
		
		while (Offset < OriginalOffset)
		{
			Rect BannerInset = AchievementsBannerImage.pixelInset;
			BannerInset.y = AchievementsBannerImageOrigY + Offset;
			AchievementsBannerImage.pixelInset = BannerInset;
			
			Vector2 BannerOffset = AchievementsBannerText.pixelOffset;
			BannerOffset.y = AchievementsBannerTextOrigY + Offset;
			AchievementsBannerText.pixelOffset = BannerOffset;
			
			Offset += Time.deltaTime * 250;
			Offset = Mathf.Clamp(Offset, 0, 999);
			yield return null;
		}
		
		AchievementsBannerImage.transform.parent.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Integer average of progress over the achievements that count; 100, 50 and 0 give 50, and
	/// none counting gives 0.
	/// </summary>
	public static int Completion ()
	{
		int Count = 0;
		int Collector = 0;
		
		foreach (AchievementClass Check in App.Achievements)
			if (Check.GameCenterOnly == false || GameCenterAuthenticated())
			{
				Collector = (int)(Collector + Check.Progress);
				Count += 1;
			}
		
		if (Count == 0) return 0;
		
		return Collector / Count;
	}
	
	public static void InitializeUser ()
	{
		PlayerName = Saver.Get("PlayerName");
	}
	
	public static void SetPlayerName (string Name)
	{
		Saver.Set("PlayerName", Name);
		PlayerName = Name;
		Saver.Save();
	}
	
	public virtual void Login ()
	{
		Sho("Login");
		
		if (PlayerName == "")
		{
			SetPlayerName("Player" + UnityEngine.Random.Range(10000,99999));
		}
		
		Get("LoginName").guiText.text = PlayerName;
		
		EnteringLogin();
	}
	
	public virtual void EnteringLogin ()
	{
		StartCoroutine(Menu.KeyboardEntry(Get("LoginName").guiText, 20, Menu.KeyboardLetNumUnd));
	}
	
	public virtual void LoginWasPressed (string Name)
	{
		if (Name == "LoginNameBox")
		{
			if (Settings.Language != "English")
				Get("LoginName").guiText.text = PlayerName;
				
			EnteringLogin();
		}
		else
		if (Name == "LoginSubmit")
		{
			string Text = Get("LoginName").guiText.text;
			
			if (Text.Length < 5)
			{
				Get("LoginError").guiText.text = Loc.L("MinCharacters") + ": 5";
			}
			else
			{
				Hid("Login");
				
				SetPlayerName(Menu.Get("LoginName").guiText.text);
				
				SendMessage("LoginSubmitted", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	public static int Experience () {
		return Saver.GetInt(kExperienceKey);
	}
	
	/// <summary>
	/// Levels are computed before and after saving, and GainedLevel carries the new level; a jump
	/// of several levels sends one message.
	/// </summary>
	public static int AddExperience(int amount)
	{
		int beforeLevel = Level();
		int xp = Experience() + amount;
		SetExperience(xp);
		if (Level() > beforeLevel)
			Menu.SendMessage("GainedLevel", Level());
		
		return xp;
	}
	
	public static void SetExperience(int exp)
	{
		Saver.Set(kExperienceKey, exp.ToString());
	}
	
	/// <summary>
	/// Cost of finishing a level: level 1 costs 5 x kFactor, level 99 costs 10000 x kFactor, others
	/// (150 l² - 9 l³) x kFactor with l = level / kMaxLevel x 10. With the defaults, level 1 costs
	/// 100, level 2 costs 118 (l 0.2) and level 50 costs 52500 (l 5).
	/// </summary>
	public static int ExperienceForCompletingLevel (int level)
	{
		int result;
		
		if (level == 1)
			result = 5 * Menu.kFactor;
		else if (level == 99)
			result = 10000 * Menu.kFactor;
		else
		{
			float l = level * 1.0f / Menu.kMaxLevel * 10;
			int m = 150;
			result = (int)((m * l*l - 9 * l*l*l) * Menu.kFactor);
		}
		
		return result;
	}
	
	// gets the amount of XP total player would have at the START of a level
	// useful for calculating progress towards a new level
	public static int TotalExperienceAtLevel (int level)
	{
		int amount = 0;
		// Sums the costs of every level below the given one.
		for (int i = 1; i < level; i++)
			amount += ExperienceForCompletingLevel(i);

		return amount;
	}
	
	/// <summary>
	/// Fraction of the current level done: at 150 XP with the defaults, Level is 2, 100 XP came
	/// before it and it costs 118, giving about 0.42; at kMaxLevel it is 1.
	/// </summary>
	public static float Progress ()
	{
		int level = Level();
		if (level == Menu.kMaxLevel)
			return 1;
			
		int nextLevelXP = ExperienceForCompletingLevel(level);
		
		return 1.0f * (Experience() - TotalExperienceAtLevel(level)) / nextLevelXP;
	}
	
	/// <summary>
	/// Returns the first level whose cumulative cost exceeds the XP: 0 XP is level 1, and exactly
	/// 100 is level 2, since level 1's total of 100 is not greater.
	/// </summary>
	public static int Level ()
	{
		int xp = Experience();
		int remainingXP = 0;
		for (int i = 1; i <= Menu.kMaxLevel; i++)
		{
			remainingXP += ExperienceForCompletingLevel(i);
			
			if (remainingXP > xp) return i;
		}
		
		return Menu.kMaxLevel;
	}
	
	//======================    Unlocks
	
	public virtual void InitializePrizes ()
	{
		CheckUnlocks();
	}
	
	public virtual void CheckUnlocks ()
	{
		// Polls the server for unlock messages; a failed request is ignored, as no fail callback
		// is passed.
		StartCoroutine(Menu.CallScript(App.SystemName + "/checkUnlocks.php?tag=" + Settings.DeviceID, HandleUnlocks, null));
	}
	
	/// <summary>
	/// The first claim never contacts the server: it stores InitialPrize, waits 1.5 seconds, hands
	/// DataLoaded a success code and advances the tutorial. Later claims send the device ID with a
	/// check value of (n+2)(n+5)(n+1), n being the escaped ID's length; n = 10 gives 1980.
	/// </summary>
	public virtual IEnumerator ClaimPrizeHit ()
	{
		LoadingDark(Loc.L("Connecting to store"));
		
		if (Saver.Get("prizeString") == "")
		{
			Saver.Set("prizeString", InitialPrize);
			
			yield return new WaitForSeconds(1.5f);
			
			DataLoaded(new string[] { "1" });
			TutorialState++;
		}
		else
		{
			string DeviceID = WWW.EscapeURL(Settings.DeviceID);
			
			int vcode = (DeviceID.Length + 2) * (DeviceID.Length + 5) * ((DeviceID.Length + 1));
			
			StartCoroutine(CallScript(App.SystemName + "/claiming.php?tag=" + DeviceID + "&vcode=" + vcode, DataLoaded, RequestFailed));
		}
	}
	
	public virtual void RequestFailed ()
	{
		Hid("Loading");
	}
	
	/// <summary>
	/// Code 1 pays out the stored prize, draws the next one, records the next prize time one hour
	/// ahead, and saves; any other code only hides loading.
	/// </summary>
	public virtual void DataLoaded (string[] data)
	{
		Menu.Hid("Loading");
		
		int ResponseCode = int.Parse(data[0]);
		
		if (ResponseCode == 1)
		{
			int PrizeValue = Saver.GetInt("prizeString");
			
			if (PrizeValue > 0)
			{
				SendMessage("AddCurrency", PrizeValue);
				Flurry("ClaimPrize,Amount," + PrizeValue.ToString());
				
				Saver.Set("prizeString", UnityEngine.Random.Range(RandomPrizeMin, RandomRizeMax));
				
				SendMessage("PrizeClaimed");
				
				Saver.Set("NextPrize", DateTime.Now.AddSeconds(3600).ToString());
				
				Popup(Loc.L("PR_Claimed"), Loc.L("PR_ComeBack"));
				
				Saver.Save();
			}
			
		}
	}
	
	/// <summary>
	/// data is the reply split on ':'. Codes 1 or 2, of either sign, with at least three parts
	/// store data[1] as "code", which FriendsWasPressed later mails. Codes 6 to 8 with a value
	/// trigger another CheckUnlocks, so the server can deliver several in turn; only 6 adds
	/// currency.
	/// </summary>
	public static void HandleUnlocks (string[] data)
	{
		int SplitLength = data.Length;
		
		if (SplitLength < 1) return;
		
		int Code = int.Parse(data[0]);
		
		if (Mathf.Abs(Code) == 1 || Mathf.Abs(Code) == 2)
			if (SplitLength > 2)
				{
					Saver.Set("code", data[1]);
					
					return;
				}
			
		
		
		if (Code >= 6 && Code <= 8)
			if (SplitLength > 1)
			{
				int Value = int.Parse(data[1]);
				
				if (Code == 6)
					Menu.SendMessage("AddCurrency", Value);
				
				Menu.CheckUnlocks();
			}
	}
	
	//======================    Friends
	
	public virtual void EnteringFriendCode ()
	{
		// Friend codes are at most 6 letters and digits.
		StartCoroutine(Menu.KeyboardEntry(Get("FriendCodeText").guiText, 6, KeyboardLetNum));
	}
	
	public virtual void AddFriend ()
	{
		GUIText TheResponse = Get("FriendEnterBoxBody").guiText;
		string FriendCode = Get("FriendCodeText").guiText.text.ToUpper();
		
		if (FriendCode.Length != 6)
		{
			TheResponse.text = Loc.L("LengthWarning_1") + " 6 " + Loc.L("LengthWarning_2");
		}
		else
		{
			TheResponse.text = Loc.L("Adding") + "...";
			// FriendAdd is hidden during the request so it cannot be sent twice; both callbacks
			// show it again.
			Get("FriendAdd").gameObject.SetActive(false);
			
			// The request carries a verification value derived from the character codes of the friend code
			int Sum = 0;
			
			for (int i = 0; i < 6; i++)
			{
				Sum += FriendCode[i];
			}
			
			// "ABCDEF" sums to 405, so a 10-character device ID gives 36 + 408 x 410 + 1 = 167317.
			int verification = (Settings.DeviceID.Length + 2) * 3 + (Sum+3) * (Sum+5) + 1;
			
			StartCoroutine(CallScript(App.SystemName + "/friends.php?tag=" + WWW.EscapeURL(Settings.DeviceID) + "&code=" + FriendCode
			+ "&vcode=" + verification, FriendCompleted, FriendError));
		}
	}
	
	/// <summary>
	/// Codes 2 and 4 both show NoCode; any other code leaves the "Adding..." text in place.
	/// </summary>
	public virtual void FriendCompleted (string[] Message)
	{
		GUIText TheResponse = Get("FriendEnterBoxBody").guiText;
		
		string Code = Message[0];
		
		if (Code == "1")
		{
			TheResponse.text = Loc.L("Added");
			
			Score("friends");
			Saver.Save();
		}
		else
		if (Code == "2")
		{
			TheResponse.text = Loc.L("NoCode");
		}
		else
		if (Code == "3")
		{
			TheResponse.text = Loc.L("AlreadyFriends");
		}
		else
		if (Code == "4")
		{
			TheResponse.text = Loc.L("NoCode");
		}
		
		Get("FriendAdd").gameObject.SetActive(true);
	}
	
	public virtual void FriendError ()
	{
		GUIText TheResponse = Get("FriendEnterBoxBody").guiText;
		
		TheResponse.text = Loc.L("TryLater");
		
		Get("FriendAdd").gameObject.SetActive(true);
	}
	
	public virtual void FriendsWasPressed (string Name)
	{
		if (Name == "FriendCodeBox")
		{
			EnteringFriendCode();
		}
		else
		if (Name == "FriendAdd")
		{
			AddFriend();
		}
		else
		if (Name == "FriendEmailCode")
		{
			string Subject = Loc.L("FriendSubject");
			
			string Body = Loc.L("FriendBody_1") + " " + App.Name + ": " + Saver.Get("code") + "\n\n" + Loc.L("FriendLast") + "\n";
				Body += "iPhone, iPad, and iPodTouch: https://itunes.apple.com/app/id" + App.AppleID;
				
				if (App.AndroidBundleID != "")
					Body += "\nAndroid: http://play.google.com/store/apps/details?id=" + App.AndroidBundleID;
			
			Subject = WWW.EscapeURL(Subject);
			// EscapeURL writes spaces as '+', which a mail link would show literally, so they
			// become %20.
			Subject = Subject.Replace("+", "%20");
			
			Body = WWW.EscapeURL(Body);
			Body = Body.Replace("+", "%20");
			
			Application.OpenURL("mailto:" + "" + "?subject=" + Subject + "&body=" + Body);
		}
	}
	
	//======================    Match
	
	public virtual IEnumerator FindMatch (int Mode)
	{
		// Posts this player's stats and waits for a match, never shorter than a random 0.5 to 5
		// seconds and, once the minimum has passed, no longer than 20 seconds. An EXIT press ends
		// the wait silently; a good reply goes to StartMatch, anything else shows a failure popup.
		NextMode = Mode;
		IsFriendMatch = false;
		RematchData.Clear();
		
		GenerateRandom();
		
		LoadingExit(Loc.L("Finding match"));
		
		WWWForm Form = new WWWForm();
		
		Form.AddField("SystemName", App.SystemName);
		Form.AddField("DeviceID", Settings.DeviceID);
		Form.AddField("GameMode", NextMode.ToString());
		Form.AddField("OpponentDatabaseID", "0");
		Form.AddField("Advantage", Advantage);
		Form.AddField("Level", Level().ToString());
		Form.AddField("Wins", Saver.GetInt("totalWins"));
		Form.AddField("Losses", Saver.GetInt("totalLosses"));
		
		WWW Call = new WWW("http://games.example/System/" + App.SystemName + "/GameRetrieve.php", Form);
		
		float RandomWait = UnityEngine.Random.Range(0.5f,5f);
		
		bool Bailed = false;

		float Counter = 0;
		
		// && binds before ||: the loop runs while (reply pending and under 20 s) or (under the
		// random minimum).
		while (!Call.isDone && Counter < 20 || Counter < RandomWait)
		{
			if (SelectedButton == "EXIT")
			{
				Bailed = true;
				// 999 ends the loop on the next check.
				Counter = 999;
			}
			
			Counter += Time.deltaTime;
			yield return null;
		}
		
		Hid("Loading");
		
		if (Call.isDone && String.IsNullOrEmpty(Call.error) && !Bailed)
		{
			StartMatch(Call.text);
		}
		else
			if (!Bailed) Popup(Loc.L("MatchmakingFailed"), Loc.L("TryLater"));
		
		Call.Dispose();
	}
	
	public static void AppendMatchAction (string TheData)
	{
		MatchAction += TheData;
	}
	
	/// <summary>
	/// Only action strings longer than MinActionForReporting are uploaded; SendMessage runs
	/// MatchPrefixGenerate synchronously, so MatchPrefix is filled before the form is built.
	/// </summary>
	public static void ReportYourSimData ()
	{
		if (MatchAction.Length > Menu.MinActionForReporting)
		{
			Menu.SendMessage("MatchPrefixGenerate");
			
			WWWForm Form = new WWWForm();
			
			Form.AddField("SystemName", App.SystemName);
			Form.AddField("DeviceID", Settings.DeviceID);
			Form.AddField("Advantage", Advantage);
			Form.AddField("Level", Level().ToString());
			Form.AddField("GameMode", Mathf.Abs(GameMode).ToString());
			Form.AddField("PlayerName", WWW.EscapeURL(PlayerName));
			Form.AddField("RandomSeed", RandomSeed.ToString());
			Form.AddField("MatchPrefix", MatchPrefix);
			Form.AddField("MatchAction", MatchAction);

			WWW Call = new WWW("http://games.example/System/" + App.SystemName + "/GameReport.php", Form);
		}
	}
	
	/// <summary>
	/// The reply is split on ",,,,": part 0 is "mode,opponent ID,opponent name,game code", part 1
	/// extra stats split on ",,,", and a part 2, when present, the opponent's recorded actions,
	/// making this a simulated match seeded with the negated game code. Otherwise the match is
	/// live: the mode becomes the smaller of ours and the server's, both clamped to 1..999, and the
	/// seed the one of smaller magnitude.
	/// </summary>
	public virtual void StartMatch (string Message)
	{
		print(Message);
		MatchAction = "";
		
		string[] Messages = Regex.Split(Message, ",,,,");
				
		string[] MainStats = Messages[0].Split(',');
		
		int Mode = int.Parse(MainStats[0]);
		OpponentDatabaseID = int.Parse(MainStats[1]);
		if (GameMode == 0) OpponentName = WWW.UnEscapeURL(MainStats[2]);
		int GameCode = int.Parse(MainStats[3]);
		
		if (Messages.Length > 2)
		{
			IsSim = true;
			MatchActionOpp = Messages[2];
			NextMode = Mode;
			RandomSeed = GameCode * -1;
		}
		else
		{
			IsSim = false;
			
			NextMode = Mathf.Clamp(NextMode, 1, 999);
			
			if (Mathf.Clamp(Mode, 1, 999) < NextMode)
				NextMode = Mathf.Clamp(Mode, 1, 999);
			
			if (Mathf.Abs(GameCode) < Mathf.Abs(RandomSeed))
				RandomSeed = GameCode * -1;
		}
		
		string[] ExtraStats = Regex.Split(Messages[1], ",,,");
		
		// Extra stats are sent first, then BeginGame with the settled mode.
		SendMessage("MatchPrefixOpponent", new Array(ExtraStats));
		
		SendMessage("BeginGame", NextMode);
	}
	
	public virtual void OnApplicationPause (bool pause)
	{
	}
	
	/// <summary>
	/// Losing focus during an unfinished match counts as a loss and returns to the menu; regaining
	/// focus counts towards ResumeAd.
	/// </summary>
	public virtual void OnApplicationFocus (bool GainedFocus)
	{
		if (GainedFocus == false)
		{
			if (GameMode > 0 && !GameEnded)
				MultiplayerYouDisconnectedMidMatch();
		}
		else
      	{
      		ResumeAd();
      	}
	}
	
	public virtual void MultiplayerYouDisconnectedMidMatch ()
	{
		Saver.Set("totalLosses", Saver.GetInt("totalLosses") + 1);
		
		Popup(Loc.L("Disconnected"), Loc.L("YouDisconnected"));
		if (!IsSim) GameCenterYouDisconnected();
		StartCoroutine(Menu.LoadGame(0));
	}
	
	//======================    Rematch
	
	public virtual IEnumerator RematchProcessBegan ()
	{
		// Decides a simulated opponent's rematch; live matches skip all of it. When nothing is
		// queued, a new recorded opponent is requested at once so it loads during the random 0.5
		// to 6 second pause; then one time in five the opponent declines. Otherwise the next
		// queued record, or the fetched reply split on eight commas, is offered as the opponent's
		// request, and 6 to 25 seconds later the opponent gives up.
		RematchResponse = 0;
		WaitingForRematch = false;
		
		
		WWW Call = null;
		
		if (IsSim == true && RematchData.length == 0)
		{
			WWWForm Form = new WWWForm();
			
			Form.AddField("SystemName", App.SystemName);
			Form.AddField("DeviceID", Settings.DeviceID);
			Form.AddField("GameMode", NextMode.ToString());
			Form.AddField("OpponentDatabaseID", OpponentDatabaseID);
			Form.AddField("Advantage", Advantage);
			Form.AddField("Level", Level().ToString());
			Form.AddField("Wins", Saver.GetInt("totalWins"));
			Form.AddField("Losses", Saver.GetInt("totalLosses"));
			
			Call = new WWW("http://games.example/System/" + App.SystemName + "/GameRetrieve.php", Form);
		}
		
		float Counter = 0;
		
		float RandomWait = UnityEngine.Random.Range(0.5f,6f);
		float RandomQuitWait = UnityEngine.Random.Range(6f,25f);
		float WillRematch = UnityEngine.Random.Range(0f,1f);
		
		if (IsSim == true)
		{
			// Wait for a while
			while (Counter < RandomWait)
			{
				Counter += Time.deltaTime;
				yield return null;
			}
			
			// Opponent will never rematch
			if (WillRematch < 0.2f)
			{
				RematchDeniedByOpponent();
				// yield break ends the coroutine, so no request is offered and no later give-up
				// runs.
				yield break;
			}
			
			string CurrentData;
			
			if (RematchData.length > 0)
			{
				CurrentData = RematchData[0].ToString();
				RematchData.RemoveAt(0);
				StartCoroutine(RematchRequestedByOpponent(CurrentData));
			}
			else
			{
				// Pull sim data from DB
				while (!Call.isDone) yield return null;
				
				// Call is non-null here, because the same empty-queue condition created it.
				if (String.IsNullOrEmpty(Call.error))
				{
					if (Call.text == "")
						RematchDeniedByOpponent();
					else
					{
						RematchData = new Array(Regex.Split(Call.text, ",,,,,,,,"));
						CurrentData = RematchData[0].ToString();
						RematchData.RemoveAt(0);
						StartCoroutine(RematchRequestedByOpponent(CurrentData));
					}
				}
				else
				{
					RematchDeniedByOpponent();
				}
			}
			
			Counter = 0;
			while (Counter < RandomQuitWait)
			{
				Counter += Time.deltaTime;
				yield return null;
			}
			
			// The give-up sets RematchResponse to -1, which stops a waiting
			// RematchRequestedByOpponent from starting the match.
			if (IsSim == true)
				RematchDeniedByOpponent();
		}
	}
	
	/// <summary>
	/// Shows the opponent's request, then waits for the player to press rematch; the match starts
	/// only if the response is still 1 by then.
	/// </summary>
	public virtual IEnumerator RematchRequestedByOpponent (string Message)
	{
		RematchResponse = 1;
		
		Get("GameOverSpeech").guiText.text = Loc.L("GO_PlayAgain");
		
		while (!WaitingForRematch)
			yield return null;
		
		if (RematchResponse == 1)
			RematchStart(Message);
	}
	
	public virtual void RematchDeniedByOpponent ()
	{
		RematchResponse = -1;
		
		Get("GameOverSpeech").guiText.text = Loc.L("GO_GiveUp");
		Get("GameOverRematch").guiTexture.color = new Color(0.25f,0.25f,0.25f,0.5f);
		Get("GameOverRematchText").guiText.material.color = new Color(0.25f,0.25f,0.25f,0.5f);
	}
	
	public virtual void RematchStart (string Message)
	{
		HidRec("GameOver");
		
		if (IsSim == true)
			StartMatch(Message);
		else
			GameCenterMatchmakerFoundMatch();
	}
	
	public virtual IEnumerator RematchHideButton ()
	{
		// Waits one frame because CheckButtons calls ReleaseButton right after this press, which
		// would restore the button's colour.
		yield return null;
		
		Get("GameOverRematch").guiTexture.color = new Color(0.25f,0.25f,0.25f,0.5f);
		Get("GameOverRematchText").guiText.material.color = new Color(0.25f,0.25f,0.25f,0.5f);
	}
	
	public virtual void RematchWasPressed (string Name)
	{
		if (Name == "GameOverRematch")
		{
			if (!WaitingForRematch)
			{
				WaitingForRematch = true;
				
				StartCoroutine(RematchHideButton());
			}
		}
		else
		if (Name == "GameOverQuit")
		{
			HidRec("GameOver");
			StartCoroutine(LoadGame(0));
		}
	}
	
	//======================    GameCenter
	
	public static void InitializeGameCenter ()
	{
	}
	
	public static bool GameCenterAuthenticated ()
	{
		return false;
	}
	
	public static void GameCenterAuthenticate ()
	{
	}
	
	public static void GameCenterPlayerAuthenticated ()
	{
	}
	
	public static void GameCenterPlayerFailedToAuthenticate ()
	{
	}
	
	public static void GameCenterMatchmakerFoundMatch ()
	{
	}
	
	public virtual void GameCenterFoundMatchDelay ()
	{
	}
	
	public static string GameCenterGenerateSyncData ()
	{
		return null;
	}
	
	public static void GameCenterInviteRequestWasReceived ()
	{
	}
	
	public static void GameCenterInviteRequestWasSentOrReceived (string Message)
	{
	}
	
	public static void GameCenterYouDisconnected ()
	{
	}
	
	public static void GameCenterPlayerDisconnected ()
	{
	}
	
	public virtual void GameCenterYouDisconnectedDelay ()
	{
	}
	
	public static void GameCenterInviteFriend (int Mode)
	{
	}
	
	//======================    Scripts
	
	public virtual IEnumerator CallScript (string script, Action<string[]> returnFunction, Action failFunction)
	{
		// Requests the script from the backend, waits up to 16 seconds, then hands the reply split
		// on ':' to returnFunction, or calls failFunction on timeout or error; either callback may
		// be null.
		float counter = 0;
		
		WWW call = new WWW("http://games.example/System/" + script);
		
		Debug.Log(call.url);
		
		while (!call.isDone && counter < 16)
		{
			counter += Time.deltaTime;
			yield return null;
		}
		
		if (!call.isDone || !String.IsNullOrEmpty(call.error))
		{
			if (failFunction != null) failFunction();
		}
		else
		{
			string[] result = call.text.Split(':');
			
			if (returnFunction != null) returnFunction(result);
		}
		
		call.Dispose();
	}
	
	//======================    Keyboard
	
	public virtual IEnumerator KeyboardEntry (GUIText TargetText, int MaxLength, Func<string, string> CheckFunction)
	{
		// In the editor, typed characters are read until Return; each one is filtered by
		// CheckFunction and the text cut to MaxLength.
		if (Application.isEditor)
		{
			// A second entry started while one is open returns at once.
			if (EditorKeyboardOpen) yield break;
			EditorKeyboardOpen = true;
			
			while (!Input.GetKeyDown("return"))
			{
				foreach (char Letter in Input.inputString)
				{
					// Backspace arrives in Input.inputString as a character, so it removes one
					// instead of being appended.
					if (Input.GetKeyDown("backspace"))
					{
						if (TargetText.text.Length > 0)
							TargetText.text = TargetText.text.Substring(0, TargetText.text.Length - 1);
					}
					else
					{
						TargetText.text += Letter;
						TargetText.text = CheckFunction(TargetText.text);
						
						// A text of exactly MaxLength stays as it is; only longer ones are cut.
						if (TargetText.text.Length > MaxLength - 1) TargetText.text = TargetText.text.Substring(0, MaxLength);
					}
				}
				
				yield return null;
			}
			
			EditorKeyboardOpen = false;
		}
		else
		{
			// On a device the on-screen keyboard is opened; while it is open, its text is filtered
			// and cut whenever it changes and mirrored into TargetText every frame.
			TouchScreenKeyboard.hideInput = false;
			Keyboard = TouchScreenKeyboard.Open(TargetText.text, TouchScreenKeyboardType.Default, false);
			
			string LastText = null;
			
			while (!Keyboard.done && !Keyboard.wasCanceled)
			{
				if (Keyboard.text != LastText)
				{
					Keyboard.text = CheckFunction(Keyboard.text);
					
					if (Keyboard.text.Length > MaxLength - 1) Keyboard.text = Keyboard.text.Substring(0, MaxLength);
				}
				
				TargetText.text = Keyboard.text;
				
				LastText = Keyboard.text;
				
				yield return null;
			}
		}
	}
	
	/// <summary>
	/// Keeps ASCII letters and digits only.
	/// </summary>
	public virtual string KeyboardLetNum (string TheText)
	{
		return Regex.Replace(TheText, "[^a-zA-Z0-9]", String.Empty);
	}
	
	/// <summary>
	/// Keeps ASCII letters, digits and spaces.
	/// </summary>
	public virtual string KeyboardLetNumSpace (string TheText)
	{
		return Regex.Replace(TheText, "[^a-zA-Z0-9 ]", String.Empty);
	}
	
	public virtual string KeyboardLetNumUnd (string TheText)
	{
		// Keeps word characters (letters of any script, digits, underscore) and dots.
		return Regex.Replace(TheText, "[^\\w\\._]", String.Empty);
	}
	
	/// <summary>
	/// With enough currency, asks for confirmation and starts UnlockResponse; otherwise offers the
	/// store through the UnlockNotEnough popup.
	/// </summary>
	public static void UnlockTry (string Instance)
	{
		if (Saver.GetInt("Currency") >= UnlockValue(Instance))
		{
			Menu.Popup2(Loc.L("Unlock"), Loc.L("UnlockSure"), Instance);
			Menu.StartCoroutine("UnlockResponse", Instance);
		}
		else Menu.Popup2(Loc.L("NotEnough"), Loc.L("GetMoreNow"), "UnlockNotEnough");
	}
	
	public virtual IEnumerator UnlockResponse (string Instance)
	{
		// Skips the frame of the press that opened the popup, whose name is still in
		// SelectedButton, then waits for the next press; only PopupTwo1 unlocks and charges, and
		// any other press ends the coroutine.
		yield return null;
		
		while (SelectedButton == "") yield return null;
		
		if (SelectedButton == "PopupTwo1")
		{
			Saver.Set("Unlocked" + Instance, true);
			SendMessage("AddCurrency", -UnlockValue(Instance));
			SendMessage("UnlockCompleted", Instance);
		}
	}
	
	public static bool Unlocked(string Instance)
	{
		return (UnlockCheckIfExists(Instance) && Saver.GetBoolean("Unlocked" + Instance));
	}
	
	// returns 0 if name doesn't exist or if it's free
	public static int UnlockValue (string Instance)
	{
		if (UnlockCheckIfExists(Instance))
		{
			foreach (UnlockClass Check in App.Unlocks)
			{
				if (Instance == Check.Name)
				{
					return Check.Value;
				}
			}
		}
		
		return 0;
	}
	
	public static bool UnlockCheckIfExists (string Instance)
	{
		bool Result = false;
		
		foreach (UnlockClass Check in App.Unlocks)
			if (Instance == Check.Name)
			{
				Result = true;
				break;
			}
		
		// Unknown names log an error on every check, including checks made through Unlocked and
		// UnlockValue.
		if (!Result)
		{
			Debug.LogError(Instance + " does not exist in the App.Unlocks register");
			return false;
		}
		else
			return true;
	}
	
	/// <summary>
	/// Asks the components to refresh FlurryStats, then logs Data followed by a comma and those
	/// stats; any exception from the bridge call is ignored.
	/// </summary>
	public static void Flurry (string Data)
	{
		// SendMessage runs FlurryStatsGenerate synchronously, so the stats are current for this
		// call.
		Menu.SendMessage("FlurryStatsGenerate");
		
		if (FlurryStats != "") FlurryStats = "," + FlurryStats;
		
		try
		{
			Bridge.FlurryLog(Data + FlurryStats);
		}
		catch (Exception)
		{
			
		}
	}
}
