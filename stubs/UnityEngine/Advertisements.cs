// Stand-in for Unity Ads (UnityEngine.Advertisements). Ads are not rebuilt here: every placement is
// always ready, and showing one prints its name.
using System;

namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		public static bool IsReady (string placementId)
		{
			return true;
		}

		public static void Show (string placementId)
		{
			Console.WriteLine ("Ad shown: " + placementId);
		}
	}
}
