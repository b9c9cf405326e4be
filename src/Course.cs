/*
 * Models a course with its entry fee, jackpot and their money types, level name lists and a
 * required level. CompareTo orders courses by entry money type first and then by fee, so sorting a
 * list groups courses by cost. GetNameForDisplay and ToString turn the stored numeric type and
 * money codes into readable text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static ObvoVan.Gem;
using ObvoVan;


/**
 * Represents a course that has as reference a full game table view
 */
public class Course : CEntity, IComparable
{
	public int Index;
	public string ImageURL;
	public string DisplayName;
	public int Type;
		public bool IsTutorial => this.Type == (Int32)GameType.TUTORIAL || this.DisplayName == "Tutorial";

        public bool IsTraining => this.Type == (Int32)GameType.TRAINING || this.DisplayName == "Training";

    public bool CanBeChosen => ((GameType)this.Type).CanBeChosen();

    public int EntryFee;
		public int EntryFeeType;
	public int Jackpot;
		public int JackpotType;

	public int NumLevelsToUse;
		public List<string> LevelNames;
		public List<string> TieBreakLevelNames;

	


	public int LevelRequired;


    #region Constructors
    public Course() : base()
	{
		ServerClassName = "com.obvovan.microgolfmulti.server.model.course.Course";
	}

		public int  CompareTo(  object  obj  )
	{
		Course dto = obj as Course;
		if (dto == null) 
		{
			// A non-Course argument, including null, sorts after this course.
			return -1;
		}

		// PRIMARY entry fees sort before SECONDARY ones whatever the amounts: a PRIMARY course
		// costing 500 comes before a SECONDARY one costing 10.
		if (EntryFeeType == (int)MoneyType.PRIMARY && dto.EntryFeeType == (int)MoneyType.SECONDARY)
		{
			return -1;
		}
		else if (EntryFeeType == (int)MoneyType.SECONDARY && dto.EntryFeeType == (int)MoneyType.PRIMARY)
		{
			return 1;
		}
		else
		{
			// The same money type, or any other pair of types, falls back to comparing EntryFee,
			// and equal fees give 0.
			if (EntryFee < dto.EntryFee)
			{
				return -1;
			}
			else if (EntryFee > dto.EntryFee)
			{
				return 1;
			}
		}

		return 0;
	}

	public string GetNameForDisplay()
	{
	    string display = null;

	    if (this.Type == (Int32)GameType.TRAINING)
	    {
	        display = Localise.Get(LocaliseConstants.HOME_TRAINING);
	    }
	    else
	    {
	        display = Localise.Get(LocaliseConstants.COURSES_PREFIX + this.DisplayName);    
	    }

	    // Falls back to the raw DisplayName when the lookup yields null or empty.
	    return !string.IsNullOrEmpty(display) ? display : this.DisplayName;
	}


	    /// <summary>
	    /// Returns a <see cref="System.String" /> that represents the current <see cref="T:Course" />.
	    /// </summary>
	    /// <returns>A <see cref="System.String" /> that represents the current <see cref="T:Course" />.</returns>
	    public override string ToString()
	    {
	        return $"[Course key: {this.Key}, name: {this.DisplayName}, type: {(GameType)this.Type}, entry {this.EntryFee} ({(MoneyType)this.EntryFeeType}), jackpot: {this.Jackpot} ({(MoneyType)this.JackpotType})]";
	    }


    #endregion
}
