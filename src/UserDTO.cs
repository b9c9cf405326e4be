using System;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

using UnityEngine;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:50


public class UserDTO : UserStatusDTO
{


    #region Members

    /// <summary>
    /// Resource path of the avatar used when ImageURL is null.
    /// </summary>
    public const string DEFAULT_AVATAR_PATH = "Avatars/icn_avatarGeneric";


    /// <summary>
    /// Shared by every user, so the default avatar is loaded once.
    /// </summary>
    private static Texture2D m_defaultAvatarTexture = null;

        /// Field name: facebookId
		/// Field type: String
		/// Type description: 
		/// Field description: 
		[JsonProperty(PropertyName = "facebookId")]
		public string FacebookID { get; set; }
	/// Field name: imageURL
		/// Field type: String
		/// Type description: 
		/// Field description: 
		public string ImageURL;
	



        /// <summary>
        /// True only for the Player subclass.
        /// </summary>
        [JsonIgnore]
        public bool IsMainPlayer => this is Player;


        [JsonIgnore]
        public bool IsFacebookUser => this.FacebookID != null;

    /// Field name: numVictoriesAgainst
		/// Field type: Int
		/// Type description: 
		/// Field description: 
		public int NumVictoriesAgainst;
	/// Field name: numDefeatsAgainst
		/// Field type: Int
		/// Type description: 
		/// Field description: 
		public int NumDefeatsAgainst;



		/// Field name: gold_uid
		/// Field type: Long
		/// Type description: 
		/// Field description: 
		public Int64 GolfUID = -1;


    /// <summary>
    /// Negative XP is clamped to 0; level and progress are recomputed only when the value changes.
    /// </summary>
    public virtual Int64 CurrXP
    {
        get
        {
            return this.m_currXP;
        }
        set
        {
            value = value < 0 ? 0 : value;

            if (m_currXP != value)
            {
                m_currXP = value;
                this.CurrLevel = PlayerXPLevelUtil.GetLevel(m_currXP, out m_xpPC);
            }
        }
    }


    [JsonIgnore]
    public Int32 CurrLevel
    {
        get
        {
            return this.m_currLevel;
        }
        set
        {
            // The level never goes below 1.
            value = value < 1 ? 1 : value;
            this.m_currLevel = value;
        }
    }

        [JsonIgnore]
        public float CurrXPPC => m_xpPC;

        [JsonIgnore]
        public PlayerStats Stats
        {
            get
            {
                return this.m_stats;
            }
            // The setter merges into the existing stats instead of replacing the reference.
            set
            {
                this.UpdateStatsFrom(value);
            }
        }






    public string GolfNickname
    {
        get
        {
            return m_golfNickname;
        }
        set
        {
            m_golfNickname = value;
            // Clears the cached sort key so NicknameSort is rebuilt from the new name.
            m_nicknameSort = null;
        }
    }

    [JsonIgnore]
    public string NicknameSort
    {
        get
        {
            if (m_nicknameSort == null)
            {
                // Lower-cased once and cached until GolfNickname changes.
                m_nicknameSort = PlayerNicknameUtil.GetNicknameForDisplay(this).ToLower();
            }
            return m_nicknameSort;
        }
    }

		/// Field name: isSocialFriend
		/// Field type: Boolean
		/// Type description: 
		/// Field description: 
		public Boolean IsSocialFriend;
	/// Field name: hasInstalledApp
		/// Field type: Boolean
		/// Type description: 
		/// Field description: 
		public Boolean HasInstalledApp;
	/// Field name: league
		/// Field type: String
		/// Type description: 
		/// Field description: 
		public string League;
	/// Field name: previousLeague
		/// Field type: String
		/// Type description: 
		/// Field description: 
		public string PreviousLeague;

    protected PlayerStats m_stats;
    protected Int64 m_currXP;
    protected float m_xpPC;
    protected string m_golfNickname;
    protected string m_nicknameSort;
    protected int m_currLevel = 1;

    #endregion


    #region Constructors

