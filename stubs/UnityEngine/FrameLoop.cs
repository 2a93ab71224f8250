// Stand-in for Unity's player loop: frames, game time, Start/Update, coroutines, Invoke, deferred Destroy,
// and the SynchronizationContext that hands server answers and plug-in events to the frame-loop thread.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class FrameLoop
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly List<(MonoBehaviour target, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
		static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		public static FrameContext Context { get; private set; } = new FrameContext();

		class Routine { public MonoBehaviour owner; public IEnumerator e; public float wake; public int frame; public bool done; }

		public class FrameContext : SynchronizationContext
		{
			internal readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
			public override void Post(SendOrPostCallback d, object state) { queue.Enqueue((d, state)); }
			/// <summary>
			/// Send returns at once without running or waiting for the callback, unlike Unity's
			/// context, which runs it before returning.
			/// </summary>
			public override void Send(SendOrPostCallback d, object state) { Post(d, state); }
		}

		// One frame: queued callbacks, Start, Update, Invoke, coroutines, then the objects destroyed this frame.
		public static void Step(float dt)
		{
			SynchronizationContext.SetSynchronizationContext(Context);
			Time.deltaTime = dt;
			Time.time += dt;
			Time.frameCount++;
			while (Context.queue.TryDequeue(out var item)) Guard(() => item.Item1(item.Item2));
			behaviours.RemoveAll(b => b.destroyed);
			var now = behaviours.ToArray();
			foreach (var b in now)
				if (b is MonoBehaviour && !b.started && b.isActiveAndEnabled) { b.started = true; Call(b, "Start"); }
			foreach (var b in now)
				if (b.started && b.isActiveAndEnabled) Call(b, "Update");
			foreach (var inv in invokes.Where(i => i.at <= Time.time).ToArray())
			{
				invokes.Remove(inv);
				if (inv.target != null) Call(inv.target, inv.method);
			}
			foreach (var r in routines.ToArray())
			{
				if (r.owner == null || !r.owner.gameObject.activeInHierarchy) r.done = true;
				else if (r.frame < Time.frameCount && r.wake <= Time.time) Advance(r);
			}
			routines.RemoveAll(r => r.done);
			foreach (var d in doomed.Where(d => d.at <= Time.time).ToArray())
			{
				doomed.Remove(d);
				DestroyNow(d.obj);
			}
		}

		// Ends the scene as a restart would: every object goes, callbacks still on their way are dropped with the
		// old context, unsaved PlayerPrefs are lost, time starts again.
		public static void Reset()
		{
			foreach (var r in roots.ToArray()) DestroyNow(r);
			foreach (var b in behaviours) b.destroyed = true;
			roots.Clear(); behaviours.Clear(); routines.Clear(); invokes.Clear(); doomed.Clear();
			Context = new FrameContext();
			Resources.registered.Clear();
			PlayerPrefs.values = null;
			Time.time = 0; Time.frameCount = 0;
		}

		internal static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e is TargetInvocationException t ? t.InnerException : e); }
		}

		internal static void Call(Component target, string name)
		{
			var key = (target.GetType(), name);
			if (!messages.TryGetValue(key, out var m))
			{
				for (var t = target.GetType(); m == null && t != null; t = t.BaseType)
					m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				messages[key] = m;
			}
			// A Start that returns IEnumerator is only called and its result dropped, unlike
			// Unity, which runs it as a coroutine.
			if (m != null) Guard(() => m.Invoke(target, null));
		}

		// Brings each behaviour under go in line with its object's state: Awake the first time it is active,
		// then OnEnable or OnDisable as it turns on or off.
		internal static void Refresh(GameObject go)
		{
			foreach (var t in go.transform.Tree().ToArray())
				foreach (var c in t.gameObject.components.ToArray())
					if (c is Behaviour b) Wake(b);
		}

		internal static void Wake(Component c)
		{
			if (!(c is Behaviour b) || b.destroyed) return;
			bool active = b.gameObject.activeInHierarchy;
			if (active && !b.awoken) { b.awoken = true; Call(b, "Awake"); }
			bool on = active && b._enabled && !b.destroyed;
			if (on == b.lastEnabled || !b.awoken) return;
			b.lastEnabled = on;
			Call(b, on ? "OnEnable" : "OnDisable");
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator e)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var r = new Routine { owner = owner, e = e };
			routines.Add(r);
			Advance(r);
			return new Coroutine();
		}

		static void Advance(Routine r)
		{
			r.frame = Time.frameCount;
			try
			{
				if (!r.e.MoveNext()) { r.done = true; return; }
				// Only WaitForSeconds delays; any other yielded value, including a nested
				// IEnumerator or Coroutine, resumes next frame, whereas Unity waits for a nested
				// routine to finish.
				r.wake = Time.time + (r.e.Current is WaitForSeconds w ? w.seconds : 0f);
			}
			catch (Exception ex) { r.done = true; Debug.LogException(ex); }
		}

		internal static void Invoke(MonoBehaviour target, string method, float time) { invokes.Add((target, method, Time.time + time)); }

		internal static void DestroyLater(Object obj, float t) { doomed.Add((obj, Time.time + t)); }

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (var t in go.transform.Tree().ToArray())
				{
					foreach (var c in t.gameObject.components.ToArray()) DestroyNow(c);
					t.gameObject.destroyed = true;
				}
				if (go.transform.p != null) go.transform.p.children.Remove(go.transform); else roots.Remove(go);
			}
			else if (obj is Component c)
			{
				// Only OnDisable is called; OnDestroy never is, unlike Unity, which calls it on
				// destroyed behaviours.
				if (c is Behaviour b && b.lastEnabled) { b.lastEnabled = false; Call(b, "OnDisable"); }
				c.destroyed = true;
				if (!(c is Transform)) c.gameObject.components.Remove(c);
			}
		}
	}

	public class Coroutine { }

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}
}
