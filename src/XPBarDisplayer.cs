/*
 * Shows a player's level, name, avatar and XP progress, and animates XP gains through level-ups.
 * Progress is drawn by setting ImageBarXP's x scale to 1 minus the filled fraction. XP changes
 * from the assigned Player go through _onXPChange into _changeBarXp. A target of 1 or more fills
 * the bar, and when that tween ends, _updateLevel resets the bar and raises the level. The star
 * pop and level-text fade then run through _onTweenStarUp and _onTweenStarDown, after which any
 * leftover fraction is tweened. SignalOnTweenXPFinished fires once nothing is left over. Update
 * steps all three tweens.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using ObvoVan;
using static ObvoVan.Gem;

public class XPBarDisplayer : MonoBehaviour {

	public delegate void SignalOnTweenXPFinishedHandler();
	public event SignalOnTweenXPFinishedHandler SignalOnTweenXPFinished;
	
	public Image ImageAvatar;
	public Image BorderAvatar;
	public Image ImageBarXP;
	public Text TxtLevel;
	public Text TxtPlayerName;
	public Image StarContener;
	public ParticleSystem FxLevelUp;
	
	private Tween m_tweenBarXP;
	private Tween m_tweenStar;
	private Tween m_tweenAlpha;
	private CanvasGroup m_TxtLvlCanvasGroup;
	/// <summary>
	/// The part of a target above a full bar, carried into the next level; for example, 1.3 leaves
	/// 0.3.
	/// </summary>
	private float m_xpPCRemaining = 0;
	private bool m_isNewLevel = false;
	/// <summary>
	/// The level shown during the animation; each level-up adds one.
	/// </summary>
	private int m_currTweenLevel = 0;
	private Player m_player;
	
	/// <summary>
	/// Duration arguments for the bar tween: the fast one is used with linear easing when filling
	/// the bar to a level-up, the other with ease-out otherwise.
	/// </summary>
	private static float TWEEN_BAR_XP_SPEED = 2;
	private static float TWEEN_BAR_XP_SPEED_FAST = 1;
	
	public Player Player {
		set {
			m_player = value;
			if (value != null) {
				// Removing the handler before adding it stops the same player being subscribed
				// twice when it is assigned again.
				value.SignalOnXPChange -= _onXPChange;
				value.SignalOnXPChange += _onXPChange;
				TxtLevel.text = "" + value.CurrLevel;
				if (TxtPlayerName != null) {
					TxtPlayerName.text = PlayerNicknameUtil.GetNicknameForDisplay (value);
				}
				if (BorderAvatar != null) {
					BorderAvatar.color = m_player.CurrentPlayerColour.COLOR_BACKGROUND;
				}
				if (value.ImageURL != null && ImageAvatar != null) {
					// The avatar is set later, in _onProfileImageLoaded, when loading finishes.
					value.LoadImageTexture2D(_onProfileImageLoaded);
				}
			}
		}
	}
	
	public void OnDestroy() {
		if (m_tweenBarXP != null) {
			m_tweenBarXP.Destroy();
		}
		if (m_tweenStar != null) {
			m_tweenStar.SignalOnFinished -= _onTweenStarUp;
			m_tweenStar.SignalOnFinished -= _onTweenStarDown;
		}
		
		ImageAvatar = null;
		BorderAvatar = null;
		ImageBarXP = null;
		TxtLevel = null;
		m_tweenBarXP = null;
		m_tweenStar = null;
		m_tweenAlpha = null;
		m_TxtLvlCanvasGroup = null;
		if (m_player != null) {
			m_player.SignalOnXPChange -= _onXPChange;
		}
		m_player = null;
		TxtPlayerName = null;
		
		SignalOnTweenXPFinished = null;

		StarContener = null;
		FxLevelUp = null;
	}
	
	public void Update() {
		if (m_tweenBarXP != null && m_tweenBarXP.IsFinished == false) {
			m_tweenBarXP.Update();
		}
		if (m_tweenStar != null && m_tweenStar.IsFinished == false) {
			m_tweenStar.Update();
		}
		// The alpha tween only produces a value; this line copies it into the level text's
		// CanvasGroup on each frame.
		if (m_tweenAlpha != null && m_TxtLvlCanvasGroup != null && m_tweenAlpha.IsFinished == false) {
			m_tweenAlpha.Update();
			m_TxtLvlCanvasGroup.alpha = m_tweenAlpha.CurrValF;
		}
	}
	
	public void UpdateLevel(int level) {
		// Also resets the level the animation counts up from.
		m_currTweenLevel = level;
		if (TxtLevel != null) {
			TxtLevel.text = level.ToString();
		}
	}
	
	public void OnClickProfile() {
		Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);
		if (Scene.CurrSceneName != "Profile") {
			Scene.ChangeScene("Profile");
		}
	}
	
	public void InitPlayerXp(float CurrXPPC, bool withTween = false) {
		_changeBarXp(CurrXPPC, withTween);
	}
	
	public void InitPlayerXp(bool withTween = false) {
		if (m_player == null) {
			return;
		}
		_changeBarXp(m_player.CurrXPPC, withTween);
	}
	
	public void Clear() {
		if (TxtLevel != null) {
			TxtLevel.text = "0";
		}
		
		if (TxtPlayerName != null) {
			TxtPlayerName.text = string.Empty;
		}
	}
	
	public void SetColourStar(PlayerScoresColoursBase colour) {
		if (StarContener != null && colour != null) {
			StarContener.color = colour.COLOR_BACKGROUND;
		}
	}
	
	public void UpdateLevelTest() {
		m_currTweenLevel = Main.instance.Player.CurrLevel;
		_updateLevel();
	}
	
	private void _onXPChange (long xp, int level, float xpPC, bool isNewLevel) {

		// Bug quick fix
		// Because the _changeBarXp is called twice before the first tween is finish,
		// using the actual size of the image as start value for the new level up for correct result.
		float currBarPC = 1f - ImageBarXP.gameObject.transform.localScale.x;
		float toNextBarPC = (float) Math.Round(xpPC + currBarPC, 2);
		_changeBarXp(toNextBarPC, true);
	}
	
	private void _changeBarXp(float xpPercent, bool withTween = true) {

		// While a bar tween is running, a new target is dropped.
		if (m_tweenBarXP != null) {
			return;
		}
		
		// For example, 1.3 marks a level-up, stores 0.3 as the remainder, and fills the bar to 1
		// (x scale 0).
		if (xpPercent >= 1) {
			m_isNewLevel = true;
			m_xpPCRemaining = xpPercent -1;
			xpPercent = 1;
		}
		else {
			m_isNewLevel = false;
			m_xpPCRemaining = 0;
		}
		
		if (withTween) {
			m_tweenBarXP = new Tween(ImageBarXP.gameObject);
			m_tweenBarXP.SignalOnFinished += _onTweenBarXPFinished;
			m_tweenBarXP.TweenScale(new Vector3(1-xpPercent, 1), m_isNewLevel ? "linear" : "easeOut", m_isNewLevel ? TWEEN_BAR_XP_SPEED_FAST : TWEEN_BAR_XP_SPEED);
		}
		else {
			ImageBarXP.gameObject.transform.localScale = new Vector3(1-xpPercent, 1);
		}
	}
	
	private void _onTweenBarXPFinished(Tween tween) {

		// The tween is cleared before _updateLevel, so the remainder's _changeBarXp is not blocked
		// by the running-tween guard.
		m_tweenBarXP.Destroy();
		m_tweenBarXP = null;
		
		if (m_isNewLevel) {
			_updateLevel();
		}
		else {
			m_xpPCRemaining = 0;
			if (SignalOnTweenXPFinished != null) {
				SignalOnTweenXPFinished();
			}
		}
	}
	
	private void _onProfileImageLoaded(Texture2D texture) {
		if(texture == null) {
			Debug.LogError("Couldn't load the player's profile image"); return;
		}
		if (ImageAvatar != null) {
			// Crops a square from the bottom-left corner using the shorter side; a 200x150 texture
			// gives a 150x150 rectangle.
			float min = texture.width < texture.height ? texture.width:texture.height;
			ImageAvatar.sprite = Sprite.Create(texture, new Rect(0,0,min,min), new Vector2(0.5f,0.5f));
		}
	}
	
	private void _updateLevel() {

		// Resets the bar to empty (x scale 1) before the remainder is tweened.
		ImageBarXP.gameObject.transform.localScale = new Vector3(1,1);
		m_currTweenLevel ++;
		
		//animation only on new lvl
		if (StarContener != null && TxtLevel != null) {
			// The star tween is reused; _onTweenStarUp continues the sequence when the pop
			// finishes.
			if (m_tweenStar == null) {
				m_tweenStar = new Tween(StarContener.gameObject);
			}
			m_tweenStar.SignalOnFinished += _onTweenStarUp;
			m_tweenStar.TweenScale(Vector3.one*2.2f, "easeOut", 0.25f);

			if (m_TxtLvlCanvasGroup == null) {
				m_TxtLvlCanvasGroup = TxtLevel.GetComponent<CanvasGroup>();
			}
			if (m_TxtLvlCanvasGroup != null) {
				if (m_tweenAlpha == null) {
					m_tweenAlpha = new Tween(TxtLevel.gameObject);
				}
				// Fades the level text from 1 to 0 while the star grows.
				m_tweenAlpha.TweenFloat(1, 0, "easeIn", 0.15f, 0.05f);
			}

		}
		else{
			// Without both a star and a level text there is no animation: the new level is shown
			// and the sequence continues at once.
			if (TxtLevel != null) {
				TxtLevel.text = "" + m_currTweenLevel;
			}
			if (m_xpPCRemaining > 0) {
				_changeBarXp(m_xpPCRemaining);
			}
			else if (SignalOnTweenXPFinished != null) {
				SignalOnTweenXPFinished();
			}
		}
	}

	private void _onTweenStarUp(Tween tween) {
		// Each step removes its own handler, so the reused star tween does not call it again.
		tween.SignalOnFinished -= _onTweenStarUp;
		
		if (FxLevelUp != null) {
			FxLevelUp.gameObject.SetActive(true);
			FxLevelUp.Play();
		}
		
		if (TxtLevel != null) {
			TxtLevel.text = "" + m_currTweenLevel;
		}
		
		if (m_TxtLvlCanvasGroup != null) {
			if (m_tweenAlpha == null) {
				m_tweenAlpha = new Tween(TxtLevel.gameObject);
			}
			m_tweenAlpha.TweenFloat(0, 1, "easeIn", 0.35f, 0.15f);
		}

		m_tweenStar.SignalOnFinished += _onTweenStarDown;
		// Shrinks the star back to normal size; _onTweenStarDown runs when that finishes.
		m_tweenStar.TweenScale(Vector3.one, "easeIn", 0.2f, 0.4f);
	}
	
	private void _onTweenStarDown(Tween tween) {
		tween.SignalOnFinished -= _onTweenStarDown;
		
		if (m_TxtLvlCanvasGroup != null) {
			m_TxtLvlCanvasGroup.alpha = 1;
		}

		// Multiple levels chain through here: 2.1 fills once with 1.1 left over, then fills again
		// with 0.1 left, and only then is the finish signal raised.
		if (m_xpPCRemaining > 0) {
			_changeBarXp(m_xpPCRemaining);
		}else if (SignalOnTweenXPFinished != null) {
			SignalOnTweenXPFinished();
		}
	}
}
