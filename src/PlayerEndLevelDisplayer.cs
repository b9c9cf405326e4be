/*
 * Holds the end-of-level result widgets, which start hidden: Awake deactivates each one that is
 * assigned and skips any that are not, so every widget stays off until something activates it.
 */
#region
using UnityEngine;
using UnityEngine.UI;

#endregion

public class PlayerEndLevelDisplayer : MonoBehaviour 
{
    public GameObject BarXP;
	public Text TextScore;
	public Text TextVictoryState;
	public Button BtnAddFriends;
	public GameObject GoStar;
	public Text TxtOpponentLevel;

	public void Awake()
	{
		if(BarXP != null)
			BarXP.gameObject.SetActive(false);
		if(TextScore != null)
			TextScore.gameObject.SetActive(false);
		if(TextVictoryState != null)
			TextVictoryState.gameObject.SetActive(false);
		if(BtnAddFriends != null)
			BtnAddFriends.gameObject.SetActive(false);
		if(GoStar != null)
			GoStar.SetActive(false);
		if(TxtOpponentLevel != null)
			TxtOpponentLevel.gameObject.SetActive(false);
	}                                                     

	/// <summary>
	/// Button listeners are removed before the references are cleared, because once the field is
	/// null there is no handle left to reach them.
	/// </summary>
	public void OnDestroy()
	{	
		if(BtnAddFriends != null)
			BtnAddFriends.onClick.RemoveAllListeners();
		BarXP = null;
		TextScore = null;
		TextVictoryState = null;
		BtnAddFriends = null;
		GoStar = null;
		TxtOpponentLevel = null;
	}
}
