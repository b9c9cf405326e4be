using System;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:54


public class PurchaseInGameItemRetDTO : CDTOBase
{


		/// Field name: itemKey
		/// Field type: Token
		/// Type description: 
		/// Field description: 
		public string ItemKey;
	/// Field name: playerBall
		/// Field type: PlayerBall
		/// Type description: 
		/// Field description: 
		public PlayerBall PlayerBall;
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


	



	#region Constructors
	/// <summary>
	/// Reply to an in-game purchase with the new money balances and the ball that was bought.
	/// </summary>
	public PurchaseInGameItemRetDTO() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.purchase.dto.PurchaseInGameItemRetDTO";
	}


		
		#endregion





		
		#region Methods

		public override void Destroy()
		{
		    base.Destroy();

    		this.PlayerBall = null;
	// armadillo: available for customization
	    // called when destroying objects    
		}


	#endregion


	}
