// Stand-in for the engine's AddComponentMenu attribute: an editor menu path, with no effect here.
using System;

namespace UnityEngine
{
	[AttributeUsage( AttributeTargets.Class )]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu( string menuName )
		{
		}
	}
}
