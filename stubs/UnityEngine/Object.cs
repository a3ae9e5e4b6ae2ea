// Stand-in for the engine's Object: the base of everything the engine owns, with Instantiate and Destroy.
using System;

namespace UnityEngine
{
	public class Object
	{
		public string name = "";
		internal bool isDestroyed;

		public static void Destroy( Object obj )
		{
			if ( (object)obj == null || obj.isDestroyed )
				return;
			obj.DestroyNow();
		}

		internal virtual void DestroyNow()
		{
			isDestroyed = true;
		}

		/// <summary>
		/// A GameObject is copied with a copy of each of its components; a component is copied with its
		/// whole GameObject and the matching copy is returned; anything else is copied field by field.
		/// </summary>
		public static Object Instantiate( Object original )
		{
			if ( (object)original == null )
				throw new ArgumentException( "The Object you want to instantiate is null." );
			GameObject go = original as GameObject;
			if ( (object)go != null )
				return go.Clone();
			Component component = original as Component;
			if ( (object)component != null )
			{
				GameObject copy = component.gameObject.Clone();
				return copy.components[component.gameObject.components.IndexOf( component )];
			}
			Object result = (Object)original.MemberwiseClone();
			result.name = original.name + "(Clone)";
			return result;
		}

		/// <summary>A destroyed object compares equal to null, as in the engine.</summary>
		public static bool operator ==( Object a, Object b )
		{
			bool aNull = (object)a == null || a.isDestroyed;
			bool bNull = (object)b == null || b.isDestroyed;
			if ( aNull || bNull )
				return aNull && bNull;
			return (object)a == (object)b;
		}

		public static bool operator !=( Object a, Object b )
		{
			return !( a == b );
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}
	}
}
