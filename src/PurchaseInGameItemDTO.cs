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

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:54


public class PurchaseInGameItemDTO : CDTOBase
{


		/// Field name: itemKey
		/// Field type: Token
		/// Type description: 
		/// Field description: 
		public string ItemKey;
	/// Field name: setAsCurrentBall
		/// Field type: Boolean
		/// Type description: 
		/// Field description: 
		public Boolean SetAsCurrentBall;


	



	#region Constructors
	/// <summary>
	/// SetAsCurrentBall asks for the bought ball to be equipped as well.
	/// </summary>
	public PurchaseInGameItemDTO() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.purchase.dto.PurchaseInGameItemDTO";
	}


		
		#endregion





		
		#region Methods

		#endregion


	}
