// Stand-in for the engine's player loop: what a host (the Unity player on a device) does each frame.
// The start and the tests call it: Frame runs one frame, Run the frames of some seconds.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Host
	{
		internal static List<Coroutine> Coroutines = new List<Coroutine>();
		private static HashSet<MonoBehaviour> Started = new HashSet<MonoBehaviour>();
		private static Stopwatch Clock = Stopwatch.StartNew();
		private static double LastFrame;
		
		// The touches of the coming frame, and the on-screen keyboard last opened
		public static List<Touch> Touches = new List<Touch>();
		public static TouchScreenKeyboard Keyboard;
		
		internal static MethodInfo Method (object Target, string Name, int Arguments)
		{
			return Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(Found => Found.Name == Name && Found.GetParameters().Length <= Arguments)
				.OrderByDescending(Found => Found.GetParameters().Length).FirstOrDefault();
		}
		
		// Calls the method by name, whatever its access, as the engine does; an exception is logged
		internal static bool Call (object Target, string Name, params object[] Arguments)
		{
			MethodInfo Found = Method(Target, Name, Arguments.Length);
			if (Found == null) return false;
			
			try
			{
				object Result = Found.Invoke(Target, Arguments.Take(Found.GetParameters().Length).ToArray());
				if (Result is System.Collections.IEnumerator) ((MonoBehaviour)Target).StartCoroutine((System.Collections.IEnumerator)Result);
			}
			catch (TargetInvocationException Error)
			{
				Debug.LogError(Error.InnerException);
			}
			
			return true;
		}
		
		private static List<MonoBehaviour> Behaviours ()
		{
			return GameObject.All.SelectMany(Found => Found.Components.OfType<MonoBehaviour>()).ToList();
		}
		
		public static void Frame ()
		{
			while (Clock.Elapsed.TotalSeconds < LastFrame + 1.0 / 60) Thread.Sleep(1);
			
			double Now = Clock.Elapsed.TotalSeconds;
			Time.deltaTime = (float)(Now - LastFrame);
			Time.time += Time.deltaTime;
			Time.frameCount += 1;
			LastFrame = Now;
			
			foreach (MonoBehaviour Behaviour in Behaviours())
				if (Behaviour.gameObject.activeInHierarchy && Started.Add(Behaviour)) Call(Behaviour, "Start");
			
			foreach (MonoBehaviour Behaviour in Behaviours())
				if (Behaviour.gameObject.activeInHierarchy && Behaviour.enabled) Call(Behaviour, "Update");
			
			foreach (Coroutine Running in Coroutines.ToList())
				if (!Running.Done && Running.LastFrame < Time.frameCount && Running.Ready) Running.Step();
			
			Coroutines.RemoveAll(Running => Running.Done);
			Touches.Clear();
		}
		
		public static void Run (float Seconds)
		{
			float End = Time.time + Seconds;
			while (Time.time < End) Frame();
		}
		
		public static void Focus (bool GainedFocus)
		{
			foreach (MonoBehaviour Behaviour in Behaviours())
				Call(Behaviour, "OnApplicationFocus", GainedFocus);
		}
		
		// A new scene: no objects, no coroutines, no touches
		public static void Reset ()
		{
			GameObject.All.Clear();
			Coroutines.Clear();
			Started.Clear();
			Touches.Clear();
			Keyboard = null;
			LastFrame = Clock.Elapsed.TotalSeconds;
		}
	}
}
