// Stand-in for the Unity 4 engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour). Not the real engine: a plain replacement that lets the game's scripts run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class SerializeField : Attribute
	{
	}

#pragma warning disable 660, 661
	public class Object
	{
		private string objectName;
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if(aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// Only a GameObject can be copied here, and rotation is ignored; Unity can also clone
			// a lone component, and it sets the copy's rotation.
			return Engine.Clone((GameObject)original, position);
		}

		public static void Destroy(Object obj)
		{
			Engine.Destroy(obj);
		}
	}
#pragma warning restore 660, 661

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		public string tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			Attach(new Transform());
			Engine.objects.Add(this);
		}

		public Transform transform
		{
			get { return (Transform)components[0]; }
		}

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if(active != value)
			{
				active = value;
				Engine.Refresh(this);
			}
		}

		internal void Attach(Component component)
		{
			component.gameObject = this;
			components.Add(component);
			if(component is MonoBehaviour)
			{
				Engine.behaviours.Add((MonoBehaviour)component);
			}
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			Attach(component);
			Engine.Refresh(this);
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach(Component component in components)
			{
				if(component is T && !component.destroyed)
				{
					return (T)component;
				}
			}
			return null;
		}

		public Rigidbody rigidbody
		{
			get { return GetComponent<Rigidbody>(); }
		}

		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}

		public void SendMessage(string methodName)
		{
			foreach(MonoBehaviour behaviour in components.FindAll(c => c is MonoBehaviour))
			{
				Engine.Call(behaviour, methodName, null, false);
			}
		}

		public void SendMessage(string methodName, object value)
		{
			foreach(MonoBehaviour behaviour in components.FindAll(c => c is MonoBehaviour))
			{
				Engine.Call(behaviour, methodName, value, true);
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		/// <summary>
		/// Read-only here; Unity's Component.tag can also be set.
		/// </summary>
		public string tag
		{
			get { return gameObject.tag; }
		}

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		public Rigidbody rigidbody
		{
			get { return gameObject.rigidbody; }
		}

		public Collider collider
		{
			get { return gameObject.collider; }
		}

		public AudioSource audio
		{
			get { return GetComponent<AudioSource>(); }
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		// Per-frame work of the engine's own components (clips, sounds, particles).
		internal virtual void Tick()
		{
		}

		// Copies the settings an Instantiate carries over; map points originals at their copies.
		internal virtual void CopyTo(Component copy, Dictionary<Object, Object> map)
		{
		}
	}

	public class Behaviour : Component
	{
		private bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if(isEnabled != value)
				{
					isEnabled = value;
					if(this is MonoBehaviour)
					{
						Engine.Refresh((MonoBehaviour)this);
					}
				}
			}
		}

		internal bool isActiveAndEnabled
		{
			get { return isEnabled && !destroyed && gameObject.activeInHierarchy; }
		}

		internal override void CopyTo(Component copy, Dictionary<Object, Object> map)
		{
			((Behaviour)copy).isEnabled = isEnabled;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal bool notifiedOn;

		public void Invoke(string methodName, float time)
		{
			Engine.AddInvoke(this, methodName, time, 0);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			Engine.CancelInvokes(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			Engine.CancelInvokes(this, methodName);
		}

		/// <summary>
		/// Returns nothing here, unlike Unity, where StartCoroutine returns a Coroutine.
		/// </summary>
		public void StartCoroutine(string methodName, object value = null)
		{
			Engine.StartRoutine(this, methodName, (IEnumerator)Engine.Call(this, methodName, value, value != null));
		}

		public void StartCoroutine(IEnumerator routine)
		{
			Engine.StartRoutine(this, null, routine);
		}

		public void StopCoroutine(string methodName)
		{
			Engine.StopRoutines(this, methodName);
		}

		// A copy gets the public and [SerializeField] fields; references into the copied tree
		// point at their copies.
		internal override void CopyTo(Component copy, Dictionary<Object, Object> map)
		{
			base.CopyTo(copy, map);
			for(Type type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
			{
				foreach(FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if((field.IsPublic && !field.IsDefined(typeof(NonSerializedAttribute), false)) || field.IsDefined(typeof(SerializeField), false))
					{
						field.SetValue(copy, Engine.Remap(field.GetValue(this), map));
					}
				}
			}
		}
	}
}
