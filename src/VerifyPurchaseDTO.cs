using System;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:53


public class VerifyPurchaseDTO : CDTOBase
{


		/// Field name: platform
		/// Field type: Platform
		/// Type description: 
		/// Field description: 
		public int Platform;
	/// Field name: productID
		/// Field type: Token
		/// Type description: 
		/// Field description: 
		public string ProductID;
	/// Field name: transactionID
		/// Field type: Token
		/// Type description: 
		/// Field description: 
		public string TransactionID;
	/// Field name: receipt
		/// Field type: String
		/// Type description: 
		/// Field description: 
		public string Receipt;
	/// Field name: androidSignedJSON
		/// Field type: String
		/// Type description: 
		/// Field description: 
		public string AndroidSignedJSON;
	/// Field name: productType
		/// Field type: StoreProductType
		/// Type description: 
		/// Field description: 
		public int ProductType;
	/// Field name: status
		/// Field type: TransactionStatusType
		/// Type description: 
		/// Field description: 
		public int Status;
	/// Field name: amount
		/// Field type: Long
		/// Type description: 
		/// Field description: 
		public Int64 Amount;
	/// Field name: price
		/// Field type: String
		/// Type description: 
		/// Field description: 
		public string Price;
	/// Field name: currencyCode
		/// Field type: String
		/// Type description: 
		/// Field description: 
		public string CurrencyCode;
	/// Field name: packPromoID
		/// Field type: String
		/// Type description: 
		/// Field description: 
		public string PackPromoID;


	



	#region Constructors
	/// <summary>
	/// Platform, ProductType and Status hold enum values as ints so they serialize as numbers.
	/// </summary>
	public VerifyPurchaseDTO() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.purchase.dto.VerifyPurchaseDTO";
	}


		
		#endregion





		
		#region Methods

		/// <summary>
		/// Status and ProductType are cast to their enums only for display; Receipt and
		/// AndroidSignedJSON are left out of the text.
		/// </summary>
		public override string ToString()
		{
		    return $"[VerifyPurchaseDTO] productID: {this.ProductID}, transactionID: {this.TransactionID}, product: {this.Amount} {(StoreProductType)this.ProductType}. status: {(TransactionStatusType)this.Status}";
		}


	#endregion


	}
