// The example plays the host's part that Unity would play: it builds the scene's GUI objects that Menus
// looks up by name (engine scenes are not written), puts Menus and Game on one GameObject, and runs the frames
// on typed commands. See the README for the commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Scene
{
	/// <summary>
	/// Every GUITexture made by Button, plus the two MORE images, in the order made. Button takes
	/// its grid cell from the count, and Show prints an object as a button only if it is in this
	/// list.
	/// </summary>
	public static List<GameObject> Buttons = new List<GameObject>();
	
	public static void Load ()
	{
		Host.Reset();
		// Cleared so that a second Load numbers the cells from zero again; without this, a
		// reloaded scene's buttons would be placed further down the grid.
		Buttons.Clear();
		
		Transform Gui = new GameObject("GUI").transform;
		
		Transform Menu = Group("Menu 0,0", Gui, true);
		Text("Title", Menu, App.Name);
		Transform Scroll = Image("MoreScroll S,H,-0.5", Menu, -480, -320, 960, 120, 0).transform;
		for (int i = 0; i < 2; i++)
		{
			// MORE0 sits at the scroll's left end and MORE1 at its right end. They join Buttons
			// first, so the first Button call gets cell 2.
			GUITexture More = Image("MORE" + i + " B 'MORE'", Scroll, i == 0 ? -460 : 360, -310, 100, 100, 1);
			Buttons.Add(More.gameObject);
			Text("MORE" + i + "Text", More.transform, "Coming soon", false);
		}
		
		Transform Loading = Group("Loading 0,0", Gui);
		// Transform.position adds a parent's local position to its children's. Everything under
		// Loading therefore sits 10 further forward, and everything under Popup 5.
		Loading.localPosition = new Vector3(0, 0, 10);
		Image("DARK", Loading, 0, 0, 1, 1, 0);
		Image("LoadingWheel 'Panel'", Loading, -40, -40, 80, 80, 1);
		Text("LoadingText", Loading);
		// Popup also makes a button from EXIT, so two objects share that name, and Find returns
		// the active one.
		Button("EXIT", Loading);
		
		Transform Popup = Group("Popup 0,0", Gui);
		Popup.localPosition = new Vector3(0, 0, 5);
		Image("PopupImage 'Panel'", Popup, -300, -200, 600, 400, 0);
		Text("PopupHeadText", Popup);
		Text("PopupText", Popup);
		Group("PopupZero", Popup);
		Button("Popup1", Group("PopupOne", Popup), "\"OK\"");
		Transform PopupTwo = Group("PopupTwo", Popup);
		Button("PopupTwo1", PopupTwo, "\"Yes\"");
		Button("PopupTwo2", PopupTwo, "\"No\"");
		Transform PopupShare = Group("PopupShare", Popup);
		Button("PopupShareFacebook", PopupShare);
		Button("PopupShareTwitter", PopupShare);
		Button("EXIT", Popup, null, 1); // a tap beside the popup's buttons closes it
		
		Transform Leaderboards = Group("Leaderboards 0,0", Gui);
		foreach (string Name in new[] { "LeftNum", "LeftName", "LeftScore", "RightNum", "RightName", "RightScore", "Title" })
			Text("Leaderboards" + Name, Leaderboards);
		Text("LeaderboardsError", Leaderboards, "\"Error\"");
		Button("LeaderboardsExit", Leaderboards);
		Button("LeaderboardsArrowLeft", Leaderboards);
		Button("LeaderboardsArrowRight", Leaderboards);
		
		Transform Banner = Group("AchievementsBanner 0,1", Gui);
		Image("AchievementsBannerImage 'Panel'", Banner, -200, 260, 400, 60, 0);
		Text("AchievementsBannerText", Banner);
		
		Transform Login = Group("Login 0,0", Gui);
		Text("LoginName", Login);
		Text("LoginError", Login);
		Button("LoginNameBox", Login);
		Button("LoginSubmit", Login, "\"OK\"");
		
		Transform Friends = Group("Friends 0,0", Gui);
		Text("FriendCodeText", Friends);
		Text("FriendEnterBoxBody", Friends);
		Button("FriendCodeBox", Friends);
		Button("FriendAdd", Friends);
		Button("FriendEmailCode", Friends);
		
		Transform GameOver = Group("GameOver 0,0", Gui);
		Text("GameOverSpeech", GameOver);
		Button("GameOverRematch", GameOver, "Rematch");
		Button("GameOverQuit", GameOver);
		
		Text("StoreTitle", Group("Store 0,0", Gui), "Store");
		
		// Menus is added before Game, so any Awake of Menus has already run inside AddComponent
		// when Game is added.
		GameObject Main = new GameObject("Main");
		Main.AddComponent<Menus>();
		Main.AddComponent<Game>();
	}
	
	private static Transform Group (string Name, Transform Parent, bool Active = false)
	{
		GameObject Made = new GameObject(Name);
		Made.transform.parent = Parent;
		// Groups start inactive unless asked, and activeInHierarchy follows the parent chain, so
		// active images and texts inside a hidden group stay hidden until the group is shown.
		Made.SetActive(Active);
		return Made.transform;
	}
	
	private static GUITexture Image (string Name, Transform Parent, float X, float Y, float Width, float Height, float Z)
	{
		GUITexture Made = Group(Name, Parent, true).gameObject.AddComponent<GUITexture>();
		// Drag reads the inset as pixels from the screen's centre, so x runs from -480 to 480 and
		// y from -320 to 320 on the 960 by 640 screen.
		Made.pixelInset = new Rect(X, Y, Width, Height);
		Made.transform.localPosition = new Vector3(0, 0, Z);
		return Made;
	}
	
	// Each button in a place of its own, in front of the scroll
	private static void Button (string Name, Transform Parent, string Label = null, float Z = 2)
	{
		int Cell = Buttons.Count;
		// Eight cells to a row, 118 pixels apart from x -470, with rows 60 pixels apart going down
		// from y 250. Cell 2 is at (-234, 250) and cell 9 at (-352, 190).
		GUITexture Made = Image(Name + " B 'Button'", Parent, -470 + Cell % 8 * 118, 250 - Cell / 8 * 60, 110, 50, Z);
		Buttons.Add(Made.gameObject);
		
		if (Label != null) Text(Name + "Text", Made.transform, Label);
	}
	
	private static void Text (string Name, Transform Parent, string Words = "", bool Active = true)
	{
		Group(Name, Parent, Active).gameObject.AddComponent<GUIText>().text = Words;
	}
	
	public static GameObject Find (string Name)
	{
		// Unlike GameObject.Find, this also returns inactive objects, preferring an active one.
		// The sort is stable, so among equals the first made wins. No match gives null, which
		// makes Drag throw and Command print an error.
		return GameObject.All.Where(Found => Found.name == Name).OrderByDescending(Found => Found.activeInHierarchy).FirstOrDefault();
	}
	
	private static Touch Finger (TouchPhase Phase, Vector2 Position, Vector2 Delta)
	{
		return new Touch { fingerId = 1, phase = Phase, position = Position, deltaPosition = Delta };
	}
	
	// A finger touches the centre of the object, moves by Delta over a few frames, and lifts
	public static void Drag (string Name, Vector2 Delta, int Steps)
	{
		Rect Inset = Find(Name).guiTexture.pixelInset;
		// The inset's centre in screen pixels: an inset of (-234, 250, 110, 50) gives 480 - 234 +
		// 55 = 301 and 320 + 250 + 25 = 595.
		Vector2 Position = new Vector2(Screen.width / 2 + Inset.x + Inset.width / 2, Screen.height / 2 + Inset.y + Inset.height / 2);
		// Max keeps a tap's zero steps from dividing by zero; its step is never used, because the
		// loop does not run.
		Vector2 Step = new Vector2(Delta.x / Math.Max(Steps, 1), Delta.y / Math.Max(Steps, 1));
		
		Host.Touches.Add(Finger(TouchPhase.Began, Position, new Vector2()));
		Host.Frame();
		
		for (int i = 0; i < Steps; i++)
		{
			Position += Step;
			Host.Touches.Add(Finger(TouchPhase.Moved, Position, Step));
			Host.Frame();
		}
		
		Host.Touches.Add(Finger(TouchPhase.Ended, Position, new Vector2()));
		Host.Frame();
	}
	
	public static void Type (string Text)
	{
		// The game sees the new text for one frame while the keyboard is still active, then sees
		// it done on the next.
		Host.Keyboard.text = Text;
		Host.Frame();
		Host.Keyboard.done = true;
		Host.Frame();
	}
	
	// Menus's public method, static or on Menus.Menu, with the arguments converted to its parameters' types
	public static object Call (string Name, params string[] Arguments)
	{
		// The first public method of Menus with this name and number of parameters is taken; if
		// there is none, First throws and Command prints the error.
		MethodInfo Method = typeof(Menus).GetMethods().First(Found => Found.Name == Name && Found.GetParameters().Length == Arguments.Length);
		// Primitive and string parameters are parsed in the invariant culture, so call LoadGame 0
		// passes 0 as the parameter's type. Any other parameter names a static field of Menus,
		// whose value is passed.
		object[] Values = Method.GetParameters().Select((Parameter, i) => Parameter.ParameterType.IsPrimitive || Parameter.ParameterType == typeof(string)
			? Convert.ChangeType(Arguments[i], Parameter.ParameterType, CultureInfo.InvariantCulture)
			: typeof(Menus).GetField(Arguments[i]).GetValue(null)).ToArray();
		
		object Result = Method.Invoke(Method.IsStatic ? null : Menus.Menu, Values);
		// An IEnumerator result is run as a coroutine on Menus.Menu, so calling a coroutine method
		// starts it rather than only creating it.
		if (Result is IEnumerator) Menus.Menu.StartCoroutine((IEnumerator)Result);
		return Result;
	}
	
	// What the screen shows: each active text, and each active button by name
	public static string Show ()
	{
		StringBuilder Shown = new StringBuilder();
		
		foreach (GameObject Found in GameObject.All.Where(Found => Found.activeInHierarchy))
		{
			// Line breaks become " | " so that each text prints on one output line, in the order
			// GameObject.All holds the objects.
			if (Found.guiText) Shown.AppendLine(Found.name + ": " + Found.guiText.text.Replace("\n", " | "));
			if (Buttons.Contains(Found)) Shown.AppendLine("[" + Found.name + "]");
		}
		
		return Shown.ToString();
	}
	
	public static void Command (string Line)
	{
		// Quoted words stay whole and lose their quotes. drag "MoreScroll S,H,-0.5" -200 0 gives
		// four words and moves -40 pixels a frame over five frames.
		string[] Words = Regex.Matches(Line, "\"[^\"]*\"|\\S+").Select(Word => Word.Value.Trim('"')).ToArray();
		if (Words.Length == 0) return;
		
		try
		{
			switch (Words[0])
			{
				// A tap is a drag with no movement: only the Began and Ended frames.
				case "tap": Drag(Words[1], new Vector2(), 0); break;
				case "drag": Drag(Words[1], new Vector2(float.Parse(Words[2], CultureInfo.InvariantCulture), float.Parse(Words[3], CultureInfo.InvariantCulture)), 5); break;
				// The text is cut from the raw line after type and one space, so its spaces and
				// quotes are kept as typed.
				case "type": Type(Line.Substring(Line.IndexOf("type") + 5)); break;
				case "call": Call(Words[1], Words.Skip(2).ToArray()); break;
				case "wait": Host.Run(float.Parse(Words[1], CultureInfo.InvariantCulture)); break;
				case "show": Console.Write(Show()); break;
				case "focus": Host.Focus(Words[1] == "on"); break;
				default: Console.WriteLine("Unknown command: " + Words[0]); break;
			}
		}
		catch (Exception Error)
		{
			// Method.Invoke wraps an exception from the called method in a
			// TargetInvocationException, so the inner exception's message is the one printed.
			Console.WriteLine("Error: " + (Error.InnerException ?? Error).Message);
		}
	}
}
