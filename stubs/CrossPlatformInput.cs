// Stand-in for Standard Assets' cross-platform input (UnityStandardAssets.CrossPlatformInput): the
// axes and buttons that the on-screen stick and buttons set, read by the scripts.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
	public static class CrossPlatformInputManager
	{
		private static readonly Dictionary<string, float> axes = new Dictionary<string, float> ();
		private static readonly Dictionary<string, int> down_frames = new Dictionary<string, int> ();

		public static float GetAxis (string name)
		{
			return axes.TryGetValue (name, out float value) ? value : 0;
		}

		public static void SetAxis (string name, float value)
		{
			axes [name] = value;
		}

		public static bool GetButtonDown (string name)
		{
			return down_frames.TryGetValue (name, out int frame) && frame == Time.frame;
		}

		/// <summary>
		/// The button is down during the next frame.
		/// </summary>
		public static void SetButtonDown (string name)
		{
			down_frames [name] = Time.frame + 1;
		}
	}
}
