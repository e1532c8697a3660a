using System;
using UnityEngine;

public class GUIBackground : MonoBehaviour
{
	public string resourcePath;

	public bool localResource;

	public bool reposition = true;

	private static bool initialized = false;

	private void transposeTransform(GUITexture change)
	{
		if (change == null)
		{
			return;
		}
		if (reposition)
		{
			float num = (float)Screen.width / 480f;
			float num2 = (float)Screen.height / 320f;
			change.pixelInset = new Rect(-240f * num, -160f * num2, (float)Screen.width, (float)Screen.height);
		}
		else
		{
			change.pixelInset = new Rect(0f, 0f, (float)Screen.width, (float)Screen.height);
		}
	}

	public void HideMainMessage()
	{
		if (base.guiTexture.texture != null)
		{
			base.guiTexture.texture = new Texture2D(1, 1);
		}
		base.gameObject.active = false;
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	public void ShowMainMessage()
	{
		if (base.guiTexture.texture == null)
		{
			Texture2D texture2 = LoadMissionScreenFromCache();
			if (texture2 != null)
			{
				base.guiTexture.texture = texture2;
				if (!initialized)
				{
					base.Invoke("transposeMe", 0.2f);
				}
				else
				{
					transposeTransform(base.guiTexture);
				}
			}
		}
		else
		{
			base.guiTexture.texture = LoadMissionScreenFromCache();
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
		transposeTransform(base.guiTexture);
	}
}
