using System;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:50


public class UpdateDetailsDTO : CDTOBase
{


		/// Field name: country
		/// Field type: Token
		/// Type description: 
		/// Field description: 
		public string Country;
	/// Field name: language
		/// Field type: Token
		/// Type description: 
		/// Field description: 
		public string Language;


	



	#region Constructors
	/// <summary>
	/// Country and language are sent as tokens.
	/// </summary>
	public UpdateDetailsDTO() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.user.dto.UpdateDetailsDTO";
	}


		
		#endregion





		
		#region Methods

		#endregion


	}
