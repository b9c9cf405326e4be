using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:54


public class NotifyPlayerLeftDTO : CDTOBase
{


		/// Field name: gameKey
		/// Field type: Token
		/// Type description: 
		/// Field description: 
		[JsonIgnore]
		public string GameKey;
	/// Field name: gamePlayerKey
		/// Field type: Token
		/// Type description: 
		/// Field description: 
		public string GamePlayerKey;
	/// Field name: isDroppedConnection
		/// Field type: Boolean
		/// Type description: 
		/// Field description: 
		public Boolean IsDroppedConnection;
	/// Field name: proxyGamePlayerKey
		/// Field type: Token
		/// Type description: 
		/// Field description: 
		public string ProxyGamePlayerKey;
	/// Field name: reason
		/// Field type: GameLeaveReason
		/// Type description: 
		/// Field description: 
		public int Reason = -1;
	/// Field name: newStateType
		/// Field type: GameState
		/// Type description: 
		/// Field description: 
		public int NewStateType;
	/// Field name: newPlayerOrder
		/// Field type: Token[]
		/// Type description: 
		/// Field description: 
		public List<string> NewPlayerOrder;


	



	#region Constructors
	/// <summary>
	/// Sent when a player leaves a game; Reason starts at -1 until the message sets it.
	/// </summary>
	public NotifyPlayerLeftDTO() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyPlayerLeftDTO";
	}


		
		#endregion





		
		#region Methods

		/// <summary>
		/// Only NewPlayerOrder is released, and base.Destroy is not called.
		/// </summary>
		public override void Destroy()
		{
		    
    		this.NewPlayerOrder = null;
	// armadillo: available for customization
	    // called when destroying objects    
		}


	#endregion


	}
