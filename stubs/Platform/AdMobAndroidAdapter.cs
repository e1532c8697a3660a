// Stand-in for the AdMob ads plug-in: shows no ad, only logs what was asked.
using UnityEngine;

public static class AdMobAndroidAdapter
{
	public static void DisplayLoadingAd(GUIText loading) { Debug.Log("AdMob: loading ad"); }
	public static void DisplayMiniAd() { Debug.Log("AdMob: mini ad"); }
	public static void destroyBanner() { }
}
