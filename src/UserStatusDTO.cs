using System;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

using UnityEngine;

using System;
using Newtonsoft.Json;

using static ObvoVan.Gem;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:50


public class UserStatusDTO : CEntity
{
    #region Helper Types

    public delegate void SignalIsConnectedChangeHandler(bool isConnected);
    public delegate void SignalIsAvailableForMatchChangeHandler(bool isAvailable);

    #endregion


    #region Events

    /// <summary> Triggered by the server when the user associated to this connects
    ///           or disconnects </summary>
    public event SignalIsConnectedChangeHandler SignalIsConnectedChange;

    /// <summary> Triggered by the server when the user associated to this
    ///           becomes available for game match </summary>
    public event SignalIsAvailableForMatchChangeHandler SignalOnAvailableForMatchChange;

    #endregion


    public bool IsConnected
    {
        get
        {
            return this.m_isConnected;
        }
        set
        {
            if (m_isConnected == value)
                return;

            m_isConnected = value;

            // Listeners are told only on a real change, because the setter returns early when the
            // value is the same.
            if (SignalIsConnectedChange != null)
                SignalIsConnectedChange(m_isConnected);
        }
    }


    public bool IsAvailabeForMatch
    {
        get
        {
            return m_isAvailableForMatch;
        }
        set
        {
            if (m_isAvailableForMatch == value)
                return;

            m_isAvailableForMatch = value;

            if (SignalOnAvailableForMatchChange != null)
                SignalOnAvailableForMatchChange(m_isAvailableForMatch);
        }
    }

    public int InvitationStatus
    {
        get
        {
            return (int)m_invitationStatus;
        }
        set
        {
            // An invitation status change also fires the availability event, using the status's
            // own IsAvailableForMatch rule.
            if ((int)m_invitationStatus == value)
                return;

            m_invitationStatus = (InvitationUserStatus)value;

            if (SignalOnAvailableForMatchChange != null)
                SignalOnAvailableForMatchChange(m_invitationStatus.IsAvailableForMatch());
        }
    }

    public InvitationUserStatus InvitationStatusAsInvitationUserStatus
    {
        get
        {
            return this.m_invitationStatus;
        }
    }

		/// Field name: isConnected
		/// Field type: Boolean
		/// Type description: 
		/// Field description: 
		protected Boolean m_isConnected;
	/// Field name: isAvailableForMatch
		/// Field type: Boolean
		/// Type description: 
		/// Field description: 
		protected Boolean m_isAvailableForMatch;
	/// Field name: invitationStatus
		/// Field type: InvitationUserStatus
		/// Type description: 
		/// Field description: 
		protected InvitationUserStatus m_invitationStatus;


	



	#region Constructors
	public UserStatusDTO() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.user.dto.UserStatusDTO";
	}


		
		#endregion





		
		#region Methods

		public override void Destroy()
		{
		    base.Destroy();

    		// Listeners are dropped so this object no longer keeps subscribers alive.
    		this.SignalIsConnectedChange = null;
    		this.SignalOnAvailableForMatchChange = null;
	// armadillo: available for customization
	    // called when destroying objects    
		}

		/// <summary>
		/// Each setter fires its event only when its value changes.
		/// </summary>
		public virtual void UpdateFrom(UserStatusDTO serverDTO)
		{
		    if (Key == null)
		        Key = serverDTO.Key;

		    this.IsConnected = serverDTO.IsConnected;
		    this.IsAvailabeForMatch = serverDTO.IsAvailabeForMatch;
		    this.InvitationStatus = serverDTO.InvitationStatus;
		}

        public override string ToString()
        {
            // The closing bracket is not written.
            return string.Format("[UserStatusDTO key: {0}", Key);
        }
    #endregion


    }
