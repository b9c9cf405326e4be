using System;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:54


public class RespondToInvitationGameDTO : CDTOBase
{


		/// Field name: gameKey
		/// Field type: Token
		/// Type description: 
		/// Field description: 
		public string GameKey;
	/// Field name: hasAccepted
		/// Field type: Boolean
		/// Type description: 
		/// Field description: 
		public Boolean HasAccepted;


	



	#region Constructors
	/// <summary>
	/// Carries the answer to a game invitation.
	/// </summary>
	public RespondToInvitationGameDTO() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.game.dto.RespondToInvitationGameDTO";
	}


		
		#endregion





		
		#region Methods

		#endregion


	}
