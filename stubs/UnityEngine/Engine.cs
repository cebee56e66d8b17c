// Stand-in for the Unity engine's runtime: the running scene, its frames, the messages sent to the
// behaviours, coroutines, Instantiate and Destroy, and 2D trigger contacts. Unity is not rebuilt here:
// this is a plain stand-in that lets the game's scripts run; the host (example/) builds the scene's
// objects, calls Start, then Frame for each frame, and Clear before a new start.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		private class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator routine;
			public double wake_time;
			public int frame;
		}

		internal static readonly List<GameObject> objects = new List<GameObject> ();
		internal static readonly List<Action> polls = new List<Action> ();
		private static readonly List<Routine> routines = new List<Routine> ();
		private static readonly List<(GameObject, double)> destroy_list = new List<(GameObject, double)> ();
		private static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)> ();
		private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo> ();
		private static bool started;

		/// <summary>
		/// Empties the scene and the clock, for a new start.
		/// </summary>
		public static void Clear ()
		{
			objects.Clear ();
			polls.Clear ();
			routines.Clear ();
			destroy_list.Clear ();
			contacts.Clear ();
			started = false;
			Time.timeScale = 1;
			Time.time = Time.unscaledTime = Time.deltaTime = 0;
		}

		/// <summary>
		/// Takes a built hierarchy out of the scene: a prefab asset, never updated, touched by physics
		/// or found.
		/// </summary>
		public static void Asset (GameObject prefab)
		{
			prefab.asset = true;
			objects.Remove (prefab);
			foreach (Transform child in prefab.transform.children)
				Asset (child.gameObject);
		}

		/// <summary>
		/// Awake, then OnEnable, for every active object of the built scene.
		/// </summary>
		public static void Start ()
		{
			started = true;
			foreach (GameObject go in objects.ToArray ())
				if (go.activeInHierarchy)
					foreach (Component component in go.components.ToArray ())
						Wake (component);
		}

		/// <summary>
		/// One frame: time goes on by dt times timeScale, trigger physics (none while time stands, as in
		/// Unity), Update, coroutines, value polls, then the destroys that are due.
		/// </summary>
		public static void Frame (float dt)
		{
			Time.frame++;
			Time.unscaledTime += dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			if (Time.deltaTime > 0)
				Physics ();
			foreach (GameObject go in objects.ToArray ())
				foreach (Component component in go.components.ToArray ())
					if (component is MonoBehaviour behaviour && behaviour.awoken && behaviour.enabled && !go.destroyed && go.activeInHierarchy)
						Send (behaviour, "Update");
			foreach (Routine routine in routines.ToArray ())
				if (routine.frame < Time.frame && routine.wake_time <= Time.time + 1e-6 && routines.Contains (routine))
					Step (routine);
			foreach (Action poll in polls.ToArray ())
				Guard (poll);
			foreach (var (go, time) in destroy_list.ToArray ())
				if (time <= Time.time + 1e-6) {
					destroy_list.Remove ((go, time));
					Kill (go);
				}
		}

		internal static void Send (MonoBehaviour behaviour, string message, params object[] args)
		{
			var key = (behaviour.GetType (), message);
			if (!messages.TryGetValue (key, out MethodInfo method))
				messages [key] = method = behaviour.GetType ().GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null)
				Guard (() => method.Invoke (behaviour, method.GetParameters ().Length == 0 ? null : args));
		}

		/// <summary>
		/// As in Unity, an exception in a callback is printed and the frame goes on.
		/// </summary>
		private static void Guard (Action action)
		{
			try {
				action ();
			} catch (Exception e) {
				Console.WriteLine ((e as TargetInvocationException)?.InnerException ?? e);
			}
		}

		private static void Wake (Component component)
		{
			if (!(component is MonoBehaviour behaviour))
				return;
			if (!behaviour.awoken) {
				behaviour.awoken = true;
				Send (behaviour, "Awake");
			}
			if (behaviour.enabled && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
				Send (behaviour, "OnEnable");
		}

		internal static void Added (Component component)
		{
			// As Unity does, a new component gets new instances for its null serialized lists and
			// [Serializable] classes before it wakes.
			foreach (FieldInfo field in SerializedFields (component.GetType ()))
				if (field.GetValue (component) == null && IsDataClass (field.FieldType))
					field.SetValue (component, Activator.CreateInstance (field.FieldType));
			if (started && component is MonoBehaviour && !component.gameObject.asset && component.gameObject.activeInHierarchy)
				Wake (component);
		}

		/// <summary>
		/// Sends OnEnable or OnDisable through the hierarchy; deactivation also stops the coroutines
		/// and drops the trigger contacts of its objects.
		/// </summary>
		internal static void Activate (GameObject go, bool active)
		{
			if (!started || go.asset || go.destroyed)
				return;
			foreach (Component component in go.components.ToArray ()) {
				if (active)
					Wake (component);
				else if (component is MonoBehaviour behaviour && behaviour.awoken && behaviour.enabled)
					Send (behaviour, "OnDisable");
				else if (component is Collider2D collider)
					Drop (collider);
			}
			if (!active)
				routines.RemoveAll (routine => routine.owner.gameObject == go);
			foreach (Transform child in go.transform.children.ToArray ())
				if (child.gameObject.activeSelf)
					Activate (child.gameObject, active);
		}

		internal static void StartCoroutine (MonoBehaviour owner, IEnumerator routine)
		{
			Routine started_routine = new Routine { owner = owner, routine = routine };
			routines.Add (started_routine);
			Step (started_routine);
		}

		private static void Step (Routine routine)
		{
			routine.frame = Time.frame;
			bool running = false;
			Guard (() => running = routine.routine.MoveNext ());
			if (running)
				routine.wake_time = Time.time + ((routine.routine.Current as WaitForSeconds)?.seconds ?? 0);
			else
				routines.Remove (routine);
		}

		internal static void Destroy (GameObject go, float t)
		{
			destroy_list.Add ((go, Time.time + t));
		}

		private static void Kill (GameObject go)
		{
			if (go.destroyed)
				return;
			if (go.activeInHierarchy)
				Activate (go, false);
			go.transform.parent?.children.Remove (go.transform);
			MarkDestroyed (go);
		}

		private static void MarkDestroyed (GameObject go)
		{
			go.destroyed = true;
			objects.Remove (go);
			foreach (Component component in go.components) {
				component.destroyed = true;
				if (component is Collider2D collider)
					Drop (collider);
			}
			routines.RemoveAll (routine => routine.owner.gameObject == go);
			foreach (IDisposable disposable in go.disposables.ToArray ())
				disposable.Dispose ();
			foreach (Transform child in go.transform.children)
				MarkDestroyed (child.gameObject);
		}

		internal static T[] Find<T> () where T : Object
		{
			List<T> found = new List<T> ();
			foreach (GameObject go in objects)
				if (go.activeInHierarchy)
					found.AddRange (go.components.OfType<T> ());
			return found.ToArray ();
		}

		/// <summary>
		/// Instantiate: the copy is a root object of the running scene. Serialized fields are copied;
		/// references into the copied hierarchy point to the copies, other Unity objects are shared,
		/// lists and [Serializable] classes are copied.
		/// </summary>
		internal static GameObject Copy (GameObject original)
		{
			Dictionary<Object, Object> copies = new Dictionary<Object, Object> (ReferenceEqualityComparer.Instance);
			GameObject copy = CopyHierarchy (original, null, copies);
			copy.transform.local_position = original.transform.position;
			foreach (var pair in copies)
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields (pair.Key, pair.Value, copies);
			if (copy.activeSelf)
				Activate (copy, true);
			return copy;
		}

		private static GameObject CopyHierarchy (GameObject original, Transform parent, Dictionary<Object, Object> copies)
		{
			GameObject copy = new GameObject (original.name, original.transform.GetType ());
			copy.tag = original.tag;
			copy.activeSelf = original.activeSelf;
			copies [original] = copy;
			copies [original.transform] = copy.transform;
			if (parent != null)
				copy.transform.parent = parent;
			copy.transform.local_position = original.transform.local_position;
			copy.transform.localScale = original.transform.localScale;
			copy.transform.rotation = original.transform.rotation;
			foreach (Component component in original.components)
				if (!(component is Transform)) {
					Component component_copy = (Component)Activator.CreateInstance (component.GetType ());
					component_copy.game_object = copy;
					copy.components.Add (component_copy);
					copies [component] = component_copy;
				}
			foreach (Transform child in original.transform.children)
				CopyHierarchy (child.gameObject, copy.transform, copies);
			return copy;
		}

		private static void CopyFields (object original, object copy, Dictionary<Object, Object> copies)
		{
			foreach (FieldInfo field in SerializedFields (original.GetType ()))
				field.SetValue (copy, CopyValue (field.GetValue (original), copies));
		}

		private static object CopyValue (object value, Dictionary<Object, Object> copies)
		{
			if (value is Object unity_object)
				return copies.TryGetValue (unity_object, out Object copy) ? copy : unity_object;
			if (value is IList list && value.GetType ().IsGenericType) {
				IList list_copy = (IList)Activator.CreateInstance (value.GetType ());
				foreach (object item in list)
					list_copy.Add (CopyValue (item, copies));
				return list_copy;
			}
			if (value != null && IsDataClass (value.GetType ())) {
				object data_copy = Activator.CreateInstance (value.GetType ());
				CopyFields (value, data_copy, copies);
				return data_copy;
			}
			return value;
		}

		private static IEnumerable<FieldInfo> SerializedFields (Type type)
		{
			for (; type != null && type != typeof(Object); type = type.BaseType)
				foreach (FieldInfo field in type.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((field.Attributes & FieldAttributes.NotSerialized) == 0 && !field.IsInitOnly && (field.IsPublic || field.IsDefined (typeof(SerializeField))))
						yield return field;
		}

		private static bool IsDataClass (Type type)
		{
			return type.IsClass && (type.Attributes & TypeAttributes.Serializable) != 0 && type != typeof(string) && !type.IsArray
				&& !typeof(Delegate).IsAssignableFrom (type) && !typeof(Object).IsAssignableFrom (type);
		}

		/// <summary>
		/// Every two enabled circle colliders on active objects, not on the same body, at least one with
		/// a Rigidbody2D on its body, touch when their x/y distance is at most the sum of their scaled
		/// radii. A body is the nearest object up the hierarchy with a Rigidbody2D, or else the root.
		/// </summary>
		private static void Physics ()
		{
			var colliders = new List<(CircleCollider2D collider, Vector3 position, float radius, GameObject body, bool moving)> ();
			foreach (GameObject go in objects)
				foreach (Component component in go.components)
					if (component is CircleCollider2D collider && Touchable (collider)) {
						Transform body = collider.transform;
						while (body.GetComponent<Rigidbody2D> () == null && body.parent != null)
							body = body.parent;
						colliders.Add ((collider, collider.transform.position, collider.radius * collider.transform.lossyScale.x, body.gameObject,
							body.GetComponent<Rigidbody2D> () != null));
					}

			HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)> ();
			var events = new List<((Collider2D, Collider2D) pair, string message)> ();
			foreach (var a in colliders.Where (c => c.moving))
				foreach (var b in colliders) {
					float dx = a.position.x - b.position.x, dy = a.position.y - b.position.y, r = a.radius + b.radius;
					if (a.body == b.body || dx * dx + dy * dy > r * r)
						continue;
					var pair = a.collider.id < b.collider.id ? (a.collider, b.collider) : (b.collider, a.collider);
					if (touching.Add (pair))
						events.Add ((pair, contacts.Contains (pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D"));
				}
			foreach (var pair in contacts)
				if (!touching.Contains (pair) && Touchable (pair.Item1) && Touchable (pair.Item2))
					events.Add ((pair, "OnTriggerExit2D"));
			contacts = touching;

			foreach (var (pair, message) in events) {
				if (message != "OnTriggerExit2D" && !contacts.Contains (pair))
					continue;
				SendTrigger (pair.Item1, pair.Item2, message);
				SendTrigger (pair.Item2, pair.Item1, message);
			}
		}

		private static void SendTrigger (Collider2D receiver, Collider2D other, string message)
		{
			if (!Touchable (receiver) || !Touchable (other))
				return;
			foreach (Component component in receiver.gameObject.components.ToArray ())
				if (component is MonoBehaviour behaviour && behaviour.awoken && behaviour.enabled)
					Send (behaviour, message, other);
		}

		private static bool Touchable (Collider2D collider)
		{
			return !collider.destroyed && collider.enabled && !collider.gameObject.asset && collider.gameObject.activeInHierarchy;
		}

		internal static void Drop (Collider2D collider)
		{
			contacts.RemoveWhere (pair => ReferenceEquals (pair.Item1, collider) || ReferenceEquals (pair.Item2, collider));
		}
	}
}
