/*
 * Home button for the player's ball. Awake localises its labels and colours two rows of step
 * images to show power and precision upgrade levels, and Start puts the ball's sprite on the
 * button. Each filled step takes the palette colour at its own index, and steps past the five
 * palette entries reuse the last colour. Unfilled steps get the not-upgraded blue.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BtnHomeBallsDisplayer : BtnHomeDisplayer 
{    
	public Image BtnBallsImage;

	public List<Image> ForceSteps;
	public List<Image> PrecisionSteps;
	
	public Text TxtForce;
	public Text TxtPrecision;
	public Text TxtUpgrade;

    public override void Awake()
    {
        base.Awake();

        if (TxtForce != null) TxtForce.text = ObvoVan.Gem.Localise.Get(LocaliseConstants.BALLS_POWER);
        if (TxtPrecision != null) TxtPrecision.text = ObvoVan.Gem.Localise.Get(LocaliseConstants.BALLS_PRECISION);
        
        if ( TxtUpgrade != null)
        {
			// Italian text gets font size 26; other languages keep the size set on the component.
			if (Main.instance.Lang == "it")
			{
				TxtUpgrade.fontSize = 26;
			}
        	TxtUpgrade.text = ObvoVan.Gem.Localise.Get(LocaliseConstants.BALLS_UPGRADE).ToUpper();
        } 
        
        if (ForceSteps != null && PrecisionSteps != null && Main.HasInstance && Main.instance.Player != null)
        {
        	Player player = Main.instance.Player;
        	int maxPower = player.PlayerBall.MaxPowerPCI;
        	int maxPrecision = player.PlayerBall.MaxPowerPrecisionPCI;
        	
        	int numModulo = 0;
        	int index = 0;
        	
        	bool isFull = player.PlayerBall.IsAtMaxPower;
        	bool isPrecisionFull = player.PlayerBall.IsAtMaxPrecision;
        	
        	Color colourEmpty = PerformanceBallDisplayer.COLOUR_NOT_UPDATED_BLUE;
        	Color[] colourMax = new Color[]{PerformanceBallDisplayer.COLOUR_STEP_0_UDPATED,
											 PerformanceBallDisplayer.COLOUR_STEP_1_UDPATED,
        									 PerformanceBallDisplayer.COLOUR_STEP_2_UDPATED,
        									 PerformanceBallDisplayer.COLOUR_STEP_3_UDPATED,
        									 PerformanceBallDisplayer.COLOUR_STEP_4_UDPATED};
			
			int colourMaxLength = colourMax.Length;
        	
			int count = 0;
			count = ForceSteps.Count;
			// numModulo counts the whole upgrade increments above the minimum, with partial
			// increments truncated by integer division. Step i is filled while numModulo >= i, so
			// step 0 is filled even with no upgrades. For example, MaxPowerPCI equal to MIN_POWER
			// plus two increments gives numModulo 2, so steps 0 to 2 are coloured.
			numModulo = (maxPower - BallConstants.MIN_POWER)/BallConstants.POWER_INCREASE;
			for (index = 0; index < count; index++)
			{
				// At max power every step is coloured, whatever numModulo gives.
				if (isFull)
				{
					ForceSteps[index].color = colourMax[index >= colourMaxLength ? colourMaxLength - 1 : index];
				}
				else
				{
				    ForceSteps[index].color = numModulo >= index ? colourMax[index >= colourMaxLength ? colourMaxLength - 1 : index] : colourEmpty;
				}
			}
			
        	count = PrecisionSteps.Count;
        	// Precision uses the same fill rule as the force row, with its own minimum and
        	// increment.
        	numModulo = (maxPrecision - BallConstants.MIN_PRECISION)/BallConstants.PRECISION_INCREASE;
        	for (index = 0; index < count; index++)
			{
				if (isPrecisionFull)
				{
					PrecisionSteps[index].color = colourMax[index >= colourMaxLength ? colourMaxLength - 1 : index];
				}
				else
				{
				    PrecisionSteps[index].color = numModulo >= index ? colourMax[index >= colourMaxLength ? colourMaxLength - 1 : index] : colourEmpty;
				}
			}
        }
	}

    public override void Start()
    {
        base.Start();
        UpdateGraphics();
    }

    public override void OnDestroy()
    {
        BtnBallsImage = null;
        ForceSteps = null;
        PrecisionSteps = null;
        TxtForce = null;
        TxtPrecision = null;
        TxtUpgrade = null;

        base.OnDestroy();
    }

	public void UpdateGraphics()
    {
		InGameProduct product = Main.instance.Player.PlayerBall.GetBallGraphicsForMainPlayer();
		
		Sprite graph = product.Sprite;
		// A null sprite leaves the image untouched, including its active state.
		if(graph != null)
        {
			BtnBallsImage.sprite = graph;
			BtnBallsImage.gameObject.SetActive(true);
		}
	}
}
