// Stand-in for the engine's MonoBehaviour and Coroutine: a script component whose messages and coroutines the frame loop runs.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal IEnumerator routine;
		internal int lastStepFrame;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal List<Coroutine> coroutines = new List<Coroutine>();

		/// <summary>
		/// Runs the routine up to its first yield now, and one step a frame from the next frame on; a
		/// yielded WWW holds it until the WWW is done.
		/// </summary>
		public Coroutine StartCoroutine( IEnumerator routine )
		{
			Coroutine coroutine = new Coroutine();
			coroutine.routine = routine;
			coroutine.lastStepFrame = Time.frameCount;
			if ( EngineLoop.Step( routine ) )
				coroutines.Add( coroutine );
			return coroutine;
		}

		internal override Component CloneFor( GameObject owner )
		{
			MonoBehaviour copy = (MonoBehaviour)base.CloneFor( owner );
			copy.started = false;
			copy.coroutines = new List<Coroutine>();
			return copy;
		}

		internal override void DestroyNow()
		{
			coroutines.Clear();
			if ( !isDestroyed )
				EngineLoop.Send( this, "OnDestroy" );
			base.DestroyNow();
		}
	}
}
