using System;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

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
