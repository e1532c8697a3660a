/*
 * Slides a GUIText or GUITexture message between three configured positions and hides it when it
 * has flown out. ManualStart parks it at m_OutPosition, picks the font for the current language
 * and schedules ShowMainMessage after timeToStart. ShowMainMessage jumps to m_FromPosition and
 * starts the Fly coroutine toward m_InPosition; with autoStop it also schedules HideMainMessage
 * after timeToStop, which flies to m_OutPosition and deactivates the object. A nonzero
 * missionNumber makes the texture come from the MissionIntro object's mission textures. The motion
 * is eased linearly, by a sine curve or by a Hermite curve.
 */
using System.Collections;
using UnityEngine;

public class GUIFly : MonoBehaviour
{
	public string baseFont = "Cartoon_Regular";

	public string japanFont = "cinecaption_Smaller";

	public InterpolationType m_InterpolationType = InterpolationType.Sinusoidal;

	public FontStyle style;

	public Vector3 m_FromPosition;

	public Vector3 m_InPosition;

	public Vector3 m_OutPosition;

	public float m_TravelTime = 0.5f;

	public float m_DelayToStartTravelingAfterMessageReceived = 0.1f;

	public bool m_StartWithInPosition;

	public bool autoStart;

	public bool autoStop = true;

	public float timeToStart = 1f;

	public float timeToStop = 3f;

	public int missionNumber;

	/// <summary>
	/// Rescales an inset laid out for a 480x320 screen to the current screen. It multiplies the
	/// existing inset, so each call compounds on the previous result.
	/// </summary>
	private void PositionAlter(GUITexture change)
	{
		if (change == null)
		{
			return;
		}
		float scaleX = Screen.width / 480f;
		float scaleY = Screen.height / 320f;
		change.pixelInset = new Rect(change.pixelInset.x * scaleX, change.pixelInset.y * scaleY, change.pixelInset.width * scaleX, change.pixelInset.height * scaleY);
	}

	public void ManualStart()
	{
		// Cancels a hide still pending from an earlier show, so a restart is not cut short by the
		// old timer.
		CancelInvoke("HideMainMessage");
		transform.position = m_OutPosition;
		if (guiText != null)
		{
			if (LanguageScript.defaultLanguage == "jp")
			{
				guiText.font = (Font)Resources.Load(japanFont);
				guiText.material = guiText.font.material;
			}
			else if (baseFont != "Courier" && baseFont != "CourierBold")
			{
				guiText.font = (Font)Resources.Load(baseFont);
				guiText.material = guiText.font.material;
			}
		}
		Invoke("ShowMainMessage", timeToStart);
	}

	private void OnDisable()
	{
		transform.position = m_OutPosition;
	}

	private void Start()
	{
		transform.position = m_FromPosition;
		if (missionNumber == 0)
		{
			PositionAlter(guiTexture);
		}
		if (autoStart)
		{
			ManualStart();
		}
	}

	public void SetTextAndBegin(string s)
	{
		SetText(s, Color.white);
		ManualStart();
		gameObject.active = true;
	}

	public void SetTextAndBegin(string s, Color c)
	{
		SetText(s, c);
		ManualStart();
		gameObject.active = true;
	}

	public void SetText(string s)
	{
		SetText(s, Color.white);
	}

	public void SetText(string s, Color c)
	{
		guiText.text = s;
		guiText.material.color = c;
	}

	private IEnumerator Fly(bool flyIn)
	{
		Vector3 targetPosition = flyIn ? m_InPosition : m_OutPosition;
		float startTime = Time.time;
		Vector3 startPosition = transform.position;

		// The fraction of elapsed travel time runs from 0 toward 1. The loop exits before reaching
		// 1, so the assignment after it snaps to the exact target.
		while (Time.time < startTime + m_TravelTime)
		{
			switch (m_InterpolationType)
			{
			case InterpolationType.Linear:
				transform.position = Vector3.Lerp(startPosition, targetPosition, (Time.time - startTime) / m_TravelTime);
				break;
			case InterpolationType.Sinusoidal:
				transform.position = Sinerp(startPosition, targetPosition, (Time.time - startTime) / m_TravelTime);
				break;
			case InterpolationType.Hermite:
				transform.position = Hermite(startPosition, targetPosition, (Time.time - startTime) / m_TravelTime);
				break;
			}
			yield return 0;
		}

		transform.position = targetPosition;
		// Only the outward flight clears a mission texture and deactivates the object.
		if (!flyIn)
		{
			if (missionNumber != 0)
			{
				guiTexture.texture = new Texture2D(1, 1);
			}
			gameObject.active = false;
		}
	}

	public void ShowMainMessage()
	{
		transform.position = m_FromPosition;
		// Mission number n uses texture index n-1. The inset is rescaled only when no texture was
		// set yet, because PositionAlter compounds.
		if (missionNumber != 0)
		{
			if (guiTexture.texture == null)
			{
				guiTexture.texture = GameObject.Find("MissionIntro").GetComponent<MissionIntroScript>().getMissionTexture(missionNumber - 1);
				PositionAlter(guiTexture);
			}
			else
			{
				guiTexture.texture = GameObject.Find("MissionIntro").GetComponent<MissionIntroScript>().getMissionTexture(missionNumber - 1);
			}
		}
		gameObject.active = true;
		StartCoroutine(Fly(true));
		if (autoStop)
		{
			Invoke("HideMainMessage", timeToStop);
		}
	}

	public void HideMainMessage()
	{
		// An inactive object is left where it is and gets no outward flight.
		if (gameObject.active)
		{
			StartCoroutine(Fly(false));
		}
	}

	private static Vector3 Sinerp(Vector3 start, Vector3 end, float value)
	{
		return new Vector3(Sinerp(start.x, end.x, value), Sinerp(start.y, end.y, value), Sinerp(start.z, end.z, value));
	}

	private static Vector3 Hermite(Vector3 start, Vector3 end, float value)
	{
		return new Vector3(Hermite(start.x, end.x, value), Hermite(start.y, end.y, value), Hermite(start.z, end.z, value));
	}

	private static float Sinerp(float start, float end, float value)
	{
		// Ease-out curve: at v = 0.5, sin(v·π/2) is about 0.707, so the motion is over two thirds
		// done at half time.
		return Mathf.Lerp(start, end, Mathf.Sin(value * Mathf.PI * 0.5f));
	}

	private static float Hermite(float start, float end, float value)
	{
		// Smoothstep 3v²−2v³: v = 0.5 gives 0.5, with zero slope at both ends, so the motion eases
		// in and out.
		return Mathf.Lerp(start, end, value * value * (3f - 2f * value));
	}

	public enum InterpolationType
	{
		Linear,
		Sinusoidal,
		Hermite
	}
}
