/*
 * Home-screen button that shows a localised label and, when clicked, plays the click sound and
 * switches to the "Balls" scene. In Awake it hands the main player to its ball displayer.
 */
using UnityEngine;
using UnityEngine.UI;
using static ObvoVan.Gem;

public class BtnBall : MonoBehaviour
{
	public Button BtnClick;
	public Text TxtBall;
	public PlayerBallDisplayer PlayerBallDisplayer;

    private void Awake()
    {
        PlayerBallDisplayer.Player = Main.instance.Player;
    }

    // Use this for initialization
    void Start ()
    {
		TxtBall.text = ObvoVan.Gem.Localise.Get(LocaliseConstants.HOME_MY_BALL);
		
		BtnClick.onClick.AddListener(_onClick);
	}
	
	public void OnDestroy()
    {
        if (BtnClick != null)
        {
            // Listeners are removed only while the button reference still exists.
            BtnClick.onClick.RemoveAllListeners();
        }
	    
        BtnClick = null;
        TxtBall = null;
        PlayerBallDisplayer = null;
	}

    private void _onClick()
    {
        SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1);
        Scene.ChangeScene("Balls", false);
    }
}
