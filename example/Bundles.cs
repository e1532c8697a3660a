// The downloadable asset bundles the game asks for: blank placeholder art under the names the scripts
// load, and (in the main bundle) the model prefabs.
using UnityEngine;

public static class Bundles {
	public static void Register () {
		AssetBundle main = new AssetBundle();
		for (int m = 1; m <= 7; m++) {
			Blank(main, "m" + m + "screenshot");
			Blank(main, "m" + m + "screenshotBig");
		}
		foreach (string weather in new string[] { "land", "water", "snow" }) {
			for (int x = 0; x < 2; x++) {
				for (int y = 0; y < 2; y++) {
					Blank(main, "terrain_" + weather + "_x" + x + "y" + y);
				}
			}
		}
		Prefabs.Register(main);
		WWW.Register(SmartFoxManager.assetLink, main);
		WWW.Register(SmartFoxManager.assetLinkScenes, new AssetBundle());
	}

	private static void Blank (AssetBundle bundle, string name) {
		bundle.Add(name, () => new Texture2D(1, 1));
	}
}
