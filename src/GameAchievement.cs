using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:47


public class GameAchievement : CEntity, IComparable
{


		/// Field name: type
		/// Field type: AchievementType
		/// Type description: 
		/// Field description: 
		public int Type = -1;
	/// Field name: titleLocaTag
		/// Field type: String
		/// Type description: 
		/// Field description: 
		public string TitleLocaTag;
	/// Field name: levelsLocaTags
		/// Field type: String[]
		/// Type description: 
		/// Field description: 
		public List<string> LevelsLocaTags;
	/// Field name: redeemedLevel
		/// Field type: Long[]
		/// Type description: 
		/// Field description: 
		public List<long> RedeemedLevel;
	/// Field name: redeemGift
		/// Field type: Long[]
		/// Type description: 
		/// Field description: 
		public List<long> RedeemGift;


	



	#region Constructors
	public GameAchievement() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.model.achievements.GameAchievement";
	}


		
		#endregion



    #region Computed properties
    public string Title
    {
        // An empty string is returned when there is no tag.
        get { return this.TitleLocaTag != null ? Localise.Get(this.TitleLocaTag) : string.Empty; }
    }


    public AchievementType TypeAsAchievementType
    {
        get { return (AchievementType)this.Type; }
    }
    #endregion




    
		#region Methods

		public override void Destroy()
		{
		    base.Destroy();

    		this.LevelsLocaTags = null;
    		this.RedeemedLevel = null;
    		this.RedeemGift = null;
	// armadillo: available for customization
	    // called when destroying objects    
		}







    /// <summary>
    /// Returns the highest level whose threshold is at or below actionCount, or -1. For example,
    /// thresholds [10,50,100] and a count of 60 give 1. Assumes the thresholds go up.
    /// </summary>
    public int GetLevelPassed(Int64 actionCount)
    {
        if (this.RedeemedLevel == null)
        {
            return -1;
        }

        int numLevels = this.RedeemedLevel.Count;
        for (int i = 0; i < numLevels; i++)
        {
            if (this.RedeemedLevel[i] > actionCount)
            {
                return i - 1;
            }
        }

        return numLevels - 1;
    }



    public string GetDescription(int level)
    {
        // -1 from GetLevelPassed gives an empty string.
        if (level < 0)
        {
            return string.Empty;
        }

        int numLevels = this.LevelsLocaTags != null ? this.LevelsLocaTags.Count : 0;
        string locaTag = null;
        if (numLevels > 0)
        {
            // A level past the last tag falls back to the last tag.
            locaTag = level >= 0 && level < numLevels ? this.LevelsLocaTags[level] : this.LevelsLocaTags[numLevels - 1];
        }

        if (locaTag == null)
        {
            return string.Empty;
        }

        string description = Localise.Get(locaTag);
        // Ratio achievements show their amount as a percentage.
        string type = (this.Type == (Int32)AchievementType.REDEEM_RATIO_IN_LEAGUES || this.Type == (Int32)AchievementType.REDEEM_RATIO_AS_LEADER) ? "%" : string.Empty;
        description = description.Replace(LocaliseConstants.ACHIEVEMENT_TAG_VALUE, this.GetAmount(level) + type);

        return description;
    }


    public string GetLastDescription()
    {
        if (this.RedeemedLevel == null || this.RedeemedLevel.Count == 0)
        {
            return string.Empty;
        }
        return this.GetDescription(this.RedeemedLevel.Count - 1);
    }



    public Int64 GetAmount(int level)
    {
        int numAmounts = this.RedeemedLevel != null ? this.RedeemedLevel.Count : 0;
        return level >= 0 && level < numAmounts ? this.RedeemedLevel[level] : 0;
    }


    public Int64 GetReward(int level)
    {
        int numRewards = this.RedeemGift != null ? this.RedeemGift.Count : 0;
        return level >= 0 && level < numRewards ? this.RedeemGift[level] : 0;
    }




    /// <summary>
    /// Sorts by Type; equal types compare as 0.
    /// </summary>
    public int CompareTo(object obj)
    {
        GameAchievement server = obj as GameAchievement;

        if (server == null)
        {
            return 1;
        }

        return this.Type.CompareTo(server.Type);
    }

        public override string ToString()
        {
            return $"[GameAchievement Type: {this.TypeAsAchievementType}]";
        }
    #endregion

    public const int NUM_LEVELS_PER_ACHIEVEMENT = 3;

    }
