using System;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:52


public class CountryRankingDTO : CDTOBase
{


		/// Field name: countryCode
		/// Field type: String
		/// Type description: 
		/// Field description: 
		public string CountryCode;
	/// Field name: isCurrentRanking
		/// Field type: Boolean
		/// Type description: 
		/// Field description: 
		public Boolean IsCurrentRanking = true;


	



	#region Constructors
	/// <summary>
	/// IsCurrentRanking defaults to true, so the current ranking is asked for unless it is cleared.
	/// </summary>
	public CountryRankingDTO() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.ranking.dto.CountryRankingDTO";
	}


		
		#endregion





		
		#region Methods

		/// <summary>
		/// base.Destroy is not called here.
		/// </summary>
		public override void Destroy()
		{
		    

    		this.CountryCode = null;
	// armadillo: available for customization
	    // called when destroying objects    
		}


	#endregion


	}
