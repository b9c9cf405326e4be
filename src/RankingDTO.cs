using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:52


public class RankingDTO : CDTOBase
{


		/// Field name: mainPlayer
		/// Field type: PlayerRankingDTO
		/// Type description: 
		/// Field description: 
		public PlayerRankingDTO mainPlayer;
	/// Field name: players
		/// Field type: PlayerRankingDTO[]
		/// Type description: 
		/// Field description: 
		public List<PlayerRankingDTO> players;


	



	#region Constructors
	public RankingDTO() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.ranking.dto.RankingDTO";
	}


		
		#endregion





		
		#region Methods

		/// <summary>
		/// Only the references are dropped; the nested PlayerRankingDTOs are not destroyed.
		/// </summary>
		public override void Destroy()
		{
		    

    		this.mainPlayer = null;
    		this.players = null;
	// armadillo: available for customization
	    // called when destroying objects    
		}


	#endregion


	}
