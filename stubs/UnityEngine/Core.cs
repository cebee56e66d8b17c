// Stand-in for the Unity engine's values and services (UnityEngine: Vector3, Quaternion, Color, Mathf,
// Random, Time, Input, KeyCode, Application, PlayerPrefs, WaitForSeconds, the field attributes) and
// for UnityEngine.SceneManagement. Unity is not rebuilt here: this is a plain stand-in that lets the
// game's scripts run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	[Serializable]
	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 one { get { return new Vector3 (1, 1, 1); } }

		public static Vector3 up { get { return new Vector3 (0, 1, 0); } }

		public static Vector3 right { get { return new Vector3 (1, 0, 0); } }

		public static Vector3 forward { get { return new Vector3 (0, 0, 1); } }

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }

		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }

		public static Vector3 operator * (Vector3 a, float k) { return new Vector3 (a.x * k, a.y * k, a.z * k); }

		public static Vector3 operator * (float k, Vector3 a) { return a * k; }

		public static float Distance (Vector3 a, Vector3 b)
		{
			Vector3 d = a - b;
			return Mathf.Sqrt (d.x * d.x + d.y * d.y + d.z * d.z);
		}

		/// <summary>
		/// As in Unity, a vector too short to have a direction normalizes to zero.
		/// </summary>
		public static Vector3 Normalize (Vector3 v)
		{
			float length = Distance (v, new Vector3 ());
			return length > 1e-5f ? v * (1 / length) : new Vector3 ();
		}

		public static Vector3 Scale (Vector3 a, Vector3 b) { return new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z); }

		internal static Vector3 Divide (Vector3 a, Vector3 b)
		{
			return new Vector3 (b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}

		public override string ToString ()
		{
			return string.Format (System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}

	[Serializable]
	public struct Quaternion
	{
		public float x, y, z, w;

		public static Quaternion identity { get { return new Quaternion { w = 1 }; } }

		/// <summary>
		/// Rotates about z, then x, then y, as Unity does.
		/// </summary>
		public static Quaternion Euler (Vector3 euler)
		{
			const float to_radians = (float)Math.PI / 180;
			var q = System.Numerics.Quaternion.CreateFromYawPitchRoll (euler.y * to_radians, euler.x * to_radians, euler.z * to_radians);
			return new Quaternion { x = q.X, y = q.Y, z = q.Z, w = q.W };
		}
	}

	[Serializable]
	public struct Color
	{
		public float r, g, b, a;

		public Color (float r, float g, float b, float a = 1)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color (1, 1, 1); } }
	}

	public static class Mathf
	{
		public static float Sqrt (float f) { return (float)Math.Sqrt (f); }

		public static float Abs (float f) { return Math.Abs (f); }

		public static float Pow (float f, float p) { return (float)Math.Pow (f, p); }

		public static float Clamp (float value, float min, float max) { return value < min ? min : value > max ? max : value; }
	}

	public static class Random
	{
		private static System.Random random = new System.Random ();

		public static void InitState (int seed)
		{
			random = new System.Random (seed);
		}

		public static float value { get { return (float)random.NextDouble (); } }

		public static float Range (float min, float max)
		{
			return min + (float)random.NextDouble () * (max - min);
		}

		/// <summary>
		/// The maximum is exclusive; an empty range gives min, as in Unity.
		/// </summary>
		public static int Range (int min, int max)
		{
			return max > min ? random.Next (min, max) : min;
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1;
		public static float unscaledTime { get; internal set; }
		internal static double time;
		internal static int frame;
	}

	public enum KeyCode
	{
		Tab = 9
	}

	public static class Input
	{
		private static readonly Dictionary<KeyCode, int> down_frames = new Dictionary<KeyCode, int> ();

		public static bool GetKeyDown (KeyCode key)
		{
			return down_frames.TryGetValue (key, out int frame) && frame == Time.frame;
		}

		/// <summary>
		/// For the host: the key is down during the next frame.
		/// </summary>
		public static void SetKeyDown (KeyCode key)
		{
			down_frames [key] = Time.frame + 1;
		}
	}

	public static class Application
	{
		/// <summary>
		/// The renderer is not rebuilt: this writes a blank (transparent) 1 x 1 PNG under the given name.
		/// </summary>
		public static void CaptureScreenshot (string filename)
		{
			File.WriteAllBytes (filename, Convert.FromBase64String (
				"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII="));
		}
	}

	/// <summary>
	/// Kept in the file that PLAYER_PREFS names (PlayerPrefs.json by default); a host or test may point
	/// file elsewhere.
	/// </summary>
	public static class PlayerPrefs
	{
		public static string file = Environment.GetEnvironmentVariable ("PLAYER_PREFS") ?? "PlayerPrefs.json";
		private static string loaded_file;
		private static Dictionary<string, string> prefs;

		private static Dictionary<string, string> Prefs {
			get {
				if (loaded_file != file) {
					loaded_file = file;
					prefs = File.Exists (file) ? JsonSerializer.Deserialize<Dictionary<string, string>> (File.ReadAllText (file)) : new Dictionary<string, string> ();
				}
				return prefs;
			}
		}

		public static bool HasKey (string key) { return Prefs.ContainsKey (key); }

		public static int GetInt (string key) { return Prefs.TryGetValue (key, out string value) ? int.Parse (value) : 0; }

		public static string GetString (string key) { return Prefs.TryGetValue (key, out string value) ? value : ""; }

		public static void SetInt (string key, int value) { SetString (key, value.ToString ()); }

		public static void SetString (string key, string value)
		{
			Prefs [key] = value;
			File.WriteAllText (file, JsonSerializer.Serialize (prefs));
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds (float seconds)
		{
			this.seconds = seconds;
		}
	}

	[AttributeUsage (AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute (string header)
		{
		}
	}

	[AttributeUsage (AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	[AttributeUsage (AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}
}

namespace UnityEngine.SceneManagement
{
}
