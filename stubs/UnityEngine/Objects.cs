// Stand-in for the Unity engine (UnityEngine): the scene's objects, components, messages and coroutines,
// with only the members that the game calls. Host.cs runs them frame by frame as the engine would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	
	public class Object
	{
		private string Name = "";
		
		public virtual string name { get { return Name; } set { Name = value; } }
		
		/// <summary>
		/// Only a null reference gives false here; Unity also gives false for a destroyed object.
		/// </summary>
		public static implicit operator bool (Object Target)
		{
			return !ReferenceEquals(Target, null);
		}
	}
	
	public class GameObject : Object
	{
		// Every object of the scene, in the order made
		public static List<GameObject> All = new List<GameObject>();
		
		public int layer;
		private bool Active = true;
		private Transform TheTransform;
		internal List<Component> Components = new List<Component>();
		
		public GameObject (string Name)
		{
			name = Name;
			TheTransform = (Transform)AddComponent(typeof(Transform));
			All.Add(this);
		}
		
		public Transform transform { get { return TheTransform; } }
		public bool activeSelf { get { return Active; } }
		public bool activeInHierarchy { get { return Active && (!transform.parent || transform.parent.gameObject.activeInHierarchy); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		
		public void SetActive (bool Value)
		{
			Active = Value;
		}
		
		public static GameObject Find (string Name)
		{
			return All.Find(Found => Found.name == Name && Found.activeInHierarchy);
		}
		
		// As Unity does: the serialized arrays are never null, and Awake runs at once
		public Component AddComponent (Type ComponentType)
		{
			Component Added = (Component)Activator.CreateInstance(ComponentType);
			Added.Owner = this;
			Components.Add(Added);
			
			foreach (FieldInfo Field in ComponentType.GetFields())
				if (Field.FieldType.IsArray && Field.GetValue(Added) == null)
					Field.SetValue(Added, System.Array.CreateInstance(Field.FieldType.GetElementType(), 0));
			
			// Awake runs here even on an inactive object, whereas Unity waits until the object is
			// first activated.
			Host.Call(Added, "Awake");
			return Added;
		}
		
		public Component AddComponent (string TypeName)
		{
			return AddComponent(AppDomain.CurrentDomain.GetAssemblies().SelectMany(Assembly => Assembly.GetTypes())
				.First(Found => Found.Name == TypeName && typeof(Component).IsAssignableFrom(Found)));
		}
		
		public T AddComponent<T> () where T : Component
		{
			return (T)AddComponent(typeof(T));
		}
		
		public Component GetComponent (Type ComponentType)
		{
			return Components.Find(ComponentType.IsInstanceOfType);
		}
		
		public T GetComponent<T> () where T : Component
		{
			return (T)GetComponent(typeof(T));
		}
		
		public void SendMessage (string MethodName, object Value = null, SendMessageOptions Options = SendMessageOptions.RequireReceiver)
		{
			object[] Arguments = Value == null ? new object[0] : new object[] { Value };
			bool Received = false;
			
			foreach (MonoBehaviour Receiver in Components.OfType<MonoBehaviour>().ToList())
				Received |= Host.Call(Receiver, MethodName, Arguments);
			
			if (!Received && Options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + MethodName + " has no receiver!");
		}
	}
	
	public class Component : Object
	{
		internal GameObject Owner;
		
		public GameObject gameObject { get { return Owner; } }
		public Transform transform { get { return Owner.transform; } }
		public override string name { get { return Owner.name; } set { Owner.name = value; } }
		public GUITexture guiTexture { get { return Owner.guiTexture; } }
		public GUIText guiText { get { return Owner.guiText; } }
		
		public Component GetComponent (Type ComponentType) { return Owner.GetComponent(ComponentType); }
		public T GetComponent<T> () where T : Component { return Owner.GetComponent<T>(); }
		
		public void SendMessage (string MethodName) { Owner.SendMessage(MethodName); }
		public void SendMessage (string MethodName, object Value) { Owner.SendMessage(MethodName, Value); }
		public void SendMessage (string MethodName, SendMessageOptions Options) { Owner.SendMessage(MethodName, null, Options); }
	}
	
	public class Transform : Component, IEnumerable
	{
		private Transform Parent;
		private List<Transform> Children = new List<Transform>();
		
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
		public int childCount { get { return Children.Count; } }
		
		public Transform parent
		{
			get { return Parent; }
			set
			{
				// The local position is kept, so the world position moves with the new parent;
				// Unity's parent setter keeps the world position instead.
				if (Parent) Parent.Children.Remove(this);
				Parent = value;
				if (Parent) Parent.Children.Add(this);
			}
		}
		
		public Vector3 position
		{
			// Only the parents' positions are added; Unity also applies their rotation and scale.
			get { return Parent ? Parent.position + localPosition : localPosition; }
			set { localPosition = Parent ? value - Parent.position : value; }
		}
		
		public Transform Find (string Name)
		{
			// Only a direct child with exactly this name matches; Unity also accepts a path with
			// slashes.
			return Children.Find(Child => Child.name == Name);
		}
		
		public IEnumerator GetEnumerator ()
		{
			return Children.ToList().GetEnumerator();
		}
	}
	
	public class Behaviour : Component
	{
		public bool enabled = true;
	}
	
	public class YieldInstruction
	{
	}
	
	public class WaitForSeconds : YieldInstruction
	{
		internal float Seconds;
		
		public WaitForSeconds (float TheSeconds)
		{
			Seconds = TheSeconds;
		}
	}
	
	// A running coroutine: the first step at once, then once a frame when what it waits for has come
	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour Owner;
		internal string Name;
		internal IEnumerator Routine;
		internal bool Done;
		internal int LastFrame;
		private object Waiting;
		private float ResumeTime;
		
		internal bool Ready
		{
			get
			{
				if (Waiting is WaitForSeconds) return Time.time >= ResumeTime;
				if (Waiting is Coroutine) return ((Coroutine)Waiting).Done;
				return true;
			}
		}
		
		internal void Step ()
		{
			LastFrame = Time.frameCount;
			
			try
			{
				Done = !Routine.MoveNext();
			}
			catch (Exception Error)
			{
				Debug.LogError(Error);
				Done = true;
			}
			
			if (Done) return;
			
			Waiting = Routine.Current;
			if (Waiting is WaitForSeconds) ResumeTime = Time.time + ((WaitForSeconds)Waiting).Seconds;
		}
	}
	
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine (IEnumerator Routine)
		{
			return Start(Routine, null);
		}
		
		public Coroutine StartCoroutine (string MethodName, object Value = null)
		{
			MethodInfo Method = Host.Method(this, MethodName, Value == null ? 0 : 1);
			return Start((IEnumerator)Method.Invoke(this, Value == null ? null : new object[] { Value }), MethodName);
		}
		
		private Coroutine Start (IEnumerator Routine, string Name)
		{
			Coroutine Started = new Coroutine { Owner = this, Name = Name, Routine = Routine };
			Host.Coroutines.Add(Started);
			Started.Step();
			return Started;
		}
		
		public void StopCoroutine (string MethodName)
		{
			foreach (Coroutine Running in Host.Coroutines)
				if (Running.Owner == this && Running.Name == MethodName) Running.Done = true;
		}
		
		public void StopAllCoroutines ()
		{
			foreach (Coroutine Running in Host.Coroutines)
				if (Running.Owner == this) Running.Done = true;
		}
		
		public static void print (object Message)
		{
			Debug.Log(Message);
		}
	}
}
