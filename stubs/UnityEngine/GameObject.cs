// Stand-in for the engine's GameObject: a named holder of components, findable by name while it lives.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> live = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();

		public GameObject( string name )
		{
			this.name = name;
			Transform t = new Transform();
			t.gameObject = this;
			components.Add( t );
			live.Add( this );
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		/// <summary>
		/// Matches the whole name only; the engine's Find also reads a name containing '/' as a
		/// path down the hierarchy.
		/// </summary>
		public static GameObject Find( string name )
		{
			for ( int i = 0; i < live.Count; i++ )
				if ( live[i].name == name )
					return live[i];
			return null;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			// Copied once when added; in the engine a component's name always reads its
			// GameObject's current name.
			component.name = name;
			component.gameObject = this;
			components.Add( component );
			MonoBehaviour behaviour = component as MonoBehaviour;
			if ( behaviour != null )
				EngineLoop.Added( behaviour );
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			for ( int i = 0; i < components.Count; i++ )
			{
				T found = components[i] as T;
				if ( found != null )
					return found;
			}
			return null;
		}

		public Component GetComponent( string type )
		{
			for ( int i = 0; i < components.Count; i++ )
				if ( components[i].GetType().Name == type )
					return components[i];
			return null;
		}

		internal GameObject Clone()
		{
			GameObject copy = new GameObject( name + "(Clone)" );
			copy.components.Clear();
			for ( int i = 0; i < components.Count; i++ )
			{
				Component c = components[i].CloneFor( copy );
				copy.components.Add( c );
			}
			for ( int i = 0; i < copy.components.Count; i++ )
			{
				MonoBehaviour behaviour = copy.components[i] as MonoBehaviour;
				if ( behaviour != null )
					EngineLoop.Added( behaviour );
			}
			return copy;
		}

		internal override void DestroyNow()
		{
			live.Remove( this );
			for ( int i = components.Count - 1; i >= 0; i-- )
				components[i].DestroyNow();
			base.DestroyNow();
		}
	}
}
