using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;

//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:47


public class PlayerAchievement : CDTOBase
{


		/// Field name: currentCount
		/// Field type: Long
		/// Type description: 
		/// Field description: 
		public Int64 CurrentCount;
    
    AchievementType m_type = AchievementType.NONE;
    /// <summary>
    /// GetAchievementTypeFromValue(int) could cause garbage generation
    /// therefore, we chose to convert the type only when the user asks for
    /// this because some methods call this property more than once, which
    /// would create multiple unecessary objects in memory
    /// 
    /// if this property returns NONE, then the value could not be converted
    /// to an AchievementType
    /// </summary>
    [JsonIgnore]
    public AchievementType Type
    {
        get
        {
            return m_type;
        }
        set
        {
            // An invalid type is stored as NONE, with a warning.
            if (value.IsValid())
            {
                m_type = value;
            }
            else
            {
                UnityEngine.Debug.LogWarning("[PlayerAchievement] When setting a PlayerAchievement type, we couldn't get a valid AchievementType for the one passed (" + value + ")");
                m_type = AchievementType.NONE;
            }
        }
    }
		/// Field name: redeemedDates
		/// Field type: Long[]
		/// Type description: 
		/// Field description: 
		public List<long> RedeemedDates;
	/// Field name: redeemedStep
		/// Field type: Int
		/// Type description: 
		/// Field description: 
		public int RedeemedStep = -1;

    
	



	#region Constructors
	public PlayerAchievement() : base()
	{
		this.ServerClassName = "com.obvovan.microgolfmulti.server.model.achievements.PlayerAchievement";
	}


		
		#endregion





		
		#region Methods

		public override void Destroy()
		{
		    base.Destroy();

    		this.RedeemedDates = null;
	// armadillo: available for customization
	    // called when destroying objects    
		}

		/// <summary>
		/// Merges without going backwards: counts, the step and each date only increase, and Type
		/// is set only while it is still NONE.
		/// </summary>
		public void UpdateFrom(PlayerAchievement server)
		{
		    if (server.CurrentCount > CurrentCount)
		    {
		        CurrentCount = server.CurrentCount;
		    }

		    if (server.RedeemedStep > RedeemedStep)
		    {
		        RedeemedStep = server.RedeemedStep;
		    }

		    if (server.Type != AchievementType.NONE && Type == AchievementType.NONE)
		    {
		        Type = server.Type;
		    }

		    if (this.RedeemedDates == null)
		    {
		        this.RedeemedDates = new List<long>();
		    }
		    if (server.RedeemedDates != null)
		    {
		        int numIndexes = server.RedeemedDates.Count;
		        for (int i = 0; i < numIndexes; i++)
		        {
		            if (i >= RedeemedDates.Count)
		            {
		                RedeemedDates.Add(server.RedeemedDates[i]);
		            }
		            else if (server.RedeemedDates[i] > RedeemedDates[i])
		            {
		                RedeemedDates[i] = server.RedeemedDates[i];
		            }
		        }
		    }
		}

    /// <summary>
    /// Returns the sum of the number of redeemed levels
    /// </summary>
    /// <returns>The curr level.</returns>
    public int GetCurrLevel()
    {
        // Counts levels up to the first unredeemed one, marked by a date of 0 or less. For
        // example, dates [5,0,7] give 1.
        int numAchLevels = this.RedeemedDates != null ? this.RedeemedDates.Count : 0;
        for (int i = 0; i < numAchLevels; i++)
        {
            if (RedeemedDates[i] <= 0)
            {
                return i;
            }
        }
        return numAchLevels == 0 ? 0 : numAchLevels;
    }

    /// <summary>
    /// Returns how many achievements the user did not redeem (not including the last step
    /// because this can always be redeemed)
    /// </summary>
    /// <returns>The unredeemed count.</returns>
    public int GetUnredeemedCount(GameAchievement achievement)
    {
        if (achievement == null || achievement.RedeemedLevel == null || achievement.RedeemedLevel.Count == 0)
        {
            return 0;
        }

        int currLevel = achievement.GetLevelPassed(CurrentCount);
        if (currLevel < 0)
        {
            return 0;
        }

        int numUnredeemed = 0;
        // The loop is capped at the last level index so it never reads past RedeemedLevel.
        int numToCheck = currLevel;
        if (numToCheck >= achievement.RedeemedLevel.Count)
        {
            numToCheck = achievement.RedeemedLevel.Count - 1;
        }

        for (int i = 0; i <= numToCheck; i++)
        {
            // A missing date counts as unredeemed.
            Int64 redeemed = this.RedeemedDates != null && this.RedeemedDates.Count > i ? this.RedeemedDates[i] : 0;
            if (redeemed <= 0)
            {
                numUnredeemed++;
            }
        }

        return numUnredeemed;
    }

        public override string ToString()
        {
            return $"[PlayerAchievement type: {this.Type}]";
        }
    #endregion


    }
