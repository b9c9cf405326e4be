/*
 * Keeps one persisted list of nicknames of Facebook friends who were invited, in its own save
 * file. Get lazily loads or creates the shared instance. Every change goes through Save, which
 * writes the file and makes the saved object the cached instance.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AdditionalSave {
	public const string FILE_NAME = "AdditionalSave.dat";

	public List<string> FBFriendsNicknameInvited;

	static AdditionalSave m_instance = null;
	/// <summary>
	/// Returns the cached instance, or loads it from disk. A missing or unreadable file falls back
	/// to an empty object, so it never returns null.
	/// </summary>
	public static AdditionalSave Get() {
		if (m_instance != null) {
			return m_instance;
		}

		if (ObvoVan.Gem.Save.DoesFileExist(FILE_NAME)) {
			m_instance = ObvoVan.Gem.Save.LoadObject<AdditionalSave>(FILE_NAME);
			if (m_instance == null) {
				Debug.LogError("[AdditionalSave] There was an error while loading the file " + FILE_NAME);
			}
		}

		if (m_instance == null) {
			m_instance = new AdditionalSave();
		}

		return m_instance;
	}

	public void Clear() {
		FBFriendsNicknameInvited = null;
	}

	/// <summary>
	/// Writes this object to disk and makes it the instance Get returns. A freshly constructed
	/// object can replace a loaded one this way.
	/// </summary>
	public void Save() {
		ObvoVan.Gem.Save.SaveObject(this, FILE_NAME);
		if (m_instance != this) {
			m_instance = this;
		}
	}

	/// <summary>
	/// Appends each nickname not already present, checked by a linear IndexOf, so duplicates within
	/// the argument are also dropped. The file is written once after the loop.
	/// </summary>
	public void AddFriendsNicknameInvited(List<string> invitedNicknames){
		
		if (FBFriendsNicknameInvited == null) {
			FBFriendsNicknameInvited = new List<string>();
		}

		foreach (string key in invitedNicknames) {

			Debug.LogWarning("key:"+key);

			if(FBFriendsNicknameInvited.IndexOf(key) == -1){
				FBFriendsNicknameInvited.Add (key);
				Debug.LogWarning("added key:"+key);

			} else {
				Debug.LogWarning("key is already in:"+key);

			}
		}

		Save ();
	}

	public void AddFriendsNicknameInvited(string[] invitedNicknames){
		if (FBFriendsNicknameInvited == null) {
			FBFriendsNicknameInvited = new List<string>();
		}
		
		foreach (string key in invitedNicknames) {
			if(FBFriendsNicknameInvited.IndexOf(key) == -1){
				FBFriendsNicknameInvited.Add (key);
			}
		}
		
		Save ();
	}

	public void ClearFBFriendsNicknameInvited(){
		FBFriendsNicknameInvited = null;
		Save ();
	}
}
