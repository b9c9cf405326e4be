/*
 * In-memory cache of users indexed by three identifiers: key, Facebook ID and golf UID. It is fed
 * by server callbacks from the user connection. Lookups try the main player first, then each index
 * in turn. Adds and updates merge into an existing entry found by any identifier and re-index it
 * when its identifiers change. An identifier counts as absent when it is null, or -1 for the golf
 * UID. The same user object may sit in all three dictionaries at once.
 */
using System.Collections.Generic;

public class UserDB {
	public delegate void SignalOnGetUserHandler (UserDTO userDTO);
	public event SignalOnGetUserHandler SignalOnGetUser;

	public delegate void SignalOnUserStatusesUpdatedHandler (bool hasBeenUpdated);
	public event SignalOnUserStatusesUpdatedHandler SignalOnUserStatusesUpdated;

	UserCatapultConnection m_catapult;

	Dictionary<string, UserDTO> m_usersKeys;
	Dictionary<string, UserDTO> m_userFBIDs;
	Dictionary<long, UserDTO> m_userGolfUIDs;

	/// <summary>
	/// Subscribes to the server connection immediately, so Main.instance.CatapultUser must exist
	/// before construction.
	/// </summary>
	public UserDB() {
		m_usersKeys = new Dictionary<string, UserDTO>();
		m_userFBIDs = new Dictionary<string, UserDTO>();
		m_userGolfUIDs = new Dictionary<long, UserDTO>();

		m_catapult = Main.instance.CatapultUser;
		m_catapult.SignalOnGetUser += _onGetUser;
		m_catapult.SignalOnGetUserStatuses += _onGetUserStatuses;
	}

	/// <summary>
	/// Clear runs first, because it needs the dictionaries that are nulled afterwards.
	/// </summary>
	public void Destroy() {
		Clear ();

		if (m_catapult != null) {
			m_catapult.SignalOnGetUser -= _onGetUser;
			m_catapult.SignalOnGetUserStatuses -= _onGetUserStatuses;
		}
		m_catapult = null;

		m_usersKeys = null;
		m_userFBIDs = null;
		m_userGolfUIDs = null;
	}

	/// <summary>
	/// Removes all subscribers and destroys every cached user. A user indexed under several
	/// identifiers is reached once per dictionary.
	/// </summary>
	public void Clear() {
		SignalOnGetUser = null;
		SignalOnUserStatusesUpdated = null;

		if (m_usersKeys != null) {
			foreach (KeyValuePair<string, UserDTO> kvp in m_usersKeys) {
				kvp.Value.Destroy ();
			}
			m_usersKeys.Clear();
		}

		if (m_userFBIDs != null) {
			foreach (KeyValuePair<string, UserDTO> kvp in m_userFBIDs) {
				kvp.Value.Destroy ();
			}
			m_userFBIDs.Clear();
		}

		if (m_userGolfUIDs != null) {
			foreach (KeyValuePair<long, UserDTO> kvp in m_userGolfUIDs) {
				kvp.Value.Destroy ();
			}
			m_userGolfUIDs.Clear();
		}
	}

