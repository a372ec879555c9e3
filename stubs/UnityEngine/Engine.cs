// Stand-in for the Unity engine's player loop: life-cycle messages, frames, Invoke, coroutines,
// Instantiate and Destroy, rigidbody motion and trigger messages. The public members are the
// host side, for the Sim program and the tests: reset, wake a built scene, run frames, keys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public static class Engine
	{
		private class Pending
		{
			public MonoBehaviour behaviour;
			public string method;
			public float due, rate;
		}

		private class Routine
		{
			public MonoBehaviour behaviour;
			public string method;
			public IEnumerator steps;
			public float resume;
			public int steppedAt;
			public bool stopped;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		private static readonly List<Pending> invokes = new List<Pending>();
		private static readonly List<Routine> routines = new List<Routine>();
		private static readonly List<Object> doomed = new List<Object>();
		private static Dictionary<long, Collider[]> overlaps = new Dictionary<long, Collider[]>();
		private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		private static readonly object[] NoArguments = new object[0];
		internal static int frame;

		// While true, as when a scene is being built, no Awake, OnEnable or OnDisable runs.
		public static bool Loading;
		public static bool Quitting { get; internal set; }
		public static TextWriter Out = Console.Out;

		// Clears the scene, time, input and static state; the next scene's saves are prefsFile.
		public static void Reset(string prefsFile)
		{
			foreach(GameObject go in objects)
			{
				go.destroyed = true;
				foreach(Component component in go.components)
				{
					component.destroyed = true;
				}
			}
			objects.Clear();
			behaviours.Clear();
			invokes.Clear();
			routines.Clear();
			doomed.Clear();
			overlaps.Clear();
			frame = 0;
			Input.held.Clear();
			Input.pressed.Clear();
			Quitting = false;
			Loading = false;
			PlayerPrefs.Open(prefsFile);
			AudioListener.volume = 1;
		}

		// Ends loading: every object active in the hierarchy gets Awake and OnEnable.
		public static void Wake()
		{
			Loading = false;
			foreach(GameObject go in objects.ToArray())
			{
				if(go.transform.parent == null)
				{
					Refresh(go);
				}
			}
		}

		public static void Key(KeyCode key, bool down)
		{
			if(!down)
			{
				Input.held.Remove(key);
			}
			else if(Input.held.Add(key))
			{
				Input.pressed.Add(key);
			}
		}

		public static void Run(float seconds)
		{
			for(int i = (int)Math.Round(seconds / Time.deltaTime); i > 0 && !Quitting; i--)
			{
				Frame();
			}
		}

		// One fixed step: Start, FixedUpdate, physics, Update, Invokes, coroutines, LateUpdate.
		public static void Frame()
		{
			MonoBehaviour[] all = behaviours.ToArray();
			foreach(MonoBehaviour behaviour in all)
			{
				if(behaviour.isActiveAndEnabled)
				{
					EnsureStarted(behaviour);
				}
			}
			// Exactly one FixedUpdate runs per frame here, unlike Unity, which runs FixedUpdate
			// zero or more times per frame to keep a fixed time step.
			Phase(all, "FixedUpdate");
			StepPhysics();
			Phase(all, "Update");
			foreach(GameObject go in objects.ToArray())
			{
				if(go.activeInHierarchy)
				{
					foreach(Component component in go.components)
					{
						component.Tick();
					}
				}
			}
			RunInvokes();
			RunRoutines();
			Phase(all, "LateUpdate");
			while(doomed.Count > 0)
			{
				Object target = doomed[0];
				doomed.RemoveAt(0);
				Remove(target);
			}
			Input.pressed.Clear();
			frame++;
		}

		private static void Phase(MonoBehaviour[] all, string message)
		{
			foreach(MonoBehaviour behaviour in all)
			{
				MethodInfo method = behaviour.isActiveAndEnabled ? Find(behaviour.GetType(), message) : null;
				if(method != null)
				{
					EnsureStarted(behaviour);
					Invoke(method, behaviour, NoArguments);
				}
			}
		}

		private static void EnsureStarted(MonoBehaviour behaviour)
		{
			if(!behaviour.started)
			{
				behaviour.started = true;
				Call(behaviour, "Start", null, false);
			}
		}

		internal static MethodInfo Find(Type type, string name)
		{
			Dictionary<string, MethodInfo> known;
			if(!methods.TryGetValue(type, out known))
			{
				methods[type] = known = new Dictionary<string, MethodInfo>();
			}
			MethodInfo found;
			if(!known.TryGetValue(name, out found))
			{
				for(Type t = type; t != null && found == null; t = t.BaseType)
				{
					foreach(MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if(method.Name == name && method.GetParameters().Length <= 1)
						{
							found = method;
							break;
						}
					}
				}
				known[name] = found;
			}
			return found;
		}

		// Calls a message by name and gives back what it returns; a method that wants a value the
		// caller has not got is skipped.
		internal static object Call(MonoBehaviour behaviour, string name, object value, bool hasValue)
		{
			MethodInfo method = Find(behaviour.GetType(), name);
			if(method == null)
			{
				return null;
			}
			if(method.GetParameters().Length == 0)
			{
				return Invoke(method, behaviour, NoArguments);
			}
			if(hasValue)
			{
				return Invoke(method, behaviour, new object[] { value });
			}
			return null;
		}

		internal static object Invoke(MethodInfo method, object target, object[] args)
		{
			try
			{
				return method.Invoke(target, args);
			}
			catch(TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		private static List<Component> Subtree(GameObject go, List<Component> into)
		{
			into.AddRange(go.components);
			foreach(Transform child in go.transform.children.ToArray())
			{
				Subtree(child.gameObject, into);
			}
			return into;
		}

		internal static void Refresh(GameObject go)
		{
			if(!Loading)
			{
				foreach(Component component in Subtree(go, new List<Component>()))
				{
					if(component is MonoBehaviour)
					{
						Refresh((MonoBehaviour)component);
					}
				}
			}
		}

		// Sends Awake the first time the object is active, then OnEnable or OnDisable on a change.
		internal static void Refresh(MonoBehaviour behaviour)
		{
			if(Loading || behaviour.destroyed)
			{
				return;
			}
			bool active = behaviour.gameObject.activeInHierarchy;
			if(active && !behaviour.awoken)
			{
				behaviour.awoken = true;
				Call(behaviour, "Awake", null, false);
			}
			if(!active)
			{
				StopRoutines(behaviour, null);
			}
			bool on = behaviour.isActiveAndEnabled;
			if(on != behaviour.notifiedOn)
			{
				behaviour.notifiedOn = on;
				Call(behaviour, on ? "OnEnable" : "OnDisable", null, false);
			}
		}

		internal static void AddInvoke(MonoBehaviour behaviour, string method, float delay, float rate)
		{
			invokes.Add(new Pending { behaviour = behaviour, method = method, due = Time.time + delay, rate = rate });
		}

		internal static void CancelInvokes(MonoBehaviour behaviour, string method)
		{
			invokes.RemoveAll(p => ReferenceEquals(p.behaviour, behaviour) && (method == null || p.method == method));
		}

		// Due calls run in time order; they go on while the behaviour is disabled or inactive.
		private static void RunInvokes()
		{
			while(true)
			{
				Pending next = null;
				foreach(Pending pending in invokes)
				{
					if(pending.due <= Time.time + 0.001f && (next == null || pending.due < next.due))
					{
						next = pending;
					}
				}
				if(next == null)
				{
					return;
				}
				if(next.rate > 0)
				{
					next.due += next.rate;
				}
				else
				{
					invokes.Remove(next);
				}
				Call(next.behaviour, next.method, null, false);
			}
		}

		// The first step runs at once; then one step a frame, or after a WaitForSeconds.
		internal static void StartRoutine(MonoBehaviour behaviour, string method, IEnumerator steps)
		{
			if(steps != null)
			{
				Routine routine = new Routine { behaviour = behaviour, method = method, steps = steps };
				routines.Add(routine);
				Step(routine);
			}
		}

		private static void Step(Routine routine)
		{
			routine.steppedAt = frame;
			if(!routine.steps.MoveNext())
			{
				routine.stopped = true;
				return;
			}
			WaitForSeconds wait = routine.steps.Current as WaitForSeconds;
			routine.resume = Time.time + (wait == null ? 0 : wait.seconds);
		}

		internal static void StopRoutines(MonoBehaviour behaviour, string method)
		{
			foreach(Routine routine in routines)
			{
				if(ReferenceEquals(routine.behaviour, behaviour) && (method == null || routine.method == method))
				{
					routine.stopped = true;
				}
			}
		}

		private static void RunRoutines()
		{
			foreach(Routine routine in routines.ToArray())
			{
				if(!routine.stopped && routine.steppedAt < frame && routine.resume <= Time.time + 0.001f)
				{
					Step(routine);
				}
			}
			routines.RemoveAll(r => r.stopped || r.behaviour.destroyed);
		}

		internal static void Destroy(Object target)
		{
			if(!doomed.Contains(target))
			{
				doomed.Add(target);
			}
		}

		private static void Remove(Object target)
		{
			if(target.destroyed)
			{
				return;
			}
			GameObject go = target as GameObject;
			List<Component> removed = go == null ? new List<Component> { (Component)target } : Subtree(go, new List<Component>());
			foreach(Component component in removed)
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if(behaviour != null && behaviour.notifiedOn)
				{
					behaviour.notifiedOn = false;
					Call(behaviour, "OnDisable", null, false);
				}
			}
			if(go != null && go.transform.parent != null)
			{
				go.transform.parent.children.Remove(go.transform);
			}
			foreach(Component component in removed)
			{
				// Removed behaviours get no OnDestroy, unlike Unity, which calls OnDestroy on a
				// behaviour it destroys after it has awoken.
				component.destroyed = true;
				component.gameObject.components.Remove(component);
				behaviours.Remove(component as MonoBehaviour);
				if((object)go != null)
				{
					component.gameObject.destroyed = true;
					objects.Remove(component.gameObject);
				}
			}
			invokes.RemoveAll(p => p.behaviour.destroyed);
		}

		// Copies a GameObject tree into a new root named with "(Clone)"; Awake and OnEnable run at once.
		internal static GameObject Clone(GameObject original, Vector3 position)
		{
			bool loading = Loading;
			Loading = true;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = Copy(original, map);
			foreach(KeyValuePair<Object, Object> pair in map)
			{
				if(pair.Key is Component)
				{
					((Component)pair.Key).CopyTo((Component)pair.Value, map);
				}
			}
			copy.name = original.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.eulerAngles = Vector3.zero;
			Loading = loading;
			Refresh(copy);
			return copy;
		}

		private static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(original.name);
			copy.tag = original.tag;
			copy.active = original.active;
			map[original] = copy;
			map[original.transform] = copy.transform;
			foreach(Component component in original.components)
			{
				if(!(component is Transform))
				{
					Component added = (Component)Activator.CreateInstance(component.GetType(), true);
					copy.Attach(added);
					map[component] = added;
				}
			}
			foreach(Transform child in original.transform.children)
			{
				Copy(child.gameObject, map).transform.parent = copy.transform;
			}
			return copy;
		}

		internal static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object reference = value as Object;
			Object copy;
			if((object)reference != null)
			{
				return map.TryGetValue(reference, out copy) ? copy : reference;
			}
			Array array = value as Array;
			if(array != null && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
			{
				Array copies = (Array)array.Clone();
				for(int i = 0; i < array.Length; i++)
				{
					copies.SetValue(Remap(array.GetValue(i), map), i);
				}
				return copies;
			}
			return value;
		}

		// Non-kinematic bodies move by their velocity; then trigger overlaps that begin or end
		// are sent to the behaviours of each collider's own object.
		private static void StepPhysics()
		{
			List<Collider> live = new List<Collider>();
			foreach(GameObject go in objects)
			{
				if(go.activeInHierarchy)
				{
					Rigidbody body = go.GetComponent<Rigidbody>();
					if(body != null && !body.isKinematic)
					{
						// Bodies move only by their velocity, with no gravity and no collision
						// response, unlike Unity's Rigidbody, which falls under gravity by default
						// and is pushed back by solid colliders.
						go.transform.position += body.velocity * Time.deltaTime;
					}
					foreach(Component component in go.components)
					{
						if(component is Collider && ((Collider)component).enabled)
						{
							live.Add((Collider)component);
						}
					}
				}
			}
			int n = live.Count;
			Vector3[] centers = new Vector3[n], extents = new Vector3[n];
			Rigidbody[] bodies = new Rigidbody[n];
			for(int i = 0; i < n; i++)
			{
				live[i].Bounds(out centers[i], out extents[i]);
				bodies[i] = live[i].Body;
			}
			Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
			for(int i = 0; i < n; i++)
			{
				for(int j = i + 1; j < n; j++)
				{
					// Overlap is tested on the boxes given by each collider's centre and extents,
					// so two spheres can count as touching near the box corners, unlike Unity,
					// which tests the colliders' true shapes.
					if((live[i].isTrigger || live[j].isTrigger) && (bodies[i] != null || bodies[j] != null) && (object)bodies[i] != bodies[j]
						&& Math.Abs(centers[i].x - centers[j].x) < extents[i].x + extents[j].x
						&& Math.Abs(centers[i].y - centers[j].y) < extents[i].y + extents[j].y
						&& Math.Abs(centers[i].z - centers[j].z) < extents[i].z + extents[j].z)
					{
						Collider a = live[i].id < live[j].id ? live[i] : live[j], b = a == live[i] ? live[j] : live[i];
						now[((long)a.id << 32) | (uint)b.id] = new Collider[] { a, b };
					}
				}
			}
			Dictionary<long, Collider[]> before = overlaps;
			overlaps = now;
			// Only enter and exit are sent; unlike Unity, no OnTriggerStay arrives while a pair
			// keeps overlapping.
			foreach(KeyValuePair<long, Collider[]> pair in now)
			{
				if(!before.ContainsKey(pair.Key))
				{
					Deliver(pair.Value, "OnTriggerEnter");
				}
			}
			foreach(KeyValuePair<long, Collider[]> pair in before)
			{
				if(!now.ContainsKey(pair.Key) && pair.Value[0].Live && pair.Value[1].Live)
				{
					Deliver(pair.Value, "OnTriggerExit");
				}
			}
		}

		private static void Deliver(Collider[] pair, string message)
		{
			for(int side = 0; side < 2; side++)
			{
				// Only the collider's own object is messaged, whereas Unity also messages the
				// object of a Rigidbody the collider is attached to through a parent.
				foreach(Component component in pair[side].gameObject.components.ToArray())
				{
					MonoBehaviour behaviour = component as MonoBehaviour;
					if(behaviour != null && behaviour.isActiveAndEnabled)
					{
						EnsureStarted(behaviour);
						Call(behaviour, message, pair[1 - side], true);
					}
				}
			}
		}
	}
}
