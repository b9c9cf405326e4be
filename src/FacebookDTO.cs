using System;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:51


public class FacebookDTO : CDTOBase
{


		/// Field name: accessToken
		/// Field type: String
		/// Type description: 
		/// Field description: 
		public string AccessToken;
	/// Field name: sessionToken
		/// Field type: String
		/// Type description: 
		/// Field description: 
		public string SessionToken;
	/// Field name: facebookId
		/// Field type: String
		/// Type description: 
		/// Field description: 
		public string FacebookID;
	/// Field name: key
		/// Field type: Token
		/// Type description: 
		/// Field description: 
		public string Key;



		/// Field name: gold_uid
		/// Field type: Long
		/// Type description: 
		/// Field description: 
		public Int64 GolfUID = -1;
	/// Field name: isExist
		/// Field type: Boolean
		/// Type description: 
		/// Field description: 
		public Boolean IsExist;


	



	#region Constructors
	/// <summary>
	/// GolfUID is -1 until the server sends one.
	/// </summary>
	public FacebookDTO() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.user.dto.FacebookDTO";
	}


		
		#endregion





		
		#region Methods

		#endregion


	}
