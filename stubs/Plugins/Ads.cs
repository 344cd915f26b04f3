/*
 * Stand-ins for the ad and push services (Nend banners and interstitial, GrowthPush): there is no
 * ad or push server here, so they print what they would show or send.
 */
using System;
using UnityEngine;

namespace NendUnityPlugin.AD
{
	public class NendAdBanner : MonoBehaviour
	{
		[NonSerialized] bool shown;

		public void Show() { if (!shown) Debug.Log("[ad] banner " + name + " shown"); shown = true; }

		public void Hide() { if (shown) Debug.Log("[ad] banner " + name + " hidden"); shown = false; }
	}

	public class NendAdInterstitial : MonoBehaviour
	{
		public static NendAdInterstitial Instance { get; private set; }

		void Awake() { Instance = this; }

		/// <summary>
		/// Load only logs the spot id and ignores the API key. The Nend plugin requests an ad from
		/// its server instead.
		/// </summary>
		public void Load(string apiKey, string spotId) { Debug.Log("[ad] interstitial loaded " + spotId); }

		public void Show() { Debug.Log("[ad] interstitial shown"); }

		public void Show(string spotId) { Debug.Log("[ad] interstitial shown " + spotId); }
	}
}

public static class GrowthPush
{
	public enum Environment { Unknown, Development, Production }

	public static void Initialize(int applicationId, string secret, Environment environment, bool debug, string senderId)
	{
		Debug.Log("[push] initialized " + applicationId + " " + environment);
	}

	public static void TrackEvent(string name) { Debug.Log("[push] event " + name); }

	public static void SetDeviceTags() { Debug.Log("[push] device tags"); }

	public static void ClearBadge() { Debug.Log("[push] badge cleared"); }
}

namespace AOT
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type) { }
	}
}
