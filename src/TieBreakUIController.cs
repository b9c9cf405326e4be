using UnityEngine;
using static ObvoVan.Gem;
/// <summary>
/// Tie break screen controller; it contents the two objects that we show in tie break and nothing more.
/// </summary>
public class TieBreakUIController : MonoBehaviour
{
	/// <summary>
	/// The UI object who shows an initial fading message.
	/// </summary>
	public TieBreakMsg AnnounceUI;

	/// <summary>
	/// The UI object who shows an animation of the score in tie break.
	/// </summary>
	public PopupTieBreakScores TieBreakScoreAnim;

	/// <summary>
	/// Check input objects are setted correctly.
	/// </summary>
	public void Start()
	{
		// This only logs missing references and does not disable the screen.
		if (this.AnnounceUI == null)
		{
			Debug.LogError("[TieBreakUIController] The AnnounceUI hasn't been set");
		}
		if (this.TieBreakScoreAnim == null)
		{
			Debug.LogError("[TieBreakUIController] The TieBreakScoreAnim hasn't been set");
		}
	}

	/// <summary>
	/// Callback when this instance is destroyed
	/// </summary>
	public void OnDestroy()
	{
		// The references are cleared without further clean-up; the child objects are destroyed
		// with this object.
		this.AnnounceUI = null;
		this.TieBreakScoreAnim = null;
	}
}
