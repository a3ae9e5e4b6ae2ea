// Stand-in for the engine's player loop: calls each MonoBehaviour's messages by name, frame after frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		private static readonly Stopwatch clock = new Stopwatch();
		private static bool hasBegun;

		/// <summary>
		/// When above 0, each frame moves Time on by this many seconds instead of by the clock, so that a
		/// test's frames, run back to back, each count as a whole frame of the game.
		/// </summary>
		public static float SimulatedFrameSeconds = 0f;

		/// <summary>
		/// Runs frames, at most Application.targetFrameRate a second when that is set, until Application.Quit
		/// is called or, when maxFrames is above 0, maxFrames frames have run; then sends OnApplicationQuit
		/// and destroys every object.
		/// </summary>
		public static int Run( int maxFrames )
		{
			int frames = 0;
			while ( !Application.QuitRequested && ( maxFrames <= 0 || frames < maxFrames ) )
			{
				double frameStart = clock.Elapsed.TotalSeconds;
				RunFrame();
				frames++;
				if ( Application.targetFrameRate > 0 )
				{
					double rest = 1.0 / Application.targetFrameRate - ( clock.Elapsed.TotalSeconds - frameStart );
					if ( rest > 0 )
						System.Threading.Thread.Sleep( TimeSpan.FromSeconds( rest ) );
				}
			}
			foreach ( MonoBehaviour behaviour in Behaviours() )
				Send( behaviour, "OnApplicationQuit" );
			List<GameObject> remaining = new List<GameObject>( GameObject.live );
			foreach ( GameObject go in remaining )
				Object.Destroy( go );
			return 0;
		}

		public static void RunFrame()
		{
			if ( !hasBegun )
			{
				hasBegun = true;
				clock.Start();
				foreach ( MonoBehaviour behaviour in Behaviours() )
					Send( behaviour, "OnApplicationFocus", true );
			}
			float now = SimulatedFrameSeconds > 0 ? Time.time + SimulatedFrameSeconds : (float)clock.Elapsed.TotalSeconds;
			// Not capped here, unlike Unity, which limits deltaTime to Time.maximumDeltaTime after
			// a long stall.
			Time.deltaTime = now - Time.time;
			Time.time = now;
			// Follows the simulated time when SimulatedFrameSeconds is set, unlike Unity, where
			// realtimeSinceStartup always tracks real time.
			Time.realtimeSinceStartup = now;
			Time.frameCount++;

			List<MonoBehaviour> behaviours = Behaviours();
			Camera.current = Camera.main;
			foreach ( MonoBehaviour behaviour in behaviours )
				if ( IsRunning( behaviour ) && !behaviour.started )
				{
					behaviour.started = true;
					Send( behaviour, "Start" );
				}
			foreach ( MonoBehaviour behaviour in behaviours )
				if ( IsRunning( behaviour ) )
					Send( behaviour, "Update" );
			foreach ( MonoBehaviour behaviour in behaviours )
				if ( !behaviour.isDestroyed )
					StepCoroutines( behaviour );
			foreach ( MonoBehaviour behaviour in behaviours )
				if ( IsRunning( behaviour ) )
					Send( behaviour, "LateUpdate" );
			foreach ( MonoBehaviour behaviour in behaviours )
			{
				if ( !IsRunning( behaviour ) )
					continue;
				Camera camera = behaviour.gameObject.camera;
				if ( camera == null || !camera.enabled )
					continue;
				Camera.current = camera;
				Send( behaviour, "OnPostRender" );
			}
			Camera.current = Camera.main;

			// Each input event reaches OnGUI with no Layout event before it, unlike Unity, which
			// sends a Layout event ahead of each other event.
			foreach ( Event e in Event.FromInput() )
				SendGUI( behaviours, e );
			SendGUI( behaviours, Event.ForFrame( EventType.Layout ) );
			SendGUI( behaviours, Event.ForFrame( EventType.Repaint ) );
			Input.EndFrame();
		}

		private static void SendGUI( List<MonoBehaviour> behaviours, Event e )
		{
			foreach ( MonoBehaviour behaviour in behaviours )
			{
				if ( !IsRunning( behaviour ) )
					continue;
				Event.current = e;
				Send( behaviour, "OnGUI" );
			}
		}

		private static bool IsRunning( MonoBehaviour behaviour )
		{
			return !behaviour.isDestroyed && behaviour.enabled;
		}

		private static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> result = new List<MonoBehaviour>();
			foreach ( GameObject go in GameObject.live )
				foreach ( Component c in go.components )
				{
					MonoBehaviour behaviour = c as MonoBehaviour;
					if ( behaviour != null )
						result.Add( behaviour );
				}
			return result;
		}

		internal static void Added( MonoBehaviour behaviour )
		{
			Send( behaviour, "Awake" );
			if ( behaviour.enabled )
				Send( behaviour, "OnEnable" );
		}

		/// <summary>Calls the named message if the behaviour's class declares it, public or not.</summary>
		internal static void Send( MonoBehaviour behaviour, string message, params object[] args )
		{
			MethodInfo method = Find( behaviour.GetType(), message );
			if ( method == null )
				return;
			int count = method.GetParameters().Length;
			object[] given = new object[count];
			for ( int i = 0; i < count && i < args.Length; i++ )
				given[i] = args[i];
			try
			{
				method.Invoke( behaviour, given );
			}
			catch ( TargetInvocationException e )
			{
				Report( e.InnerException ?? e );
			}
			catch ( Exception e )
			{
				Report( e );
			}
		}

		private static MethodInfo Find( Type type, string message )
		{
			string key = type.FullName + "." + message;
			MethodInfo method;
			if ( methods.TryGetValue( key, out method ) )
				return method;
			for ( Type t = type; t != null && t != typeof( MonoBehaviour ) && method == null; t = t.BaseType )
				method = t.GetMethod( message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly );
			methods[key] = method;
			return method;
		}

		private static void Report( Exception e )
		{
			Debug.LogError( e.ToString() );
		}

		private static void StepCoroutines( MonoBehaviour behaviour )
		{
			foreach ( Coroutine coroutine in new List<Coroutine>( behaviour.coroutines ) )
			{
				if ( coroutine.lastStepFrame == Time.frameCount )
					continue;
				// Only a WWW holds a coroutine back here; any other yielded value, WaitForSeconds
				// included, resumes it next frame, unlike Unity, which honours those waits.
				WWW waitingOn = coroutine.routine.Current as WWW;
				if ( waitingOn != null && !waitingOn.isDone )
					continue;
				coroutine.lastStepFrame = Time.frameCount;
				if ( !Step( coroutine.routine ) )
					behaviour.coroutines.Remove( coroutine );
			}
		}

		/// <summary>Advances the routine by one step; false once it has ended or thrown.</summary>
		internal static bool Step( IEnumerator routine )
		{
			try
			{
				return routine.MoveNext();
			}
			catch ( Exception e )
			{
				Report( e );
				return false;
			}
		}
	}
}
