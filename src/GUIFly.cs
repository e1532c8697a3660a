using System;
using System.Collections;
using UnityEngine;

public class GUIFly : MonoBehaviour
{
	public string baseFont = "Cartoon_Regular";

	public string japanFont = "cinecaption_Smaller";

	public GUIFly.InterpolationType m_InterpolationType = GUIFly.InterpolationType.Sinusoidal;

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

	private void PositionAlter(GUITexture change)
	{
		if (change == null)
		{
			return;
		}
		float num = (float)Screen.width / 480f;
		float num2 = (float)Screen.height / 320f;
		change.pixelInset = new Rect(change.pixelInset.x * num, change.pixelInset.y * num2, change.pixelInset.width * num, change.pixelInset.height * num2);
	}

	public void ManualStart()
	{
		base.CancelInvoke("HideMainMessage");
		base.transform.position = m_OutPosition;
		if (base.guiText != null)
		{
			if (LanguageScript.defaultLanguage == "jp")
			{
				base.guiText.font = (Font)Resources.Load(japanFont);
				base.guiText.material = base.guiText.font.material;
			}
			else if (baseFont != "Courier" && baseFont != "CourierBold")
			{
				base.guiText.font = (Font)Resources.Load(baseFont);
				base.guiText.material = base.guiText.font.material;
			}
		}
		base.Invoke("ShowMainMessage", timeToStart);
	}

	private void OnDisable()
	{
		base.transform.position = m_OutPosition;
	}

	private void Start()
	{
		base.transform.position = m_FromPosition;
		if (missionNumber == 0)
		{
			PositionAlter(base.guiTexture);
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
		base.gameObject.active = true;
	}

	public void SetTextAndBegin(string s, Color c)
	{
		SetText(s, c);
		ManualStart();
		base.gameObject.active = true;
	}

	public void SetText(string s)
	{
		SetText(s, Color.white);
	}

	public void SetText(string s, Color c)
	{
		base.guiText.text = s;
		base.guiText.material.color = c;
	}

	private IEnumerator Fly(bool flyIn)
	{
		Vector3 targetPosition = flyIn ? m_InPosition : m_OutPosition;
		float startTime = Time.time;
		Vector3 startPosition = base.transform.position;

		while (Time.time < startTime + m_TravelTime)
		{
			switch (m_InterpolationType)
			{
			case InterpolationType.Linear:
				base.transform.position = Vector3.Lerp(startPosition, targetPosition, (Time.time - startTime) / m_TravelTime);
				break;
			case InterpolationType.Sinusoidal:
				base.transform.position = Sinerp(startPosition, targetPosition, (Time.time - startTime) / m_TravelTime);
				break;
			case InterpolationType.Hermite:
				base.transform.position = Hermite(startPosition, targetPosition, (Time.time - startTime) / m_TravelTime);
				break;
			}
			yield return 0;
		}

		base.transform.position = targetPosition;
		if (!flyIn)
		{
			if (missionNumber != 0)
			{
				base.guiTexture.texture = new Texture2D(1, 1);
			}
			base.gameObject.active = false;
		}
	}

	public void ShowMainMessage()
	{
		base.transform.position = m_FromPosition;
		if (missionNumber != 0)
		{
			if (base.guiTexture.texture == null)
			{
				base.guiTexture.texture = GameObject.Find("MissionIntro").GetComponent<MissionIntroScript>().getMissionTexture(missionNumber - 1);
				PositionAlter(base.guiTexture);
			}
			else
			{
				base.guiTexture.texture = GameObject.Find("MissionIntro").GetComponent<MissionIntroScript>().getMissionTexture(missionNumber - 1);
			}
		}
		base.gameObject.active = true;
		base.StartCoroutine(Fly(true));
		if (autoStop)
		{
			base.Invoke("HideMainMessage", timeToStop);
		}
	}

	public void HideMainMessage()
	{
		if (base.gameObject.active)
		{
			base.StartCoroutine(Fly(false));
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
		return Mathf.Lerp(start, end, Mathf.Sin(value * ((float)Math.PI) * 0.5f));
	}

	private static float Hermite(float start, float end, float value)
	{
		return Mathf.Lerp(start, end, value * value * (3f - 2f * value));
	}

	public enum InterpolationType
	{
		Linear,
		Sinusoidal,
		Hermite
	}
}
