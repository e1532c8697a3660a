/*
 * Prepares the level in Awake and then adapts the visual load to the frame rate. Awake hides the
 * loading and intro objects, registers the two airport objects with the MissionManager, picks the
 * terrain shaders and textures, and loads the clouds' weather. Update counts frames over a window
 * of timeInterval seconds. When the window average is below 15 fps it turns off one costly
 * feature, and above 20 fps it brings clouds or trees back. When a GUIText is attached and
 * enabled, it also shows a colour-coded fps readout.
 */
using UnityEngine;

public class HUDFPS : MonoBehaviour
{
	public float updateInterval = 0.5f;

	public float fpsIn5Secs = 50f;

	public SetScreen screenManager;

	private float timeIntervalLeft;

	/// <summary>
	/// Starts at 5 seconds and is raised to 10 once a feature has been turned back on.
	/// </summary>
	public float timeInterval = 5f;

	public GameObject airport;

	public GameObject airportEnemy;

	public GameObject clouds;

	public GameObject trees;

	public GameObject shadows;

	private float accum;

	private int frames;

	private float timeleft;

	/// <summary>
	/// Frames counted in the current window. They are divided by timeInterval, not by the measured
	/// elapsed time, to get fpsIn5Secs.
	/// </summary>
	private int framesIn5Secs;

