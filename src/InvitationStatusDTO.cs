using System;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:50


public class InvitationStatusDTO : CDTOBase
{


		/// Field name: invitationStatus
		/// Field type: InvitationUserStatus
		/// Type description: 
		/// Field description: 
		public int InvitationStatus;


	



	#region Constructors
	/// <summary>
	/// InvitationStatus holds an InvitationUserStatus value as an int.
	/// </summary>
	public InvitationStatusDTO() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.user.dto.InvitationStatusDTO";
	}


		
		#endregion





		
		#region Methods

		#endregion


	}
