// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour and
// Transform, with Unity's null for destroyed objects and its messages found by reflection.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A destroyed Object equals null and is false. Every GameObject sits in Host.objects, which
	/// Find and FindObjectsOfType scan. Destroy only queues to Host.pendingDestroy. SetActive
	/// reaches child objects through Behaviours, sends OnDisable, drops coroutines from
	/// Host.coroutines and wakes behaviours through Host.Awake. Transform derives world position
	/// and rotation up the parent chain on each read.
	/// </summary>
	public class Object
	{
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object o) { return this == o as Object; }

		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object o)
		{
			if (o) Host.pendingDestroy.Add(o);
		}

		/// <summary>
		/// Only a Component works here: a GameObject argument throws InvalidCastException at the
		/// cast, unlike Unity, which takes either.
		/// </summary>
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = ((Component)o).gameObject;
			go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject go in Host.objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is T t && !c.destroyed) found.Add(t);
			return found.ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		internal bool awoken, started;

		public bool enabled
		{
			get { return isEnabled; }
			// Turning it on sends nothing here, unlike Unity, which calls OnEnable on an awoken
			// behaviour of an active object.
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (!value && awoken && gameObject.activeInHierarchy) Host.Send(this, "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine(this, routine);
			Host.coroutines.Add(coroutine);
			coroutine.Advance();
			return coroutine;
		}
	}

	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>Resumed by Host.Step after Update: next frame for null, once the time has passed for
	/// WaitForSeconds.</summary>
	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal float wait;
		internal int frame;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

		internal void Advance()
		{
			try
			{
				if (!routine.MoveNext()) { done = true; return; }
			}
			catch (Exception e) { done = true; Host.Log(e); return; }
			frame = Host.frameCount;
			wait = routine.Current is WaitForSeconds w ? w.seconds : 0f;
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		bool active = true;

		public Transform transform { get; private set; }
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			Host.objects.Add(this);
			transform = new Transform { gameObject = this };
			components.Add(transform);
		}

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add(component);
			if (component is Behaviour b && activeInHierarchy) Host.Awake(b);
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
				if (c is T t && !c.destroyed) return t;
			return null;
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			if (!value)
				foreach (Behaviour b in Behaviours())
				{
					if (was && b.enabled && b.awoken) Host.Send(b, "OnDisable");
					Host.coroutines.RemoveAll(c => c.owner == b);
				}
			active = value;
			// Behaviours that already woke get no OnEnable on reactivation here, unlike Unity,
			// which calls it again on enabled ones.
			if (value && activeInHierarchy)
				foreach (Behaviour b in Behaviours())
					if (!b.awoken && b.gameObject.activeInHierarchy) Host.Awake(b);
		}

		/// <summary>The behaviours of this object and all its children.</summary>
		internal List<Behaviour> Behaviours()
		{
			List<Behaviour> list = new List<Behaviour>();
			foreach (Component c in components)
				if (c is Behaviour b) list.Add(b);
			foreach (Transform child in transform)
				list.AddRange(child.gameObject.Behaviours());
			return list;
		}

		/// <summary>Calls the method, public or not, on every MonoBehaviour of the object, enabled or not.</summary>
		public void SendMessage(string methodName)
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour m && !m.destroyed) Host.Send(m, methodName);
		}

		/// <summary>The first active object of that name.</summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Host.objects)
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
	}

	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition) + parentTransform.position; }
			set
			{
				if (parentTransform == null) { localPosition = value; return; }
				Vector3 s = parentTransform.lossyScale;
				Vector3 p = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
				localPosition = new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
			}
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		/// <summary>Setting it keeps the world pose.</summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				// localScale is left as is, so under a scaled parent the world scale changes,
				// while Unity also adjusts localScale to keep it.
				Vector3 p = position;
				Quaternion r = rotation;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		/// <summary>A direct child of that name, active or not.</summary>
		public Transform FindChild(string name)
		{
			foreach (Transform child in children)
				if (child.name == name) return child;
			return null;
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute { }
}
