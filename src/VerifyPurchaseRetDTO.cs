using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:53


public class VerifyPurchaseRetDTO : CDTOBase
{


		/// Field name: productID
		/// Field type: Token
		/// Type description: 
		/// Field description: 
		public string ProductID;
	/// Field name: status
		/// Field type: TransactionStatusType
		/// Type description: 
		/// Field description: 
		public int Status;
	/// Field name: moneyPrimary
		/// Field type: Long
		/// Type description: 
		/// Field description: 
		public Int64 MoneyPrimary;
	/// Field name: moneySecondary
		/// Field type: Long
		/// Type description: 
		/// Field description: 
		public Int64 MoneySecondary;
	/// Field name: playerBall
		/// Field type: PlayerBall
		/// Type description: 
		/// Field description: 
		public PlayerBall PlayerBall;
	/// Field name: inGameProductsKeys
		/// Field type: Token[]
		/// Type description: 
		/// Field description: 
		public List<string> InGameProductsKeys;


	



	#region Constructors
	/// <summary>
	/// Reply to a purchase check with the new money balances and the product keys that were
	/// unlocked.
	/// </summary>
	public VerifyPurchaseRetDTO() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.purchase.dto.VerifyPurchaseRetDTO";
	}


		
		#endregion





		
		#region Methods

		#endregion


	}
