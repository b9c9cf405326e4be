/*
 * Builds the name shown for a player. A null nickname becomes the localised guest label followed
 * by the numeric UID.
 */
using System;

public class PlayerNicknameUtil {
	public static string GetNicknameForDisplay(UserDTO player) {
		return GetNicknameForDisplay(player.GolfNickname, player.GolfUID);
	}

	public static string GetNicknameForDisplay(string golfNickname, long golfUID) {
		if (golfNickname == null) {
			// If the localisation service is unavailable, only the UID is shown. For UID 42, the
			// result is "42". An empty, non-null nickname is returned as is.
			string guestText = ObvoVan.Gem.HasInstance && ObvoVan.Gem.Localise != null ? ObvoVan.Gem.Localise.Get(LocaliseConstants.GUEST) : String.Empty;
			return guestText + golfUID;
		}
		return golfNickname;
	}
}
