// Stand-in for the ad network SDK: showing an interstitial records the placement in Shown (for
// tests to read) and returns at once. The record clears on StandInPlayer.Resetting.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Ads
{
	public static class AdNetwork
	{
		private static readonly List<string> s_shown = new List<string>();

		/// <summary>The placements shown, oldest first.</summary>
		public static readonly ReadOnlyCollection<string> Shown = s_shown.AsReadOnly();

		static AdNetwork()
		{
			StandInPlayer.Resetting += () => s_shown.Clear();
		}

		public static void ShowInterstitial(string placement)
		{
			s_shown.Add(placement);
			Debug.Log("AdNetwork: interstitial shown at " + placement);
		}
	}
}
