using UnityEngine;
using System.Collections;

// NOTE: Should we add the extra steps of 'startReloadingScene', 'retry',
// or 'continue' if we fail? not sure, so not gonna for now

namespace ObvoVan
{
	/// <summary>
	/// Events fire in this order: SignalOnSceneChanging, then SignalOnSceneLoading once the screen
	/// is covered, then SignalOnSceneLoaded from OnLevelWasLoaded, then SignalOnSceneChanged after
	/// the fade-out. The sequence only completes if this object survives the level load.
	/// </summary>
	public class SceneController : MonoBehaviour
	{
		//--------------------------------------------------------------------//
		// CORE VARIABLES                                                     //
		//--------------------------------------------------------------------//
		// signalling
		public delegate void SignalOnSceneChangedHandler(string name);
		public event SignalOnSceneChangedHandler SignalOnSceneChanged;
		public delegate void SignalOnSceneChangingHandler();
		public event SignalOnSceneChangingHandler SignalOnSceneChanging;
		public delegate void SignalOnSceneLoadedHandler(string name);
		public event SignalOnSceneLoadedHandler SignalOnSceneLoaded;
		public delegate void SignalOnSceneLoadingHandler(string name);
		public event SignalOnSceneLoadingHandler SignalOnSceneLoading;
		
		// whether this scene will fade in/out
		public float FadeSpeed = 0.8f;
		public bool ShouldFade = true;
		public Texture2D FadeTexture;
		/// <summary>
		/// Lower GUI.depth draws on top, so this keeps the fade above other OnGUI content.
		/// </summary>
		private int m_drawDepth = -1000;
		private float m_alpha = 1f;

		// the next scene we're going to load
		private string m_nextScene;
		
		// fade variables
		protected FadeDir m_fadeDir;
		protected bool m_isOverridingShouldFade;
		
		//--------------------------------------------------------------------//		
		// PROPERTIES                                                         //
		//--------------------------------------------------------------------//
		// the name of the current scene
		public string CurrSceneName
		{
			get
			{
				return Application.loadedLevelName;
			}
		}

		// whether we're in the middle of chanign scenes
		public bool IsChangingScene { get; private set; }

		// whether we've entirely changed scenes
		public bool HasSceneChanged { get; private set; }
		
		//--------------------------------------------------------------------//		
		// MONOBEHAVIOUR METHODS                                              //
		//--------------------------------------------------------------------//
		/// <summary>
		/// Start is called after all Awake methods but before the first Update
		/// call on this gameObject.
		/// </summary>
		public void Start()
		{
			// NOTE: this is hacky; serverSceneSrvice is loaded on awake, but the changes scene
			// function dispatches has finished with SceneLoaded, so gets confused as serverSceneSrvice
			// has alread been changed, so we just skip it (17/1/14)
			HasSceneChanged = true;

			// don't fade by default if a fade texture wasn't given
			if (FadeTexture == null) 
			{
				// With no texture, fading is off and the fade-out step finishes on the first OnGUI
				// after the load.
				ShouldFade = false;
			}
		}

		public void OnDestroy()
		{
			// stop all coroutines
			StopAllCoroutines();

			// destroy events
			SignalOnSceneChanged = null;
			SignalOnSceneChanging = null;
			SignalOnSceneLoaded = null;
			SignalOnSceneLoading = null;

			FadeTexture = null;
		}

