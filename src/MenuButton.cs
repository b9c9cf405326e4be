/*
 * A menu button that shows a chat, music, sound or leave icon according to its Type. Setting Type
 * swaps the sprite and moves the button's subscription to whichever signal fits the new type: SFX
 * volume for sound, music volume for music, the player's chat setting for chat. Those signals set
 * Type back to the ON or OFF form, so the icon follows the setting. Clicking raises SignalOnClick
 * with the current type.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuButton : MonoBehaviour {

    public delegate void SignaOnClickHandler(MenuBtnType type);
    public event SignaOnClickHandler SignalOnClick;

    /// <summary>
    /// Shared by all instances and filled once, from the Leave sprite's size, by the first button
    /// whose Awake sees either value at zero.
    /// </summary>
    public static float Height;
    public static float Width = 0;


    public Image Image;
    public Button Button;

    public Sprite ChatOn;
    public Sprite ChatOff;

    public Sprite MusicOn;
    public Sprite MusicOff;

    public Sprite SoundOn;
    public Sprite SoundOff;

    public Sprite Leave;

    private MenuBtnType m_type;

	public MenuBtnType Type {
		get {
			return m_type;
		}
		set {
			// Returning early also means setting the same type again neither repeats the
			// subscription nor refreshes the sprite.
			if (m_type == value) {
				return;
			}

			// Unsubscribing from the old type's signal first keeps a button on at most one of
			// these signals.
			if ( m_type == MenuBtnType.SOUND_ON || m_type == MenuBtnType.SOUND_OFF ) {
				ObvoVan.Gem.SoundManager.SignalOnSFXVolumeChange -= _onSFXVolumeChange;
			}
			if ( m_type == MenuBtnType.MUSIC_ON || m_type == MenuBtnType.MUSIC_OFF ) {
				ObvoVan.Gem.SoundManager.SignalOnMusicVolumeChange -= _onMusicVolumeChange;
			}
			if (m_type == MenuBtnType.CHAT_ON || m_type == MenuBtnType.CHAT_OFF) {
				if (Main.instance != null && Main.instance.Player != null) {
					Main.instance.Player.SignalOnChatSettingChange -= _onChatSettingChange;
				}
			}

			m_type = value;
			_updateGraphics();
			
			// Switching between the ON and OFF forms of one family removes and re-adds the same
			// handler, leaving one subscription.
			if ( m_type == MenuBtnType.SOUND_ON || m_type == MenuBtnType.SOUND_OFF ) {
				ObvoVan.Gem.SoundManager.SignalOnSFXVolumeChange += _onSFXVolumeChange;
			}
			if ( m_type == MenuBtnType.MUSIC_ON || m_type == MenuBtnType.MUSIC_OFF ) {
				ObvoVan.Gem.SoundManager.SignalOnMusicVolumeChange += _onMusicVolumeChange;
			}
			if (m_type == MenuBtnType.CHAT_ON || m_type == MenuBtnType.CHAT_OFF) {
				if (Main.instance != null && Main.instance.Player != null) {
					Main.instance.Player.SignalOnChatSettingChange += _onChatSettingChange;
				}
			}
		}
	}

	public void Awake() {
        if (Image == null)
            Image = gameObject.GetComponent<Image>();
        if (Button == null)
            Button = gameObject.GetComponent<Button>();

        if (Image == null)
            Debug.LogError("Couldn't get the Image component on the MenuBtn");
        if (Button == null)
            Debug.LogError("Couldn't get the Button component on the MenuBtn");

        if( Width == 0 || Height == 0 ) {
            if (Leave != null) {
                Width = Leave.rect.width;
                Height = Leave.rect.height;
            }
        }
    }

    /// <summary>
    /// Removes the subscription for the current type; the null and instance checks allow for those
    /// managers being gone already.
    /// </summary>
    public void OnDestroy() {
        if ( m_type == MenuBtnType.SOUND_ON || m_type == MenuBtnType.SOUND_OFF ) {
            if(ObvoVan.Gem.SoundManager != null)
				ObvoVan.Gem.SoundManager.SignalOnSFXVolumeChange -= _onSFXVolumeChange;
		}
		if ( m_type == MenuBtnType.MUSIC_ON || m_type == MenuBtnType.MUSIC_OFF ) {
            if (ObvoVan.Gem.SoundManager != null)
                ObvoVan.Gem.SoundManager.SignalOnMusicVolumeChange -= _onMusicVolumeChange;
		}
		if (m_type == MenuBtnType.CHAT_ON || m_type == MenuBtnType.CHAT_OFF) {
			if (Main.HasInstance && Main.instance.Player != null) {
				Main.instance.Player.SignalOnChatSettingChange -= _onChatSettingChange;
			}
		}

        SignalOnClick = null;
        
        if (Button != null) {
            Button.onClick = null;
        }

        Image = null;
        Button = null;

        ChatOn = null;
        ChatOff = null;

        MusicOn = null;
        MusicOff = null;

        SoundOn = null;
        SoundOff = null;

        Leave = null;
    }

    public void OnClickButton() {
        if (SignalOnClick != null) {
            SignalOnClick(m_type);
        }
    }

    /// <summary>
    /// LEAVE is only matched as the last branch of the sound chain. Any type without a sprite logs
    /// an error and leaves the image as it was.
    /// </summary>
    private void _updateGraphics() {
        Sprite textureSprite = null;

        if (m_type == MenuBtnType.CHAT_ON) {
            textureSprite = ChatOn;
        } else if( m_type == MenuBtnType.CHAT_OFF ) {
            textureSprite = ChatOff;
        }

        if (m_type == MenuBtnType.MUSIC_ON) {
            textureSprite = MusicOn;
        } else if (m_type == MenuBtnType.MUSIC_OFF) {
            textureSprite = MusicOff;
        }

        if (m_type == MenuBtnType.SOUND_ON) {
            textureSprite = SoundOn;
        } else if (m_type == MenuBtnType.SOUND_OFF) {
            textureSprite = SoundOff;
        } else if (m_type == MenuBtnType.LEAVE) {
            textureSprite = Leave;
        }

        if (textureSprite == null) {
            Debug.LogError("Couldn't find texture Sprite for MenuBtnType " + m_type);
            return;
        }

        // SetNativeSize runs only on an actual sprite change, so the button is resized to the new
        // icon's size.
        if (Image.sprite != textureSprite) {
            Image.sprite = textureSprite;
            Image.SetNativeSize();
        }
    }

    private void _onSFXVolumeChange(float sfxVol) {
        // A volume of 0 gives SOUND_OFF, and 0.3 gives SOUND_ON.
        if( sfxVol <= 0 ) {
            Type = MenuBtnType.SOUND_OFF;
        } else {
            Type = MenuBtnType.SOUND_ON;
        }
    }
    
    private void _onMusicVolumeChange(float musicVol) {
        if (musicVol <= 0) {
            Type = MenuBtnType.MUSIC_OFF;
        } else {
            Type = MenuBtnType.MUSIC_ON;
        }
    }

    private void _onChatSettingChange(bool isActive) {
        if(isActive) {
            Type = MenuBtnType.CHAT_ON;
        } else {
            Type = MenuBtnType.CHAT_OFF;
        }
    }
}