	private void Awake()
	{
		if (GameObject.Find("loadingmsg") != null)
		{
			GameObject.Find("loadingmsg").SetActiveRecursively(false);
		}
		GameObject.Find("IntroCamera").SetActiveRecursively(false);
		((MissionManager)GameObject.Find("MissionManager").GetComponent(typeof(MissionManager))).objectList["airport"] = airport;
		((MissionManager)GameObject.Find("MissionManager").GetComponent(typeof(MissionManager))).objectList["airportenemy"] = airportEnemy;
		Debug.Log("Hudfps begin");
		if (!SmartFoxManager.Instance.displayTerrainDetail)
		{
			// Without terrain detail, all four terrain pieces use an unlit shader.
			GameObject.Find("terrain1").renderer.material.shader = Shader.Find("Unlit/Texture");
			GameObject.Find("terrain2").renderer.material.shader = Shader.Find("Unlit/Texture");
			GameObject.Find("terrain3").renderer.material.shader = Shader.Find("Unlit/Texture");
			GameObject.Find("terrain4").renderer.material.shader = Shader.Find("Unlit/Texture");
		}
		if (SmartFoxManager.terrain == TerrainType.Rain)
		{
			// Each terrain piece gets its own texture, named terrain_<set>_x<x>y<y>; for example,
			// terrain2 on rain terrain loads terrain_water_x0y1.
			GameObject.Find("terrain1").renderer.sharedMaterial.mainTexture = LoadTerrainFromCache("water", 1, 1);
			GameObject.Find("terrain2").renderer.sharedMaterial.mainTexture = LoadTerrainFromCache("water", 0, 1);
			GameObject.Find("terrain3").renderer.sharedMaterial.mainTexture = LoadTerrainFromCache("water", 1, 0);
			GameObject.Find("terrain4").renderer.sharedMaterial.mainTexture = LoadTerrainFromCache("water", 0, 0);
		}
		else if (SmartFoxManager.terrain == TerrainType.Snow)
		{
			GameObject.Find("terrain1").renderer.sharedMaterial.mainTexture = LoadTerrainFromCache("snow", 1, 1);
			GameObject.Find("terrain2").renderer.sharedMaterial.mainTexture = LoadTerrainFromCache("snow", 0, 1);
			GameObject.Find("terrain3").renderer.sharedMaterial.mainTexture = LoadTerrainFromCache("snow", 1, 0);
			GameObject.Find("terrain4").renderer.sharedMaterial.mainTexture = LoadTerrainFromCache("snow", 0, 0);
		}
		else
		{
			GameObject.Find("terrain1").renderer.sharedMaterial.mainTexture = LoadTerrainFromCache("land", 1, 1);
			GameObject.Find("terrain2").renderer.sharedMaterial.mainTexture = LoadTerrainFromCache("land", 0, 1);
			GameObject.Find("terrain3").renderer.sharedMaterial.mainTexture = LoadTerrainFromCache("land", 1, 0);
			GameObject.Find("terrain4").renderer.sharedMaterial.mainTexture = LoadTerrainFromCache("land", 0, 0);
		}
		clouds.GetComponent<CloudC>().LoadWeather();
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	private Texture2D LoadTerrainFromCache(string weather, int x, int y)
	{
		if (SmartFoxManager.assets != null)
		{
			// With no asset bundle loaded this returns null, and the terrain piece's main texture
			// is set to null.
			return (Texture2D)SmartFoxManager.assets.Load("terrain_" + weather + "_x" + x + "y" + y);
		}
		return null;
	}

	private void Start()
	{
		Debug.Log("hudfps starts");
		timeleft = updateInterval;
		timeIntervalLeft = timeInterval;
	}

	private void Update()
	{
		timeIntervalLeft -= Time.deltaTime;
		framesIn5Secs++;
		if (timeIntervalLeft <= 0f)
		{
			// For example, 60 frames in a 5-second window give 12 fps, which is below 15 and drops
			// one feature.
			fpsIn5Secs = framesIn5Secs / timeInterval;
			framesIn5Secs = 0;
			timeIntervalLeft = timeInterval;
			if (fpsIn5Secs < 15f)
			{
				// Only the first matching branch runs, so one feature is dropped per window:
				// shadows, then trees, then clouds, then maxsnow lowered by 3 but not below 0.
				if (SmartFoxManager.Instance.displayProjector && shadows != null && shadows.active)
				{
					shadows.SetActiveRecursively(false);
				}
				else if (SmartFoxManager.Instance.displayTrees && trees != null && trees.active)
				{
					trees.SetActiveRecursively(false);
				}
				else if (SmartFoxManager.Instance.displayClouds && clouds != null && clouds.active)
				{
					clouds.SetActiveRecursively(false);
				}
				else if (SmartFoxManager.weather == WeatherType.Snow && screenManager != null)
				{
					screenManager.maxsnow = Mathf.Max(0, screenManager.maxsnow - 3);
				}
			}
			else if (fpsIn5Secs > 20f)
			{
				if (SmartFoxManager.Instance.displayClouds && clouds != null && !clouds.active)
				{
					clouds.SetActiveRecursively(true);
					// After a feature is restored, the window grows to 10 seconds before the next
					// check.
					timeInterval = 10f;
					timeIntervalLeft = timeInterval;
				}
				else if (SmartFoxManager.Instance.displayTrees && trees != null && !trees.active)
				{
					trees.SetActiveRecursively(true);
					timeInterval = 10f;
					timeIntervalLeft = timeInterval;
				}
			}
		}
		if (guiText && guiText.enabled)
		{
			timeleft -= Time.deltaTime;
			// Summing timeScale/deltaTime each frame and dividing by the frame count gives the
			// mean instantaneous fps; for example, 0.02-second frames at timeScale 1 add 50 each.
			accum += Time.timeScale / Time.deltaTime;
			frames++;
			if (timeleft <= 0f)
			{
				float fps = accum / frames;
				guiText.text = $"{fps:F2} FPS {fpsIn5Secs:F2} AVG";
				// The readout is red below 10 fps, yellow below 30 fps and green otherwise.
				if (fps < 10f)
				{
					guiText.material.color = Color.red;
				}
				else if (fps < 30f)
				{
					guiText.material.color = Color.yellow;
				}
				else
				{
					guiText.material.color = Color.green;
				}
				timeleft = updateInterval;
				accum = 0f;
				frames = 0;
			}
		}
	}
}
