using System;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:52


public class LeagueRankingDTO : CDTOBase
{


		/// Field name: isCurrentRanking
		/// Field type: Boolean
		/// Type description: 
		/// Field description: 
		public Boolean IsCurrentRanking = true;


	



	#region Constructors
	/// <summary>
	/// IsCurrentRanking defaults to true.
	/// </summary>
	public LeagueRankingDTO() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.ranking.dto.LeagueRankingDTO";
	}


		
		#endregion





		
		#region Methods

		#endregion


	}
