// Stand-in for the Unity engine's objects (UnityEngine: Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform). Unity is not rebuilt here: this is a plain stand-in that
// lets the game's scripts run; Engine.cs runs the scene that holds these objects.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public string name;

		/// <summary>
		/// As in Unity, a destroyed object equals null.
		/// </summary>
		public static bool operator == (Object a, Object b)
		{
			bool a_null = (object)a == null || a.destroyed, b_null = (object)b == null || b.destroyed;
			return a_null || b_null ? a_null && b_null : ReferenceEquals (a, b);
		}

		public static bool operator != (Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals (object other)
		{
			return other == null ? destroyed : ReferenceEquals (this, other);
		}

		public override int GetHashCode ()
		{
			return base.GetHashCode ();
		}

		public static T Instantiate<T> (T original) where T : Object
		{
			// Only a GameObject can be copied here: passing a component fails the cast with an
			// InvalidCastException. Unity instead clones the component's whole GameObject and
			// returns the copy's matching component.
			return (T)(Object)Engine.Copy ((GameObject)(Object)original);
		}

		public static void Destroy (Object obj, float t = 0)
		{
			// Only a GameObject can be destroyed here, and any other object fails the cast.
			// Unity's Destroy also takes a component and removes just that component from its
			// GameObject.
			Engine.Destroy ((GameObject)obj, t);
		}

		public static T[] FindObjectsOfType<T> () where T : Object
		{
			return Engine.Find<T> ();
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		internal readonly List<Component> components = new List<Component> ();
		internal readonly List<IDisposable> disposables = new List<IDisposable> ();
		internal bool asset;
		public bool activeSelf { get; internal set; } = true;
		public Transform transform { get; private set; }

		public GameObject (string name = "New Game Object", params Type[] types)
		{
			this.name = name;
			Engine.objects.Add (this);
			Type transform_type = Array.Find (types, typeof(Transform).IsAssignableFrom) ?? typeof(Transform);
			transform = (Transform)Add (transform_type);
			foreach (Type type in types)
				if (type != transform_type)
					Add (type);
		}

		public bool activeInHierarchy {
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive (bool value)
		{
			if (activeSelf == value)
				return;
			bool was_active = activeInHierarchy;
			activeSelf = value;
			if (was_active != activeInHierarchy)
				Engine.Activate (this, value);
		}

		public T GetComponent<T> ()
		{
			foreach (Component component in components)
				if (component is T found)
					return found;
			return default(T);
		}

		public T AddComponent<T> () where T : Component
		{
			return (T)Add (typeof(T));
		}

		internal Component Add (Type type)
		{
			Component component = (Component)Activator.CreateInstance (type);
			component.game_object = this;
			components.Add (component);
			Engine.Added (component);
			return component;
		}
	}

	public class Component : Object
	{
		internal GameObject game_object;

		public GameObject gameObject { get { return game_object; } }

		public Transform transform { get { return game_object.transform; } }

		public string tag { get { return game_object.tag; } }

		public T GetComponent<T> ()
		{
			return game_object.GetComponent<T> ();
		}
	}

	public class Behaviour : Component
	{
		[SerializeField]
		private bool is_enabled = true;

		/// <summary>
		/// A collider that is disabled drops its contacts, so enabling it again gives fresh Enter
		/// events.
		/// </summary>
		public bool enabled {
			get { return is_enabled; }
			set {
				is_enabled = value;
				if (!value && this is Collider2D collider)
					Engine.Drop (collider);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;

		public void StartCoroutine (IEnumerator routine)
		{
			Engine.StartCoroutine (this, routine);
		}

		public static void print (object message)
		{
			Console.WriteLine (message);
		}
	}

	/// <summary>
	/// Children move and scale with their parent; rotation is kept but not composed.
	/// </summary>
	public class Transform : Component
	{
		private Transform parent_transform;
		internal readonly List<Transform> children = new List<Transform> ();
		internal Vector3 local_position;
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation = Quaternion.identity;

		public Vector3 lossyScale {
			get { return parent_transform == null ? localScale : Vector3.Scale (parent_transform.lossyScale, localScale); }
		}

		public Vector3 position {
			get { return parent_transform == null ? local_position : parent_transform.position + Vector3.Scale (parent_transform.lossyScale, local_position); }
			set { local_position = parent_transform == null ? value : Vector3.Divide (value - parent_transform.position, parent_transform.lossyScale); }
		}

		/// <summary>
		/// Keeps the world position and scale, as Unity does.
		/// </summary>
		public Transform parent {
			get { return parent_transform; }
			set {
				Vector3 world_position = position, world_scale = lossyScale;
				parent_transform?.children.Remove (this);
				parent_transform = value;
				value?.children.Add (this);
				position = world_position;
				localScale = value == null ? world_scale : Vector3.Divide (world_scale, value.lossyScale);
			}
		}

		public void Translate (Vector3 translation)
		{
			position += translation;
		}

		public Transform Find (string path)
		{
			Transform found = this;
			foreach (string child_name in path.Split ('/')) {
				found = found.children.Find (child => child.gameObject.name == child_name);
				if (found == null)
					return null;
			}
			return found;
		}
	}

	public class RectTransform : Transform
	{
	}
}