	/// <summary>
	/// Stores a clone of the user with the passed key/facebookID in the user db.
	/// The resulting user is returned, but may be from a previous store if a user with the key/facebookID already exists
	/// </summary>
	/// <param name="userDTO">User DTO.</param>
	public UserDTO AddOrUpdateUser(UserDTO userDTO) {
		// The passed instance itself is stored when no match exists; no copy is made.
		if (userDTO == null || (userDTO.Key == null && userDTO.FacebookID == null && userDTO.GolfUID == -1)) {
			UnityEngine.Debug.LogError ("[UserDB] Can't add the user " + userDTO + " as they're null or their key, facebookID, and golfUID are null");
			return null;
		}

		// Having both a key and a Facebook ID is taken as proof the user has installed the app.
		if(userDTO.Key != null && userDTO.FacebookID != null) {
			userDTO.HasInstalledApp = true;
		}

		// The main player is never stored in the dictionaries. Its data is merged into
		// Main.instance.Player, which is returned instead.
		if (userDTO.IsMainPlayer) {
			Player mainPlayer = Main.instance.Player;
			if (mainPlayer != null) {
				mainPlayer.UpdateFrom (userDTO);
				mainPlayer.UpdateStatsFrom(userDTO.Stats);
				return mainPlayer;
			} else {
				UnityEngine.Debug.LogWarning ("[UserDB] The user being added (" + userDTO + ") is the main player, but Main.instance.Player is null");
			}
		}

		UserDTO existingUser = GetUser (userDTO.Key, userDTO.FacebookID, userDTO.GolfUID);
		if (existingUser != null) {
			// actually update the previous user here

			string oldKey = existingUser.Key;
			string oldFBID = existingUser.FacebookID;
			long oldGolfUID = existingUser.GolfUID;

			existingUser.UpdateFrom (userDTO);
			existingUser.UpdateStatsFrom(userDTO.Stats);

			// When the key changed, the old index entry is dropped. A different user already filed
			// under the new key is destroyed and replaced, so each key maps to one object. The
			// Facebook ID and golf UID blocks below apply the same rule.
			if (oldKey != existingUser.Key && existingUser.Key != null) {
				if (oldKey != null) {
					m_usersKeys.Remove(oldKey);
				}
				UserDTO otherUser = null;
				m_usersKeys.TryGetValue(existingUser.Key, out otherUser);
				if (otherUser != null && otherUser != existingUser) {
					otherUser.Destroy();
					m_usersKeys[existingUser.Key] = existingUser;
				} else if (otherUser == null) {
					m_usersKeys.Add(existingUser.Key, existingUser);
				}
			}

			if (oldFBID != existingUser.FacebookID && existingUser.FacebookID != null) {
				if (oldFBID != null) {
					m_userFBIDs.Remove(oldFBID);
				}
				UserDTO otherUser = null;
				m_userFBIDs.TryGetValue(existingUser.FacebookID, out otherUser);
				if (otherUser != null && otherUser != existingUser) {
					otherUser.Destroy();
					m_userFBIDs[existingUser.FacebookID] = existingUser;
				} else if (otherUser == null) {
					m_userFBIDs.Add(existingUser.FacebookID, existingUser);
				} 
			}

			if(oldGolfUID != existingUser.GolfUID && existingUser.GolfUID != -1) {
				if(oldGolfUID != -1) {
					m_userGolfUIDs.Remove(oldGolfUID);
				}
				UserDTO otherUser = null;
				m_userGolfUIDs.TryGetValue(existingUser.GolfUID, out otherUser);
				if(otherUser != null && otherUser != existingUser) {
					otherUser.Destroy();
					m_userGolfUIDs[existingUser.GolfUID] = existingUser;
				} else if(otherUser == null) {
					m_userGolfUIDs.Add(existingUser.GolfUID, existingUser);
				}
			}

			return existingUser;

		} else {
			// No dictionary holds any of these identifiers here, because GetUser checked each
			// non-absent one, so Add cannot hit a duplicate.
			if (userDTO.Key != null) {
				m_usersKeys.Add (userDTO.Key, userDTO);
			}
			
			if (userDTO.FacebookID != null) {
				m_userFBIDs.Add (userDTO.FacebookID, userDTO);
			}

			if (userDTO.GolfUID != -1) {
				m_userGolfUIDs.Add (userDTO.GolfUID, userDTO);
			}

			return userDTO;
		}
	}

	/// <summary>
	/// Merges into an entry found by key or Facebook ID only. It never inserts, and it skips the
	/// merge when the cached object is the argument itself.
	/// </summary>
	public void UpdateUser(UserDTO userDTO) {
		if (userDTO == null || (userDTO.Key == null && userDTO.FacebookID == null)) {
			UnityEngine.Debug.LogError ("[UserDB] Can't update the user " + userDTO + " as they're null or both their key and facebookID are null");
			return;
		}

		if(userDTO.Key != null && userDTO.FacebookID != null) {
			userDTO.HasInstalledApp = true;
		}

		UserDTO existingUser = GetUser (userDTO.Key, userDTO.FacebookID, -1);
		if (existingUser != null && existingUser != userDTO) {
			existingUser.UpdateFrom (userDTO);
			existingUser.UpdateStatsFrom(userDTO.Stats);
		}
	}

	/// <summary>
	/// Returns the main player when its key equals the key passed. Otherwise it tries key, then
	/// Facebook ID, then golf UID, and the first hit wins. Returns null when nothing matches.
	/// </summary>
	public UserDTO GetUser(string key = null, string facebookID = null, long golfUID = -1) {
		if (key == null && facebookID == null && golfUID == -1) {
			UnityEngine.Debug.LogError ("[UserDB] Can't get a user as the key, facebookID, and golfUID passed are null");
			return null;
		}

		Player mainPlayer = Main.instance.Player;
		if (mainPlayer != null && mainPlayer.Key == key) {
			return mainPlayer;
		}

		UserDTO userDTO = null;
		if (key != null) {
			m_usersKeys.TryGetValue (key, out userDTO);
		}

		if (userDTO == null && facebookID != null) {
			m_userFBIDs.TryGetValue (facebookID, out userDTO);
		}

		if (userDTO == null && golfUID != -1) {
			m_userGolfUIDs.TryGetValue (golfUID, out userDTO);
		}

		return userDTO;
	}

