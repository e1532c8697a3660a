/*
 * Shows a full-screen GUITexture loaded either from Resources or from SmartFoxManager.assets, and
 * releases it again when the object is disabled. Enabling loads the texture and sizes it to the
 * screen. Disabling swaps in a 1x1 texture, deactivates the object and asks Unity to free unused
 * assets.
 */
using UnityEngine;

public class GUIBackground : MonoBehaviour
{
	public string resourcePath;

	public bool localResource;

	public bool reposition = true;

	/// <summary>
	/// Static, so it is shared by every instance; OnEnable sets it before calling ShowMainMessage.
	/// </summary>
	private static bool initialized = false;

	private void transposeTransform(GUITexture change)
	{
		if (change == null)
		{
			return;
		}
		if (reposition)
		{
			// With reposition on, the inset is shifted by half the screen size: on 960x640 the
			// scale is 2, so the rect starts at (-480, -320).
			float scaleX = Screen.width / 480f;
			float scaleY = Screen.height / 320f;
			change.pixelInset = new Rect(-240f * scaleX, -160f * scaleY, Screen.width, Screen.height);
		}
		else
		{
			change.pixelInset = new Rect(0f, 0f, Screen.width, Screen.height);
		}
	}

	public void HideMainMessage()
	{
		if (guiTexture.texture != null)
		{
			guiTexture.texture = new Texture2D(1, 1);
		}
		gameObject.active = false;
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	public void ShowMainMessage()
	{
		if (guiTexture.texture == null)
		{
			Texture2D missionScreen = LoadMissionScreenFromCache();
			if (missionScreen != null)
			{
				guiTexture.texture = missionScreen;
				if (!initialized)
				{
					Invoke("transposeMe", 0.2f);
				}
				else
				{
					transposeTransform(guiTexture);
				}
			}
		}
		else
		{
			// A texture that is already set is reloaded but not resized again.
			guiTexture.texture = LoadMissionScreenFromCache();
		}
	}

	private Texture2D LoadMissionScreenFromCache()
	{
		if (localResource)
		{
			return (Texture2D)Resources.Load(resourcePath);
		}
		if (SmartFoxManager.assets != null)
		{
			return (Texture2D)SmartFoxManager.assets.Load(resourcePath);
		}
		return null;
	}

	private void OnDisable()
	{
		HideMainMessage();
	}

	private void OnEnable()
	{
		initialized = true;
		ShowMainMessage();
	}

	public void transposeMe()
	{
		initialized = true;
		transposeTransform(guiTexture);
	}
}
