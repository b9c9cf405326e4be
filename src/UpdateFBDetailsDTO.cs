using System;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:50


public class UpdateFBDetailsDTO : CDTOBase
{


		/// Field name: golfNickname
		/// Field type: String
		/// Type description: 
		/// Field description: 
		public string GolfNickname;
	/// Field name: imageURL
		/// Field type: Token
		/// Type description: 
		/// Field description: Subject to change
		public string ImageURL;


	



	#region Constructors
	/// <summary>
	/// Sends the nickname and image URL taken from the social profile.
	/// </summary>
	public UpdateFBDetailsDTO() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.user.dto.UpdateFBDetailsDTO";
	}


		
		#endregion





		
		#region Methods

		#endregion


	}
