using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:50


public class GetUserStatusesDTO : CDTOBase
{


	/// Field name: keys
		/// Field type: Token[]
		/// Type description: 
		/// Field description: 
		public List<object> Keys { get; private set; }


	



	#region Constructors
	public GetUserStatusesDTO() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.user.dto.GetUserStatusesDTO";
	}


		
		#endregion





		
		#region Methods

		public override void Destroy()
		{
		    
    		this.Keys = null;
	// armadillo: available for customization
	    // called when destroying objects    
		}

		/// <summary>
		/// Unlike the other Add methods, a null or empty list is still sent, inside the type-name
		/// pair.
		/// </summary>
		public void AddKeys(List<string> keys)
		{
		    if (Keys == null)
		    {
		        Keys = new System.Collections.Generic.List<object>();
		    }
		    else
		    {
		        Keys.Clear();
		    }

		    this.Keys.Add("java.util.ArrayList");
		    this.Keys.Add(keys);
		}


	#endregion


	}
