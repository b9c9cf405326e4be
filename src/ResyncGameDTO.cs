using System;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:54


public class ResyncGameDTO : CDTOBase
{


		/// Field name: gameKey
		/// Field type: Token
		/// Type description: 
		/// Field description: 
		public string GameKey;
	/// Field name: forPlayerKey
		/// Field type: Token
		/// Type description: 
		/// Field description: 
		public string ForPlayerKey;
	/// Field name: gameResync
		/// Field type: GameResync
		/// Type description: 
		/// Field description: 
		public GameResync GameResync;


	



	#region Constructors
	public ResyncGameDTO() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.game.resync.dto.ResyncGameDTO";
	}


		
		#endregion





		
		#region Methods

		/// <summary>
		/// GameResync is destroyed before the reference is dropped, so nested data it holds is
		/// released too.
		/// </summary>
		public override void Destroy()
		{
		    base.Destroy();

    		if (this.GameResync != null)
    		    this.GameResync.Destroy();
    		this.GameResync = null;
	// armadillo: available for customization
	    // called when destroying objects    
		}


	#endregion


	}
