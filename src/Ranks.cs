/*
 * Maps a numeric rank to a name and a badge texture. Ranks run from 1 to 32 and are clamped, so
 * anything below 1 gives the first rank and anything above 32 gives the last.
 */
using UnityEngine;

public class Ranks {
	private static readonly string[] names = {
		"Recruit", "Private", "Private First Class", "Lance Corporal", "Corporal", "Sergeant", "Staff Sergeant", "Gunnery Sergeant",
		"Master Sergeant", "First Sergeant", "Master Gunnery Sergeant", "Sergeant Major", "Warrant Officer", "Chief Warrant Officer", "Cadet", "Second Lieutenant",
		"First Lieutenant", "Captain", "Major", "Lieutenant Colonel", "Colonel", "Brigadier General", "Major General", "Lieutenant General",
		"General", "Flight Lieutenant", "Squadron Leader", "Wing Commander", "Group Captain", "Air Commodore", "Air Marshal", "Ace of Aces"
	};

	public static string getRankName (int rank) {
		// Rank 0 gives Recruit, and rank 40 gives Ace of Aces.
		return names[Mathf.Clamp(rank, 1, names.Length) - 1];
	}

	public static float getVerticalPos (int rank) {
		return 0f;
	}

	private static readonly Texture2D[] badges = new Texture2D[names.Length];

	public static Texture2D getRankTexture (int rank) {
		int i = Mathf.Clamp(rank, 1, names.Length) - 1;
		if (badges[i] == null) {
			// Each badge is created on first request as a blank 16×16 texture named rank1 to
			// rank32 and reused after that.
			badges[i] = new Texture2D(16, 16) { name = "rank" + (i + 1) };
		}
		return badges[i];
	}
}
