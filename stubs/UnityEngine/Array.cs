// Stand-in for the engine's UnityScript.Lang.Array: a growable list of objects, with only what the game calls.
using System.Collections.Generic;

namespace UnityScript.Lang
{
	public class Array
	{
		private List<object> Items;
		
		public Array (params object[] Values)
		{
			Items = new List<object>(Values);
		}
		
		public int length { get { return Items.Count; } }
		
		public object this[int Index] { get { return Items[Index]; } set { Items[Index] = value; } }
		
		public void Add (object Value) { Items.Add(Value); }
		
		public void RemoveAt (int Index) { Items.RemoveAt(Index); }
		
		public void Clear () { Items.Clear(); }
	}
}