	/// <summary>
	/// The answer arrives asynchronously through _onGetUser. With no identifiers, listeners
	/// immediately receive null instead.
	/// </summary>
	public void GetUserFromServer(string key = null, string facebookID = null, long golfUID = -1, bool shouldIncludeStats = false) {
		if (key == null && facebookID == null && golfUID == -1) {
			UnityEngine.Debug.LogError ("[UserDB] Can't get the user info from the server, as both the key, facebookID, and golfUID passed are null");
			if (SignalOnGetUser != null) {
				SignalOnGetUser (null);
			}
			return;
		}

		m_catapult.GetUser (key, facebookID, golfUID, shouldIncludeStats);
	}

	/// <summary>
	/// Only drops the index entries; the instance itself is not destroyed here. The main player is
	/// never removed.
	/// </summary>
	public void RemoveUser(string key = null, string facebookID = null, long golfUID = -1) {
		UserDTO userDTO = GetUser(key, facebookID, golfUID);
		if (userDTO == null || userDTO.IsMainPlayer) {
			UnityEngine.Debug.LogWarning ("[UserDB] Not removing user (key: '" + key + "', facebookID: '" + facebookID + "', golfUID: '" + golfUID + "', as they're either null (" + (userDTO == null) + "), or it's the main player");
			return;
		}

		if(userDTO.Key != null) {
			m_usersKeys.Remove (userDTO.Key);
		}

		if(userDTO.FacebookID != null) {
			m_userFBIDs.Remove (userDTO.FacebookID);
		}

		if(userDTO.GolfUID != -1) {
			m_userGolfUIDs.Remove (userDTO.GolfUID);
		}
	}

	/// <summary>
	/// With no keys, the warning and a false signal happen only if someone is listening.
	/// </summary>
	public void UpdateUserStatuses(List<string> keys) {
		if (keys != null && keys.Count > 0) {
			m_catapult.GetUserStatuses(keys);
		} else if (SignalOnUserStatusesUpdated != null) {
			UnityEngine.Debug.LogWarning("[UserDB] No keys were passed to the update user statuses function");
			SignalOnUserStatusesUpdated(false);
		}
	}

	/// <summary>
	/// Listeners receive the cached user, which may differ from the incoming object. Afterwards the
	/// incoming object is destroyed if it was not kept, and the stats are always destroyed.
	/// Listeners must therefore not keep either one.
	/// </summary>
	void _onGetUser(UserDTO userDTO, PlayerStats stats) {
		UserDTO predominantUser = null;
		if (userDTO != null) {
			predominantUser = AddOrUpdateUser (userDTO);
			if (predominantUser != null && stats != null) {
				predominantUser.UpdateStatsFrom(stats);
			}
		}

		if (SignalOnGetUser != null) {
			SignalOnGetUser (predominantUser);
		}

		if (userDTO != null && userDTO != predominantUser) {
			userDTO.Destroy ();
		}

		if(stats != null) {
			stats.Destroy();
		}
	}

	/// <summary>
	/// Reports true if any known user's connection, match availability or invitation status
	/// changed. Comparison stops after the first change, but every known user is still updated.
	/// Each status object is destroyed after use, and statuses for unknown keys are ignored.
	/// </summary>
	void _onGetUserStatuses(List<UserStatusDTO> statuses) {
		bool hasBeenUpdated = false;
		if (statuses != null && statuses.Count > 0) {
			foreach (UserStatusDTO status in statuses) {
				UserDTO existingUser = GetUser(status.Key);

				if (existingUser != null) {
					if(!hasBeenUpdated) {
						hasBeenUpdated = existingUser.IsConnected != status.IsConnected
									  || existingUser.IsAvailabeForMatch != status.IsAvailabeForMatch
									  || (existingUser.InvitationStatus != status.InvitationStatus);
					}

					existingUser.UpdateFrom(status);
				}

				status.Destroy();
			}
		}

		if (SignalOnUserStatusesUpdated != null) {
			SignalOnUserStatusesUpdated(hasBeenUpdated);
		}
	}


}
