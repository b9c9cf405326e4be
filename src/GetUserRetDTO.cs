using System;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:50


public class GetUserRetDTO : CDTOBase
{


		/// Field name: userDTO
		/// Field type: UserDTO
		/// Type description: 
		/// Field description: 
		public UserDTO UserDTO;
	/// Field name: playerStats
		/// Field type: PlayerStats
		/// Type description: 
		/// Field description: 
		public PlayerStats PlayerStats;


	



	#region Constructors
	public GetUserRetDTO() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.user.dto.GetUserRetDTO";
	}


		
		#endregion





		
		#region Methods

		/// <summary>
		/// Only PlayerStats is destroyed; UserDTO is just dropped, and it may be shared elsewhere.
		/// </summary>
		public override void Destroy()
		{
		    

    		this.UserDTO = null;
    		if (this.PlayerStats != null)
    		    this.PlayerStats.Destroy();
    		this.PlayerStats = null;
	// armadillo: available for customization
	    // called when destroying objects    
		}


	#endregion


	}
