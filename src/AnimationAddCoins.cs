/*
 * Counts a Text label up from a starting coin value to a final one in fixed steps while an
 * Animator plays coin clips. A caller first sets the values with InitAnimation, then calls
 * UpdateTxt each frame. UpdateTxt waits out the start delay, plays the sound and first clip, and
 * advances the count until it reaches the target. _onAnimFinished chains further clips while
 * ShouldContinue stays true, and OnDisable resets the flags so the next run starts over.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static ObvoVan.Gem;

public class AnimationAddCoins : MonoBehaviour
{
	/// <summary>
	/// Cleared when the count finishes or the object is disabled; _onAnimFinished reads it to
	/// choose between another clip and hiding the object.
	/// </summary>
	public bool ShouldContinue { get { return m_shouldContinue; } set { m_shouldContinue = value; } }
	/// <summary>
	/// When false, the Animator and WinCoinsGO are left untouched and the object hides itself as
	/// soon as the count completes.
	/// </summary>
	public bool ShouldPlayAnimator { set { m_shouldPlayAnimator = value; } }
	/// <summary>
	/// Measured in seconds against the Time.deltaTime sum in UpdateTxt, before the sound and first
	/// clip start.
	/// </summary>
	public float DelayToStartAnimation { set { m_startDelayTimeEveryMS = value; } }
	public long NumCoinsToAdd { get { return m_numCoinsToAdd; } }
	
	// ---------------------------------------------------------------------------------------------------
	// pubilc vars
	// ---------------------------------------------------------------------------------------------------
	public Animator Animator = null;
	public MoneyType MoneyType = MoneyType.PRIMARY;
	
	public GameObject WinCoinsGO;
		
	// ---------------------------------------------------------------------------------------------------
	// private vars
	// ---------------------------------------------------------------------------------------------------
	
	private List<string> m_animationsAll = null;
	/// <summary>
	/// Pool for random picks; after the first pick it holds every clip except the one last played.
	/// </summary>
	private List<string> m_animationsRemains = null;
	private string m_lastAnimationPlayed = null;
		
	private long m_numCoinsToAdd = 0;
	/// <summary>
	/// Amount added to the displayed value on each step.
	/// </summary>
	private long m_numCoinsToAddInUpdate = 0;
	private long m_currentCoinsForAnimation = 0;
	private long m_currentCoins = 0;
	/// <summary>
	/// Difference between the target and the starting display; it sets the step interval and the
	/// clip choice.
	/// </summary>
	private long m_coinsToAdd = 0;

	private Text m_txtToUdpate = null;
	
	private bool m_shouldContinue = true;
	private bool m_shouldPlayAnimator = true;
	
	/// <summary>
	/// Seconds between steps; zero means a step on every call.
	/// </summary>
	private float m_updateTimeEveryMS = 0f;
	private float m_startDelayTimeEveryMS = 0f;
	private float m_currentTime = 0;
	private bool m_isStarted = false;

	// ---------------------------------------------------------------------------------------------------
	// monobehavior
	// ---------------------------------------------------------------------------------------------------
	public void Awake()
	{
		// Both lists start with the same three names: m_animationsAll keeps a fixed order for
		// lookup by coin count, while m_animationsRemains is consumed and refilled by random
		// picks. Any other MoneyType leaves both lists empty.
		m_animationsAll = new List<string>();
		m_animationsRemains = new List<string>();
		
		if (MoneyType == MoneyType.PRIMARY)
		{
			m_animationsAll.Add("CoinsAnimation1");
			m_animationsAll.Add("CoinsAnimation2");
			m_animationsAll.Add("CoinsAnimation3");
			
			m_animationsRemains.Add("CoinsAnimation1");
			m_animationsRemains.Add("CoinsAnimation2");
			m_animationsRemains.Add("CoinsAnimation3");
		}
		else if (MoneyType == MoneyType.SECONDARY)
		{
			m_animationsAll.Add("SecondaryCoinsAnimation1");
			m_animationsAll.Add("SecondaryCoinsAnimation2");
			m_animationsAll.Add("SecondaryCoinsAnimation3");
			
			m_animationsRemains.Add("SecondaryCoinsAnimation1");
			m_animationsRemains.Add("SecondaryCoinsAnimation2");
			m_animationsRemains.Add("SecondaryCoinsAnimation3");
		}
		
		WinCoinsGO.SetActive(false);
	}

	public void OnDestroy()
	{
		Animator.StopPlayback();
		Animator = null;
		WinCoinsGO = null;
		m_animationsAll = null;
		m_animationsRemains = null;
		m_lastAnimationPlayed = null;
		m_txtToUdpate = null;		
	}
	
	public virtual void OnEnable()
	{
	}

	public virtual void OnDisable()
	{
		// With these cleared, a re-enabled object waits through the start delay again, and a
		// pending _onAnimFinished hides the object instead of chaining a clip.
		m_shouldContinue = false;
		m_isStarted = false;
		WinCoinsGO.SetActive(false);
		Animator.StopPlayback();
	}
	
	// ---------------------------------------------------------------------------------------------------
	// public methodes
	// ---------------------------------------------------------------------------------------------------
	
	public bool UpdateTxt()
	{
		if (!isActiveAndEnabled)
			return false;

		// Time keeps accumulating during the delay and also counts toward the first step interval,
		// so with a delay at least as long as the interval the first step happens on the same call
		// that starts the animation.
		m_currentTime += Time.deltaTime;
		
		if (!m_isStarted)
		{
			if (m_currentTime >= m_startDelayTimeEveryMS)
			{
				SoundManager.PlaySound(Main.instance.MainSounds.SOUND_ADD_COINS);

				// let the animator controls the visibilty of the WinCoinsGO
				// it does so because when we have 2 money type, we can see the first one blink (because the second one is not already started his animation)
				if (m_shouldPlayAnimator)
				{
					WinCoinsGO.SetActive(true);
					_playAnimation();
				}

				m_isStarted = true;
			}
			else
				return false;
		}
		
		if (m_currentTime < m_updateTimeEveryMS)
			return false;
		
		m_currentTime = 0;

		// we compare the coins value + a value exceptionnaly generous for an update, just to be sure we not exceed the true value
		if (m_currentCoinsForAnimation + m_numCoinsToAddInUpdate > m_currentCoins)
			m_currentCoinsForAnimation = m_currentCoins;
		else
			m_currentCoinsForAnimation += m_numCoinsToAddInUpdate;
		
		// Example: counting from 100 toward 250 in steps of 60 shows 160, then 220, then 250,
		// because 280 would overshoot.
		m_txtToUdpate.text = m_currentCoinsForAnimation + string.Empty;
		
		// Returns true only on the call that lands on the target; every earlier call returns
		// false.
		if (m_currentCoinsForAnimation == m_currentCoins)
		{
			ShouldContinue = false;
			
			// case where we play the animation only for the text without the animator and we should deactivate the go here
			if (!m_shouldPlayAnimator)
				gameObject.SetActive(false);

			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Must run before UpdateTxt, which writes into txtToUdpate and depends on these values.
	/// </summary>
	public void InitAnimation(long numCoinsToAdd, long numCoinsToAddInUpdate, long currentCoinsForAnimation, long currentCoins, Text txtToUdpate)
	{
		m_isStarted = false;
		m_numCoinsToAdd = numCoinsToAdd;
		m_numCoinsToAddInUpdate = numCoinsToAddInUpdate;
		m_currentCoinsForAnimation = currentCoinsForAnimation;
		m_currentCoins = currentCoins;
		m_coinsToAdd = currentCoins - currentCoinsForAnimation;
		m_txtToUdpate = txtToUdpate;
		m_currentTime = 0;
		
		// Above 1000 coins the count steps on every call; otherwise it waits for 0.015 seconds of
		// accumulated frame time between steps.
		m_updateTimeEveryMS = m_coinsToAdd > 1000 ? 0 : 0.015f;
	}
	
	// ---------------------------------------------------------------------------------------------------
	// private methodes
	// ---------------------------------------------------------------------------------------------------
	private string _getRandomAnimationName()
	{
		int randomIndex = Random.Range(0, m_animationsRemains.Count - 1);
		string name = m_animationsRemains[randomIndex];
		
		// Removing the pick and returning the previously played name to the pool keeps a clip from
		// playing twice in a row. Starting from A, B, C and picking A then B leaves C and A in the
		// pool.
		m_animationsRemains.Remove(name);
			
		if (m_lastAnimationPlayed != null)
			m_animationsRemains.Add(m_lastAnimationPlayed);

		m_lastAnimationPlayed = name;
		
		return name;
	}
	
	public void _onAnimFinished()
	{
		// Chains another clip only while counting continues; once stopped, the whole object is
		// hidden.
		if (m_shouldContinue)
		{
			if (m_shouldPlayAnimator)
				_playAnimation();
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Above three coins a clip from the random pool is played; for one to three coins the clip is
	/// chosen by count, so 2 coins plays the second name.
	/// </summary>
	private void _playAnimation()
	{
		// we play the appropriate animator
		if (m_coinsToAdd > 3)
			Animator.Play(_getRandomAnimationName());
		else
			Animator.Play(m_animationsAll[(int)(m_coinsToAdd - 1)]);
	}
}