    public UserDTO()
        : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.user.dto.UserDTO";
                // Starts with the shared NULL stats instead of null.
                m_stats = PlayerStats.NULL;


    }

		#endregion





		
		#region Methods

		public override void Destroy()
		{
		    base.Destroy();

    		// The shared NULL stats object is never destroyed, because other users still point to
    		// it.
    		if (this.m_stats != null && this.m_stats != PlayerStats.NULL)
    		    this.m_stats.Destroy();
    		this.League = null;
    		this.PreviousLeague = null;
    		this.m_stats = null;
	// armadillo: available for customization
	    // called when destroying objects    
		}

        /// <summary>
        /// Loads the image texture2 d.
        /// </summary>
        /// <returns>The image texture2 d.</returns>
        /// <param name="onTexture">On texture.</param>
        public Texture2D LoadImageTexture2D(Texture2DUtil.SignalOnTexture2DHandler onTexture = null)
        {
            // The first call with no URL starts the load; later calls pass the cached texture to
            // the callback straight away.
            if (ImageURL == null)
            {
                if (m_defaultAvatarTexture == null)
                {
                     // The first caller's callback is handed to the load.
                     m_defaultAvatarTexture = Texture2DUtil.Load(DEFAULT_AVATAR_PATH, onTexture);
                    return m_defaultAvatarTexture;
                }
                else
                {
                    onTexture?.Invoke(m_defaultAvatarTexture);
                    return m_defaultAvatarTexture;
                }
            }
            else
                return Texture2DUtil.Load(ImageURL, onTexture);
        }

        /// <summary>
        /// Fromes the social user.
        /// </summary>
        /// <param name="user">User.</param>
        public void FromSocialUser(SocialUser user, bool shouldLoadImage = false)
        {
            if (user == null)
            {
                Debug.LogError("[UserDTO] Can't create a UserDTO from a SocialUser, as the user passed is null");
                return;
            }

            // A missing first or last name still leaves the separating space.
            GolfNickname = user.FirstName + " " + user.LastName;
            FacebookID = user.ID;
            ImageURL = user.GetImageURL(FacebookProfileImageSize.normal);
            HasInstalledApp = user.HasInstalledApp;
            IsSocialFriend = true;

            if (shouldLoadImage)
                LoadImageTexture2D();
        }

        /// <summary>
        /// Updates from serverr  dto.
        /// </summary>
        /// <param name="serverDTO">Server D.</param>
        public virtual void UpdateFrom(UserDTO serverDTO)
        {
            // An existing Key is kept; Key is taken from the server only if none is set.
            if (Key == null)
                Key = serverDTO.Key;

            // Update the Golf UID if the value is new
            if (serverDTO.GolfUID != GolfUID)
                GolfUID = serverDTO.GolfUID;
        

            if (serverDTO.GolfNickname != null)
                GolfNickname = serverDTO.GolfNickname;
            if (serverDTO.FacebookID != null)
                FacebookID = serverDTO.FacebookID;

            if (serverDTO.ImageURL != null)
                ImageURL = serverDTO.ImageURL;

            // Counters and XP only go up, so an older server message cannot undo a newer local
            // value.
            if (serverDTO.NumVictoriesAgainst > NumVictoriesAgainst)
                NumVictoriesAgainst = serverDTO.NumVictoriesAgainst;
            if (serverDTO.NumDefeatsAgainst > NumDefeatsAgainst)
                NumDefeatsAgainst = serverDTO.NumDefeatsAgainst;
            if (serverDTO.CurrXP > CurrXP)
                CurrXP = serverDTO.CurrXP;

            // These flags are only ever set to true here, never cleared.
            if (serverDTO.IsSocialFriend)
                IsSocialFriend = serverDTO.IsSocialFriend;
            if (serverDTO.HasInstalledApp)
                HasInstalledApp = serverDTO.HasInstalledApp;

            // Status fields are copied as they are and fire their change events.
            IsConnected = serverDTO.IsConnected;

            IsAvailabeForMatch = serverDTO.IsAvailabeForMatch;
            InvitationStatus = serverDTO.InvitationStatus;

            if (serverDTO.League != null)
                League = serverDTO.League;
            if (serverDTO.PreviousLeague != null)
                PreviousLeague = serverDTO.PreviousLeague;
        }

        public virtual void UpdateStatsFrom(PlayerStats serverStats)
        {
            // If server sent us no stats, make sure we have the NULL one
            if (serverStats == null || serverStats == PlayerStats.NULL)
            {
                if (m_stats == null)
                {
                    m_stats = PlayerStats.NULL;
                }
                return;
            }

            // We had the NULL stats, so create a new one to be able to
            // store the ones sent by the server
            if (m_stats == PlayerStats.NULL)
            {
                // A new object is made so the shared NULL instance is never changed.
                m_stats = new PlayerStats();
            }

            m_stats.UpdateFrom(serverStats);
        }

        public override string ToString()
        {
            return string.Format("[UserDTO key: {0}, nickname: {1}]", Key, PlayerNicknameUtil.GetNicknameForDisplay(this));
        }
        #endregion


    }
