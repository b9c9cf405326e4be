using UnityEngine;
using UnityEngine.UI;
using static ObvoVan.Gem;
/// <summary>
/// Tie break message UI controller table; it contents the show and hide animations of the final message.
/// </summary>
public class TieBreakMsg : InGameMsgBase
{
	/// <summary>
	/// The txt for the title.
	/// </summary>
	public Text TxtTieBreak;

	/// <summary>
	/// Inits the final message position.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		// The end position is the top of the reference screen less the message height, so the
		// message rests flush with the top edge.
		this.m_endPos.y = UIConstants.REFERENCE_SCREEN_H - this.m_rectTransform.rect.height;

		// Localise
		if (this.TxtTieBreak != null)
		{
			this.TxtTieBreak.text = Localise.Get(LocaliseConstants.TIEBREAK_ANNOUNCE);
		}
		else
		{
			Debug.LogError("[TieBreakMsg] The TxtTieBreak hasn't been set");
		}

		if (this.FadingComponent == null)
		{
			Debug.LogError("[TieBreakMsg] The FadingComponent hasn't been set");
		}
	}

	/// <summary>
	/// Callback when this instance is destroyed
	/// </summary>
	public override void OnDestroy()
	{
		// Always call this at the begining, because it clears the data used by the coroutines
		base.OnDestroy();

		this.TxtTieBreak = null;
	}

	/// <summary>
	/// Shows the message.
	/// </summary>
	/// <param name="waitTime">The specific duration of the animation. Note that it helps us to release the time for rankings text animations.</param>
	/// <param name="canBeSkipped">Flag that indicates that the animation can be skipped (in a test or bot-game). Note it's not used.</param>
	public override void Show(float waitTime, bool canBeSkipped)
	{
		// The base Show runs first, then the fade and scale animations start on top of it.
		base.Show(waitTime, canBeSkipped);

		// Fade in and back after a period of time
		this._fadeIn(false);
		this._scaleIn();

		// Sound TIE BREAK STARTED
		SoundManager.PlaySound(Main.instance.MainSounds.SOUND_TIEBREAK_STARTED, 1f);
	}

	/// <summary>
	/// Hides the animated message.
	/// </summary>
	public override void Hide()
	{
		// We revert this.m_endPos with this.m_startPos and after call this.Start()
		Vector3 posBackup = this.m_endPos;
		// Start and end are swapped so the base Hide and _moveOut animate back toward the original
		// start point.
		this.m_endPos = this.m_startPos;
		this.m_startPos = posBackup;
		base.Hide();

		this._moveOut();

		// After the swap the positions are restored, so the next Show moves in the same direction
		// again.
		this.m_startPos = this.m_endPos;
		this.m_endPos = posBackup;
	}
}
