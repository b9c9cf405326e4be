using System;
using com.obvovan.gem.unity;
using com.obvovan.gem;
using com.obvovan.microgolfmulti.server.@event.dto;
using com.obvovan.gem.util;
using Newtonsoft.Json;
using Ionic.Zlib;
using ObvoVan.Gem;
using ObvoVan;
using com.obvovan.gem.exception;
using ObvoVan.Unity;
using com.obvovan.gem.enums;
using com.obvovan.gem.dto;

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
