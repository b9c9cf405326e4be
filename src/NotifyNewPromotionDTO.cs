using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:46


public class NotifyNewPromotionDTO : CEntity
{


		/// Field name: primaryMoney
		/// Field type: Int
		/// Type description: 
		/// Field description: 
		public int PrimaryMoney;
	/// Field name: secondaryMoney
		/// Field type: Int
		/// Type description: 
		/// Field description: 
		public int SecondaryMoney;
	/// Field name: inGameProducts
		/// Field type: String[]
		/// Type description: 
		/// Field description: 
		public List<string> InGameProducts = new List<string>();
	/// Field name: discount
		/// Field type: Int
		/// Type description: 
		/// Field description: percentual (e.g 3 == 3%)
		public int Discount;
	/// Field name: storeProductID
		/// Field type: String
		/// Type description: 
		/// Field description: 
		public string StoreProductID;
	/// Field name: promoText
		/// Field type: String
		/// Type description: 
		/// Field description: 
		public string ImgPromo;

	/// Field name: forcedShow
		/// Field type: Boolean
		/// Type description: 
		/// Field description: true if the promotion has been shown in the current round
		public Boolean ForcedDisplay;
		/// Field name: campaignID
		/// Field type: String
		/// Type description: 
		/// Field description: 
		public string CampaignID;
	/// Field name: startCampaignTime
		/// Field type: Long
		/// Type description: 
		/// Field description: 
		public Int64 StartCampaignTimeMS;
	/// Field name: duration
		/// Field type: Int
		/// Type description: 
		/// Field description: 
		public int DurationInHours;

	    /// <summary>
	/// The order of the packs inside temporal prometions to show
	/// </summary>
	public string GroupID;

    

    /// <summary>
    /// Once timed out, it stays timed out without being checked again.
    /// </summary>
    private bool m_isTimeOut;

    #region Constructors
    public NotifyNewPromotionDTO() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.commercial.dto.NotifyNewPromotionDTO";
	}


		
		#endregion





		
		#region Methods

		public bool IsTimeOut
    {
        get
        {
            if (m_isTimeOut)
            {
                return true;
            }
            
            DateTime startCampaignDate = StartCampaignTimeMS.FromUTCMSTimestamp();
            DateTime endCampaignDate = startCampaignDate.AddHours(DurationInHours);
            // The UTC start is compared with local DateTime.Now, so the result depends on
            // FromUTCMSTimestamp's DateTime kind.
            TimeSpan timeLeft = endCampaignDate.Subtract(DateTime.Now);
            if (timeLeft <= TimeSpan.Zero)
            {
                m_isTimeOut = true;
            }

            return m_isTimeOut;
        }

    }

	#endregion


	}
