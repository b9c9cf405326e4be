using System;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:54


public class NotifyPlayerJoinedDTO : CDTOBase
{


		/// Field name: gameKey
		/// Field type: Token
		/// Type description: 
		/// Field description: 
		[JsonIgnore]
		public string GameKey;
	/// Field name: gamePlayer
		/// Field type: GamePlayer
		/// Type description: 
		/// Field description: 
		public GamePlayer GamePlayer;
	/// Field name: index
		/// Field type: Int
		/// Type description: 
		/// Field description: 
		public int Index = -1;


	



	#region Constructors
	/// <summary>
	/// Sent when a player joins a game; Index starts at -1 until the message sets it.
	/// </summary>
	public NotifyPlayerJoinedDTO() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyPlayerJoinedDTO";
	}


		
		#endregion





		
		#region Methods

		/// <summary>
		/// Unlike most DTOs here, base.Destroy is not called.
		/// </summary>
		public override void Destroy()
		{
		    

    		this.GamePlayer = null;
	// armadillo: available for customization
	    // called when destroying objects    
		}


	#endregion


	}
