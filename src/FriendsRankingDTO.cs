using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:52


public class FriendsRankingDTO : CDTOBase
{


		/// Field name: isCurrentRanking
		/// Field type: Boolean
		/// Type description: 
		/// Field description: 
		public Boolean IsCurrentRanking = true;
	/// Field name: friendsKey
		/// Field type: Token[]
		/// Type description: 
		/// Field description: 
		public List<object> FriendsKey { get; private set; }


	



	#region Constructors
	public FriendsRankingDTO() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.ranking.dto.FriendsRankingDTO";
	}


		
		#endregion





		
		#region Methods

		public override void Destroy()
		{
		    
    		this.FriendsKey = null;
	// armadillo: available for customization
	    // called when destroying objects    
		}

		/// <summary>
		/// A null or empty list clears FriendsKey rather than sending an empty array.
		/// </summary>
		public void AddFriendsKey(System.Collections.Generic.List<string> friendsKey)
		{
		    if (friendsKey == null || friendsKey.Count == 0)
		    {
		        this.FriendsKey = null;
		        return;
		    }

		    if (this.FriendsKey == null)
		    {
		        this.FriendsKey = new System.Collections.Generic.List<object>();
		    }
		    else
		    {
		        this.FriendsKey.Clear();
		    }

		    // The list is sent as a two-item pair, the Java type name followed by the keys, so the
		    // server can tell the collection type; changing that order breaks the server's reading
		    // of it.
		    this.FriendsKey.Add("java.util.ArrayList");
		    this.FriendsKey.Add(friendsKey);
		}


	#endregion


	}
