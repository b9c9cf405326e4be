/*
 * Holds one Facebook profile: either the signed-in user, built from a FacebookUserInfo, or a
 * friend, built from a Graph JSON dictionary, plus optional friend lists. GetImageTexture returns
 * a cached texture or starts a load through the FacebookUserInfo. When the load completes,
 * _onProfileImageLoaded invokes and then clears SignalOnImage. Users built only from a dictionary
 * have an image URL but no FacebookUserInfo, so they cannot load a texture.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class SocialUser {

	public delegate void SignalOnImageHandler(Texture2D Texture);

	public event SignalOnImageHandler SignalOnImage;

	public List<SocialUser> Friends = null;
	public List<SocialUser> InvitableFriends = null;

	public bool HasInstalledApp = false;

	private FacebookUserInfo m_fbUserInfo = null;
	private FacebookProfileImageSize m_textureSize;
	private string m_imageURL = null;

	/// <summary>
	/// isMain marks the signed-in user, who starts with HasInstalledApp set to true.
	/// </summary>
	public SocialUser(bool isMain) {
		HasInstalledApp = isMain;
	}

	public void Destroy() {

		// Detaching from the FacebookUserInfo stops a pending image load from calling back into
		// this destroyed user.
		if (m_fbUserInfo != null) m_fbUserInfo.OnProfileImageLoaded -= _onProfileImageLoaded;

		SignalOnImage = null;
		ImageTexture = null;
		Friends = null;
		InvitableFriends = null;
		m_fbUserInfo = null;
		m_imageURL = null;
	}

	public void FromFacebookUserInfo(FacebookUserInfo fbUserInfo) {
		m_fbUserInfo = fbUserInfo;
		
		ID = m_fbUserInfo.id;
		FirstName = m_fbUserInfo.first_name;
		LastName = m_fbUserInfo.last_name;
		Username = m_fbUserInfo.username;
		Name = m_fbUserInfo.name;
	}
	
	public void FromDictionnary(IDictionary dico) {

		if (dico.Contains("id")) ID = System.Convert.ToString(dico["id"]);
		if (dico.Contains("first_name")) FirstName = System.Convert.ToString(dico["first_name"]);
		if (dico.Contains("last_name")) LastName = System.Convert.ToString(dico["last_name"]);
		if (dico.Contains("username")) Username = System.Convert.ToString(dico["username"]);
		if (dico.Contains("name")) Name = System.Convert.ToString(dico["name"]);

		if (dico.Contains ("picture")) {
			IDictionary pictureData = dico ["picture"] as IDictionary;
			if (pictureData.Contains("data")) {
				pictureData = pictureData["data"] as IDictionary;
				if (pictureData.Contains("url")) {
					m_imageURL = System.Convert.ToString (pictureData ["url"]);
				}
			}
		}

		// Only the presence of the key counts, not its value. A reply without installed marks the
		// user as not having the app.
		HasInstalledApp = dico.Contains("installed");
	}

	public string GetImageURL(FacebookProfileImageSize size) {
		// With a FacebookUserInfo, the URL is built for the requested size. Otherwise size is
		// ignored and the URL from the friends reply is returned.
		return m_fbUserInfo != null ? m_fbUserInfo.GetProfileUrl(size) : m_imageURL;
	}

	public void GetImageTexture(FacebookProfileImageSize size, SignalOnImageHandler onTextureLoaded = null) {
		
		// already got the right sized texture
		if (ImageTexture != null && m_textureSize == size) {
			if (onTextureLoaded != null) onTextureLoaded (ImageTexture);
			return;
		}

		// if it's null, then we need to reload it
		if (m_fbUserInfo == null) {
			Debug.LogError ("Can't load the image (size: " + size + ") for " + this + " as we don't have an underlying objet");
			return;
		}

		var texture = m_fbUserInfo.GetProfileImage (size);

		if (texture != null) { // has texture, but for different size
			// An existing texture is replaced only when the requested size compares lower in the
			// enum. Either way the callback receives ImageTexture, which may be of another size.
			if (ImageTexture == null || size < m_textureSize) {
				ImageTexture = texture;
				m_textureSize = size;
			}
			if (onTextureLoaded != null) onTextureLoaded (ImageTexture);
			return;
		}

		// Stored before the load so _onProfileImageLoaded fetches the texture of this size.
		m_textureSize = size;

		if (onTextureLoaded != null) SignalOnImage += onTextureLoaded;

		m_fbUserInfo.OnProfileImageLoaded += _onProfileImageLoaded;
		
		m_fbUserInfo.LoadProfileImage (size);
	}

	public Texture2D ImageTexture { get; private set; } // initial texture, URL INDEPENDENT

	public string ID { get; private set; }
	
	public string FirstName { get; private set; }
	
	public string LastName { get; private set; }
	
	public string Username { get; private set; }
	
	public string Name { get; private set; }

	public bool HasFriends { get { return (Friends != null && Friends.Count > 0) || (InvitableFriends != null && InvitableFriends.Count > 0); } }

	// ================================= PRIVATE METHODS ================================= // 	

	public override string ToString ()
	{
		return string.Format ("[SocialUser ID: {0}, Username: {1}, name: {2}, hasInstalledApp: {3}]", ID, Username, Name, HasInstalledApp);
	}

	private void _onProfileImageLoaded(FacebookUserInfo userInfo) {
		
		// Ignores callbacks for another FacebookUserInfo and callbacks that arrive after Destroy.
		if (m_fbUserInfo == null || m_fbUserInfo != userInfo) return;

		m_fbUserInfo.OnProfileImageLoaded -= _onProfileImageLoaded;

		var texture = m_fbUserInfo.GetProfileImage (m_textureSize);
		
		if (texture == null) {
			Debug.LogError ("Got the profile image loaded callback for " + this + ", but the texture for size " + m_textureSize + " doesn't exist");
			
			// Listeners are still notified, with the previous texture or null, so their wait ends.
			_dispatchSignal ();
			
			return;
		}
		
		ImageTexture = texture;
		
		_dispatchSignal ();
	}

	private void _dispatchSignal() {
		
		if (SignalOnImage != null) SignalOnImage (ImageTexture);
		// Cleared after invoking, so each callback passed to GetImageTexture fires once.
		SignalOnImage = null;
	}
}
