// Stand-in for the Unity engine (UnityEngine): values, screen, time, input, saved preferences, resources,
// GUI elements and audio, with only the members that the game calls. Nothing is drawn and no sound is played.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		
		public Vector2 (float X, float Y) { x = X; y = Y; }
		
		public static Vector2 operator + (Vector2 A, Vector2 B) { return new Vector2(A.x + B.x, A.y + B.y); }
		public static Vector2 operator - (Vector2 A, Vector2 B) { return new Vector2(A.x - B.x, A.y - B.y); }
		/// <summary>
		/// Compares each component exactly, whereas Unity counts vectors within a small tolerance
		/// as equal.
		/// </summary>
		public static bool operator == (Vector2 A, Vector2 B) { return A.x == B.x && A.y == B.y; }
		public static bool operator != (Vector2 A, Vector2 B) { return !(A == B); }
		public static implicit operator Vector2 (Vector3 V) { return new Vector2(V.x, V.y); }
		public override bool Equals (object Other) { return Other is Vector2 && this == (Vector2)Other; }
		public override int GetHashCode () { return x.GetHashCode() ^ y.GetHashCode(); }
	}
	
	public struct Vector3
	{
		public float x, y, z;
		
		public Vector3 (float X, float Y, float Z) { x = X; y = Y; z = Z; }
		
		public static Vector3 operator + (Vector3 A, Vector3 B) { return new Vector3(A.x + B.x, A.y + B.y, A.z + B.z); }
		public static Vector3 operator - (Vector3 A, Vector3 B) { return new Vector3(A.x - B.x, A.y - B.y, A.z - B.z); }
	}
	
	public struct Color
	{
		public float r, g, b, a;
		
		public Color (float R, float G, float B, float A) { r = R; g = G; b = B; a = A; }
		
		public static Color black { get { return new Color(0, 0, 0, 1); } }
	}
	
	public struct Rect
	{
		public float x, y, width, height;
		
		public Rect (float X, float Y, float Width, float Height) { x = X; y = Y; width = Width; height = Height; }
	}
	
	public static class Mathf
	{
		public static float Clamp (float Value, float Min, float Max) { return Math.Min(Math.Max(Value, Min), Max); }
		public static int Clamp (int Value, int Min, int Max) { return Math.Min(Math.Max(Value, Min), Max); }
		public static float Abs (float Value) { return Math.Abs(Value); }
		public static int Abs (int Value) { return Math.Abs(Value); }
		public static float Sin (float Value) { return (float)Math.Sin(Value); }
	}
	
	public static class Random
	{
		private static System.Random Generator = new System.Random();
		
		public static void InitState (int Seed) { Generator = new System.Random(Seed); }
		
		// The upper bound is left out for whole numbers and taken in for floats, as in Unity
		public static int Range (int Min, int Max) { return Min < Max ? Generator.Next(Min, Max) : Min; }
		public static float Range (float Min, float Max) { return Min + (float)Generator.NextDouble() * (Max - Min); }
	}
	
	public static class Screen
	{
		/// <summary>
		/// The screen is always 960 by 640 at 326 dpi, whereas Unity reports the device's own
		/// values.
		/// </summary>
		public static int width { get { return 960; } }
		public static int height { get { return 640; } }
		public static float dpi { get { return 326; } }
	}
	
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}
	
	public static class Debug
	{
		public static void Log (object Message) { Console.WriteLine(Message); }
		public static void LogError (object Message) { Console.WriteLine("Error: " + Message); }
	}
	
	public enum SystemLanguage { English }
	
	public static class Application
	{
		/// <summary>
		/// Always false and always English whatever the machine, unlike Unity, which reports the
		/// real editor state and language.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		
		public static void OpenURL (string Url) { Console.WriteLine("OpenURL: " + Url); }
	}
	
	public static class SystemInfo
	{
		// One device a working folder
		public static string deviceUniqueIdentifier
		{
			get { return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Directory.GetCurrentDirectory()))).ToLower(); }
		}
	}
	
	// Kept as lines of key, tab, value in a plain text file in the working folder
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> Values;
		private static string FilePath;
		
		private static Dictionary<string, string> Load ()
		{
			string Current = Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs.txt");
			
			if (Current != FilePath)
			{
				FilePath = Current;
				Values = File.Exists(FilePath) ? File.ReadAllLines(FilePath).Select(Line => Line.Split('\t', 2))
					.ToDictionary(Pair => Pair[0], Pair => Pair[1]) : new Dictionary<string, string>();
			}
			
			return Values;
		}
		
		/// <summary>
		/// Values stay in memory until Save; Unity also writes them when the application quits.
		/// </summary>
		public static void SetString (string Key, string Value) { Load()[Key] = Value; }
		public static string GetString (string Key, string DefaultValue = "") { return Load().TryGetValue(Key, out string Value) ? Value : DefaultValue; }
		public static void DeleteAll () { Load().Clear(); }
		
		public static void Save ()
		{
			Dictionary<string, string> Current = Load();
			File.WriteAllLines(FilePath, Current.Select(Pair => Pair.Key + "\t" + Pair.Value));
		}
	}
	
	public static class Resources
	{
		// From the Resources folder beside the program: .txt gives a TextAsset, .png a Texture2D
		public static Object Load (string ResourcePath)
		{
			string Found = Path.Combine(AppContext.BaseDirectory, "Resources", ResourcePath);
			string Name = Path.GetFileName(ResourcePath);
			
			if (File.Exists(Found + ".txt")) return new TextAsset { name = Name, text = File.ReadAllText(Found + ".txt") };
			// An image becomes a blank 1 by 1 texture, not one of its own size and pixels as in
			// Unity.
			if (File.Exists(Found + ".png")) return new Texture2D(1, 1) { name = Name };
			return null;
		}
	}
	
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	
	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}
	
	// The touches are those that the host gives for the frame; the mouse and the keys stay idle on a device
	public static class Input
	{
		public static int touchCount { get { return Host.Touches.Count; } }
		public static Vector3 mousePosition { get { return new Vector3(); } }
		public static string inputString { get { return ""; } }
		
		public static Touch GetTouch (int Index) { return Host.Touches[Index]; }
		public static bool GetMouseButton (int Button) { return false; }
		public static bool GetMouseButtonDown (int Button) { return false; }
		public static bool GetMouseButtonUp (int Button) { return false; }
		public static bool GetKeyDown (string Key) { return false; }
	}
	
	public enum TouchScreenKeyboardType { Default }
	
	// Open while the host has not closed it; the host types into text
	public class TouchScreenKeyboard
	{
		public static bool hideInput;
		
		public string text;
		public bool done;
		public bool wasCanceled;
		public bool active { get { return !done && !wasCanceled; } }
		
		/// <summary>
		/// Type and Autocorrection are ignored, and no keyboard is shown.
		/// </summary>
		public static TouchScreenKeyboard Open (string Text, TouchScreenKeyboardType Type, bool Autocorrection)
		{
			Host.Keyboard = new TouchScreenKeyboard { text = Text };
			return Host.Keyboard;
		}
	}
	
	public class Texture : Object
	{
	}
	
	public enum TextureFormat { ARGB32 }
	
	public class Texture2D : Texture
	{
		private Color[] Pixels;
		private int Width;
		
		public Texture2D (int TheWidth, int TheHeight, TextureFormat Format = TextureFormat.ARGB32, bool MipMap = false)
		{
			Width = TheWidth;
			Pixels = new Color[TheWidth * TheHeight];
		}
		
		public void SetPixel (int X, int Y, Color Pixel) { Pixels[Y * Width + X] = Pixel; }
		
		// Uploads to the graphics card in Unity; there is none here
		public void Apply () { }
	}
	
	public class TextAsset : Object
	{
		public string text;
	}
	
	public class Material : Object
	{
		public Color color = new Color(1, 1, 1, 1);
		public Texture mainTexture;
	}
	
	public class GUIElement : Behaviour
	{
	}
	
	public class GUITexture : GUIElement
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Texture texture;
		public Rect pixelInset;
	}
	
	public class GUIText : GUIElement
	{
		public string text = "";
		public int fontSize;
		public Vector2 pixelOffset;
		public Material material = new Material();
	}
	
	public class AudioClip : Object
	{
	}
	
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool isPlaying { get; private set; }
		
		/// <summary>
		/// isPlaying stays true until Stop; in Unity it turns false when the clip ends.
		/// </summary>
		public void Play () { isPlaying = true; }
		public void Stop () { isPlaying = false; }
	}
}