		public void OnGUI () 
		{
			if (m_fadeDir == FadeDir.NONE) 
			{
				return;
			}

			// draw fade texture
			if (FadeTexture != null && ShouldFade) 
			{
				// IN raises alpha toward 1 to cover the screen, and OUT lowers it toward 0.
				int modifier = m_fadeDir == FadeDir.IN ? 1 : -1;
				
				// At FadeSpeed 0.8, going from 0 to 1 takes 1.25 s, the same as the wait in
				// _startFade.
				m_alpha += FadeSpeed * modifier * Time.deltaTime; 
				m_alpha = Mathf.Clamp01(m_alpha);
				
				GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, m_alpha);
				GUI.depth = m_drawDepth;
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), FadeTexture);
			}


			// check if we're done fading out
			if (m_fadeDir == FadeDir.OUT) 
			{
				// Exactly 0 is reachable because Clamp01 pins the value at the bound.
				if (m_alpha == 0f || FadeTexture == null || !ShouldFade) 
				{										
					m_fadeDir = FadeDir.NONE;
					HasSceneChanged = true;
					IsChangingScene = false;

					// invert to original if we've set it to be overriden
					if (m_isOverridingShouldFade) 
					{
						// This flips ShouldFade back, undoing the flip made in ChangeScene.
						ShouldFade = !ShouldFade;
					}
					
					// we're done
					if (SignalOnSceneChanged != null) 
					{
						SignalOnSceneChanged(CurrSceneName);
					}
				}
			}
		}

		/// <summary>
		/// Unity message that's called when a new level was loaded
		/// </summary>
		public void OnLevelWasLoaded()
		{
			// check if we're done loading
			if (m_fadeDir == FadeDir.IN) 
			{
				// Only loads started through ChangeScene set IN, so other level loads leave this
				// state alone.
				m_fadeDir = FadeDir.OUT;

				if (SignalOnSceneLoaded != null) 
				{
					SignalOnSceneLoaded(CurrSceneName);
				}
			}
		}

		//--------------------------------------------------------------------//
		// PUBLIC INTERFACE                                                   //
		//--------------------------------------------------------------------//
		/// <summary>
		/// Changes to the scene with the name given
		/// </summary>
		public void ChangeScene(string scene, bool shouldOverrideShouldFade=false)
		{
			// don't change to new scene if we're in the middle of changing yet
			if (IsChangingScene) 
			{
				Debug.LogError("[SceneController] Can't change scene to '" + scene + "', as we're currently "
							 + "changing to '" + m_nextScene + "'");
				// A request made during a change is rejected, not queued.
				return;
			}

			// make sure we arent going to the current scene though
			if (scene == CurrSceneName) 
			{
				Debug.LogWarning("[SceneController] Not changing to scene '" + scene 
							   + "' as it's already our current one");
				return;
			}

			// override it if need be
			m_isOverridingShouldFade = shouldOverrideShouldFade;
			if (m_isOverridingShouldFade) 
			{
				// The override inverts ShouldFade for this one change only.
				ShouldFade = !ShouldFade;
			}

			// begin to change the scene
			if (SignalOnSceneChanging != null) 
			{
				SignalOnSceneChanging();
			}

			IsChangingScene = true;
			m_nextScene = scene;			
			HasSceneChanged = false;

			// The coroutine is started by name so it can be stopped by name; OnDestroy's
			// StopAllCoroutines also ends it.
			StartCoroutine("_startFade");
		}
		
		//--------------------------------------------------------------------//		
		// INTERNAL METHODS                                                   //
		//--------------------------------------------------------------------//
		private IEnumerator _startFade()
		{			
			// set up the fade in; OnGUI will catch this and make the texture just get alpha = 0
			m_alpha = 0f;				
			m_fadeDir = FadeDir.IN;

			// only wait if we actually have a fade
			float fadeInTime = FadeSpeed <= 0f || !ShouldFade ? 0f : 1f / FadeSpeed;
			// With no fade there is no yield, so SignalOnSceneLoading and LoadLevelAsync run
			// before ChangeScene returns.
			if (fadeInTime > 0f) {
				yield return new WaitForSeconds(fadeInTime);
			}

			// dispatch before we load the scene; we don't when Application.loadLevelAsync finish
			// as that will happen before we're actually ready (17/1/14)
			if (SignalOnSceneLoading != null) 
			{
				SignalOnSceneLoading(m_nextScene);
			}

			// do any naughty scene asset loading bizniz we may wanna, but wait until the screen is 
			// blacked out
			Application.LoadLevelAsync(m_nextScene);			
		}
	}
}
