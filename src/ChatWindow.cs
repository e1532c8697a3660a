/*
 * Keeps the six most recent chat and system lines and draws them at the top left in 16-pixel rows.
 * When the keyboard is enabled, it also shows a text field whose Send button posts non-empty text
 * through SmartFoxManager. Each public Add method formats its arguments into a single line and
 * passes it to Add, which also writes that line to SmartFoxManager.Log.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChatWindow : MonoBehaviour {
	private static ChatWindow instance;
	private List<string> lines = new List<string>();
	private bool keyboard;
	private string typing = "";

	public static ChatWindow Instance () {
		return instance;
	}

	void Awake () {
		// Instance returns whichever ChatWindow ran Awake most recently, and null before any has.
		instance = this;
	}

	private void Add (string line) {
		lines.Add(line);
		// Adding a seventh line drops the oldest one, so the list never holds more than six.
		if (lines.Count > 6) lines.RemoveAt(0);
		SmartFoxManager.Log("chat: " + line);
	}

	public void EnableKeyboard (bool enable) {
		keyboard = enable;
	}

	public void AddSystemMessage (string message) {
		Add(message);
	}

	public void AddPlayerJoinMessage (string player, bool friend, string message) {
		Add(player + " " + message);
	}

	public void AddPlayerLeftMessage (string player, bool friend, string message) {
		Add(player + " " + message);
	}

	public void AddSystemIdentityMessage (string player, bool friend, string message) {
		Add(message + player);
	}

	public void AddSystemDualIdentityMessage (string player, string by, bool friend, bool byFriend, string message, string extra) {
		Add(player + message + by + extra);
	}

	public void AddPromotionMessage (string message) {
		Add(message);
	}

	public void AddChatMessage (string player, bool friend, string message) {
		Add(player + ": " + message);
	}

	public void AddLevelUpMessage (string player, bool friend, int rank) {
		Add(player + " " + LanguageScript.getLanguage("LevelUp") + " " + Ranks.getRankName(rank));
	}

	public void OnGUI () {
		for (int i = 0; i < lines.Count; i++) {
			GUI.Label(new Rect(5, 5 + i * 16, 300, 16), lines[i]);
		}
		if (!keyboard) {
			return;
		}
		GUI.SetNextControlName("Chat");
		typing = GUI.TextField(new Rect(5, 110, 200, 20), typing);
		// The Send button is drawn every frame. Empty text is simply not sent, and the field is
		// cleared only after a successful send.
		if (GUI.Button(new Rect(210, 110, 50, 20), LanguageScript.getLanguage("Send")) && typing != "") {
			SmartFoxManager.SendPublicMessage(typing);
			typing = "";
		}
	}
}
