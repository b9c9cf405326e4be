using System;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:50


public class GetUserDTO : CDTOBase
{


		/// Field name: key
		/// Field type: Token
		/// Type description: 
		/// Field description: 
		public string Key;
	/// Field name: facebookId
		/// Field type: String
		/// Type description: 
		/// Field description: 
		public string FacebookID;
		/// Field name: shouldIncludeStats
		/// Field type: Boolean
		/// Type description: 
		/// Field description: 
		public Boolean ShouldIncludeStats;



		/// Field name: gold_uid
		/// Field type: Long
		/// Type description: 
		/// Field description: 
		public Int64 GolfUID = -1;


	



	#region Constructors
	/// <summary>
	/// GolfUID is -1 until the server sends one; ShouldIncludeStats asks for PlayerStats in the
	/// reply.
	/// </summary>
	public GetUserDTO() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.user.dto.GetUserDTO";
	}


		
		#endregion





		
		#region Methods

		#endregion


	}
