using UnityEngine;

/// <summary>
/// The custom music and sfx manager for our game
/// </summary>
namespace ObvoVan
{
    /// <summary>
    /// The first AudioSource on the object plays SFX and the second plays music. While the music
    /// plays, its volume eases toward MusicVol × the scale from PlayMusic.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        //--------------------------------------------------------------------//
		// DELEGATES                                                          //
		//--------------------------------------------------------------------//
        public delegate void SignalOnMusicVolumeHandler(float volume);
        public event SignalOnMusicVolumeHandler SignalOnMusicVolumeChange;
		public delegate void SignalOnSFXVolumeHandler(float volume);
        public event SignalOnSFXVolumeHandler SignalOnSFXVolumeChange;

		//--------------------------------------------------------------------//
		// CORE VARIABLES                                                     //
		//--------------------------------------------------------------------//
        //  The audioSource for the sound effects
        public AudioSource SFX;
        //  The audioSource for the music
        public AudioSource Music;

        //  The volume for our sfx
        private float m_sfxVol = 1f;
        //  The volume for our music
        private float m_musicVol = 1f;
        //  The imposed local scale on the music volume; the gem instances set this on start for now
        private float m_musicVolScale = 1f;

		//--------------------------------------------------------------------//
		// PROPERTIES                                                         //
		//--------------------------------------------------------------------//
		//  The volume of the sound effects
        public float SFXVol
        {
            get
            {
                return m_sfxVol;
            }
            set
            {
                // Negative values clamp to 0, and there is no upper clamp here.
                value = value < 0f ? 0f : value;
                // Listeners fire only on an actual change, so setting the same value twice
                // notifies once.
                if (m_sfxVol != value)
                {
                    m_sfxVol = value;
                    if (SignalOnSFXVolumeChange != null)
                    {
                        // The notification carries the clamped value, not the raw one that was
                        // assigned.
                        SignalOnSFXVolumeChange(m_sfxVol);
                    }
                }
            }
        }

        //  The volume of the  music
        public float MusicVol
        {
            get
            {
                return m_musicVol;
            }
            set
            {
                value = value < 0f ? 0f : value;
                if (m_musicVol != value)
                {
                    m_musicVol = value;
                    if (SignalOnMusicVolumeChange != null)
                    {
                        SignalOnMusicVolumeChange(m_musicVol);
                    }
                }
            }
        }

        //  Whether we're making any noise for sfx
        public bool IsSFXAudible
        {
            get
            {
                // Audible means the volume is above zero, not that anything is playing.
                return m_sfxVol > 0f;
            }
        }

        //  Whether we're making any noise for music
        public bool IsMusicAudible
        {
            get
            {
                return m_musicVol > 0f;
            }
        }

		//--------------------------------------------------------------------//
		// MONO BEHAVIOUR FUNCTIONS                                           //
		//--------------------------------------------------------------------//		
		//  Called before Update 
        public void Start()
        {
            //  Get the Audio Sources by Components
            var components = gameObject.GetComponents<AudioSource>();
            if (components != null)
            {
                if (components.Length >= 1)
                {
                    // Component order on the GameObject decides roles: index 0 is SFX and index 1
                    // is Music.
                    SFX = components[0];
                }
                if (components.Length >= 2)
                {
                    Music = components[1];
                    // Only the music source is set to loop.
                    Music.loop = true;
                }
            }
            else
            {
                Debug.LogError("[SoundManager] there is a problem, audioSources are not added on the game object, please add it to be able to play sfx (first audioSource added) and music (second audioSource added) ");
            }
        }

		//  Called when we're destroying this object
		public void OnDestroy()
		{
			// destroy signalling
			SignalOnMusicVolumeChange = null;
            SignalOnSFXVolumeChange = null;

            // get rid of some objects
            if (SFX != null)
            {
                SFX.Stop();
            }
            if (Music != null)
            {
                Music.Stop();
            }
            SFX = null;
            Music = null;
		}
        
		//  Makes sure the volume of the audio sources are set to the current volumes
        public void Update()
        {
            if (Music != null && Music.isPlaying)
            {
                // At 60 fps the factor is 5/60 ≈ 0.083, closing about 8% of the gap each frame, so
                // changes settle in roughly 0.6 s instead of jumping. This runs only while the
                // music plays.
                Music.volume = Mathf.Lerp(Music.volume, m_musicVol * m_musicVolScale, Time.deltaTime * 5);
            }
		}

        //  Plays music
        public void PlayMusic(AudioClip sound, float volumeScale = 1f)
        {
            //  If we don't have an audioSource for the music, we can't play any music
            if (Music == null)
            {
                Debug.LogError("[SoundManager.PlayMusic] impossible to play the music cause the audioSource is null, please add audioSource to the gameObject to be able to play music (music correspond to the second audioSource added)");
                return;
            }

            //  Make sure we have an audioSource and we're not already playing it
            if (sound == null || Music == null)
            {
                Debug.LogError("[SoundManager.PlayMusic] impossible to play the music cause it's either null or we don't have a music audio source");
                return;
            }
            // If music is already playing the call is ignored, even for a different clip, and the
            // volume scale is not changed.
            if (Music != null && !Music.isPlaying)
            {
                if (Music.clip != sound)
                {
                    Music.clip = sound;
                }
                // The scale persists and becomes part of the Update easing target.
                m_musicVolScale = volumeScale;
                // Volume is set directly here so playback starts at the target level without
                // easing in.
                Music.volume = volumeScale * m_musicVol;
                Music.Play();
            }
        }

        //  Stops playing any music
        public void StopMusic()
        {
            if (Music != null && Music.isPlaying)
            {
                // This pauses rather than stops the music source.
                Music.Pause();
            }
        }

        //  Plays a sound effect
        public void PlaySound(AudioClip sound, float volumeScale = 1f)
        {
            //  If we don't have an audioSource for the sfx, we can't play any sounds
            if (SFX == null)
            {
                Debug.LogError("[SoundManager.PlaySound] impossible to play the sfx cause the audioSource is null, please add audioSource to the gameObject to be able to play sfx (sfx correspond to the first audioSource added)");
                return;
            }

            //  Make sure we have an audioSource
            if (sound == null || SFX == null)
            {
                Debug.LogError("[SoundManager.PlaySound] impossible to play the sound cause it's either null or we don't have a SFX audio source");
                return;
            }

            //  Play the sound
            if (IsSFXAudible)
            {
                // A muted SFX volume skips the call entirely. PlayOneShot overlaps sounds already
                // playing, at volumeScale × SFXVol.
                SFX.PlayOneShot(sound, volumeScale * m_sfxVol);
            }
        }

        //  Stops playing any sounds
        public void StopSFX()
        {
            SFX.Stop();
        }
    }
}
