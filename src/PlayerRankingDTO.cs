using System;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:52


public class PlayerRankingDTO : CDTOBase, IComparable
{


		/// Field name: golfNickname
		/// Field type: String
		/// Type description: 
		/// Field description: 
		public string GolfNickname;
	/// Field name: ranking
		/// Field type: Int
		/// Type description: 
		/// Field description: 
		public int Ranking;
	/// Field name: imageURL
		/// Field type: String
		/// Type description: 
		/// Field description: 
		public string ImageURL;
	/// Field name: primaryMoney
		/// Field type: Int
		/// Type description: 
		/// Field description: 
		public int PrimaryMoney;
	/// Field name: lastWeekRankingEarningsType
		/// Field type: Int
		/// Type description: 
		/// Field description: 
		public int LastWeekRankingEarningsType = 1;
	/// Field name: lastWeekRankingEarnings
		/// Field type: Int
		/// Type description: 
		/// Field description: 
		public int LastWeekRankingEarnings;
	


		/// <summary>
		/// Setting XP through JSON also recomputes Level, so Level is never sent and always follows
		/// the last XP set.
		/// </summary>
		[JsonProperty(PropertyName = "xp")]
		public Int64 XP
		{
		    get
		    {
		        return m_xp;
		    }
		    
		    set
		    {
		        m_xp = value;
		        // update level from xp
		        float aux = 0f;
		        this.Level = PlayerXPLevelUtil.GetLevel(m_xp, out aux);
		    }
		}



		/// Field name: gold_uid
		/// Field type: Long
		/// Type description: 
		/// Field description: 
		public Int64 GolfUID = -1;

        [JsonIgnore]
        public Int32 Level;

        private Int64 m_xp;
    #region Constructors
	public PlayerRankingDTO() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.ranking.dto.PlayerRankingDTO";
	}


		
		#endregion





		
		#region Methods

		/// <summary>
		/// Orders by Ranking ascending and puts anything that is not a PlayerRankingDTO after this
		/// one. The subtraction could overflow for extreme Ranking values.
		/// </summary>
		public int CompareTo(object obj)
		{
		    PlayerRankingDTO dto = obj as PlayerRankingDTO;
		    if (dto == null)
		    {
		        return -1;
		    }
		    return this.Ranking - dto.Ranking;
		}


	#endregion


	}
