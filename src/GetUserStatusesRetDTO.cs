using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:50


public class GetUserStatusesRetDTO : CDTOBase
{


		/// Field name: statuses
		/// Field type: UserStatusDTO[]
		/// Type description: 
		/// Field description: 
		public List<UserStatusDTO> Statuses = new List<UserStatusDTO>();


	



	#region Constructors
	public GetUserStatusesRetDTO() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.user.dto.GetUserStatusesRetDTO";
	}


		
		#endregion





		
		#region Methods

		public override void Destroy()
		{
		    

    		// Each status is destroyed, which also removes its event subscribers.
    		if (this.Statuses != null)
    		{
    		    foreach (UserStatusDTO userStatusDTO in this.Statuses)
    		    {
    		        userStatusDTO.Destroy();
    		    }
    		}
    		this.Statuses = null;
	// armadillo: available for customization
	    // called when destroying objects    
		}


	#endregion


	}
