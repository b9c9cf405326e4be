/*
 * Home button variant that, after the base Start, tints its star and turns on the bump animation
 * when the main player has unredeemed achievements.
 */
using UnityEngine;
using UnityEngine.UI;

public class BtnHomeAchievementDisplayer : BtnHomeDisplayer 
{	
	private static Color COLOR_NEW_ACHIEVEMENT = new Color(1f, 0.90588236f, 0.3882353f); // ffe763
	private static Color COLOR_NO_ACHIEVEMENT = new Color(0.9490196f, 0.99215686f, 0.9372549f); // f2fdef
	
	public Image ImgStar;
    public BumpComponent BumpComponent;
		
	public override void Start()
	{
		base.Start();
		
		// If there is no main instance, player or achievement list, neither colour is set and the
		// star keeps its editor colour.
		if (Main.HasInstance && Main.instance.Player != null && Main.instance.Player.Achievements != null)
		{
		    if (Main.instance.Player.Achievements.GetUnredeemedCount() > 0)
		    {
		        this.BumpComponent.enabled = true;
		        ImgStar.color = COLOR_NEW_ACHIEVEMENT;
		    }else{
		        ImgStar.color = COLOR_NO_ACHIEVEMENT;
		    }
		}
	}

    public override void OnDestroy()
    {
        ImgStar = null;
        this.BumpComponent = null;

        base.OnDestroy();
    }
}
