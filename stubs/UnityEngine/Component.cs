// Stand-in for the engine's Component and Behaviour: a part of a GameObject.
namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }
		public Camera camera { get { return gameObject.camera; } }

		public Component GetComponent( string type )
		{
			return gameObject.GetComponent( type );
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		internal virtual Component CloneFor( GameObject owner )
		{
			Component copy = (Component)MemberwiseClone();
			copy.name = owner.name;
			copy.gameObject = owner;
			return copy;
		}

		internal override void DestroyNow()
		{
			if ( (object)gameObject != null && !gameObject.isDestroyed )
				gameObject.components.Remove( this );
			base.DestroyNow();
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// Plain field: setting it sends no OnEnable or OnDisable, unlike Unity's enabled property.
		/// </summary>
		public bool enabled = true;
	}
}
