using System;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:54


public class PlayerIsReadyDTO : CDTOBase
{


		/// Field name: gameKey
		/// Field type: Token
		/// Type description: 
		/// Field description: 
		public string GameKey;
	/// Field name: gameStateType
		/// Field type: GamePlayerStateType
		/// Type description: 
		/// Field description: 
		public int GameStateType = -1;


	



	#region Constructors
	/// <summary>
	/// GameStateType starts at -1 until a real state is set.
	/// </summary>
	public PlayerIsReadyDTO() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.game.dto.PlayerIsReadyDTO";
	}


		
		#endregion





		
		#region Methods

		#endregion


	}
