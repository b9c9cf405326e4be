using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:51


public class AddSocialFriendsDTO : CDTOBase
{


		/// Field name: socialIDs
		/// Field type: String[]
		/// Type description: 
		/// Field description: 
		public List<object> SocialIDs { get; private set; }


	



	#region Constructors
	public AddSocialFriendsDTO() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.user.dto.AddSocialFriendsDTO";
	}


		
		#endregion





		
		#region Methods

		public override void Destroy()
		{
		    
    		this.SocialIDs = null;
	// armadillo: available for customization
	    // called when destroying objects    
		}

		/// <summary>
		/// Same pair layout as the friends ranking: Java type name first, then the IDs. An empty
		/// list clears the field.
		/// </summary>
		public void AddSocialIDs(System.Collections.Generic.List<string> socialIDs)
		{
		    if (socialIDs == null || socialIDs.Count == 0)
		    {
		        this.SocialIDs = null;
		        return;
		    }

		    if (this.SocialIDs == null)
		    {
		        this.SocialIDs = new System.Collections.Generic.List<object>();
		    }
		    else
		    {
		        this.SocialIDs.Clear();
		    }

		    this.SocialIDs.Add("java.util.ArrayList");
		    this.SocialIDs.Add(socialIDs);
		}


	#endregion


	}
