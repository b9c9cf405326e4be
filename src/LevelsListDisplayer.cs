/*
 * Shows level markers: CreateLevelsDisplayer enables the first numLevels images and dims all of
 * them to half alpha, then StartLevel raises one marker to full opacity.
 */
#region
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
#endregion

public class LevelsListDisplayer : MonoBehaviour
{
	public List<Image> LevelsList; 

	private static Color m_colorAlpha = new Color(227/255f, 244/255f, 225/255f , .5f);
	private static Color m_colorFull = new Color(227/255f, 244/255f, 225/255f);
	public void OnDestroy()
	{	
		LevelsList = null;
	}

	public void CreateLevelsDisplayer(int numLevels)
	{
		int i = 0;
		foreach(var p in LevelsList){
			p.enabled = (i < numLevels);
			p.color = m_colorAlpha;
			i++;
		}
	}

	public void StartLevel(int levelEndIndex)
	{
		// Indexes at or past the list size are ignored.
		if(levelEndIndex < LevelsList.Count)
			LevelsList[levelEndIndex].color = m_colorFull;
	}
}
