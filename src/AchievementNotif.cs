/*
 * Queues achievement-level notices and shows them one at a time as a tweened popup. AddAchievement
 * works out which level the progress count passes and appends the achievement and level to two
 * parallel lists. _showNextAchievement takes the head of the queue, sets the title and stars,
 * shows the popup and starts a 3 second timer that hides it. The hide callback then pulls the next
 * entry, and m_isShowing keeps new entries from interrupting a notice that is already up.
 */
using System.Collections;
using System.Collections.Generic;

using ObvoVan;

using UnityEngine;
using UnityEngine.UI;

public class AchievementNotif : NotificationDisplayer {
	private const float M_SHOW_WAIT_TIME = 3f;

	[SerializeField]
	public Text TxtTitleAchievement;
	[SerializeField]
	public StarAchievementComponent ImgStar1;
	[SerializeField]
	public StarAchievementComponent ImgStar2;
	[SerializeField]
	public StarAchievementComponent ImgStar3;

	private List<GameAchievement> m_achievements;
	/// <summary>
	/// Parallel to m_achievements: entry i is the zero-based level passed by achievement i.
	/// </summary>
	private List<int> m_levels;

	/// <summary>
	/// Star of the level just passed; it stays hidden until the show tween completes, then plays
	/// its intro.
	/// </summary>
	private StarAchievementComponent m_starToAnim;
	private bool m_isShowing;

	public override void Awake() {
		base.Awake();
		
		m_tweenTimeIn = 0.3f;
		m_tweenTimeOut = 0.3f;
		m_tweenTransitionIn = "easeOutBack";
		m_tweenTransitionOut = "easeInBack";

		m_achievements = new List<GameAchievement>();
		m_levels = new List<int>();
	}

	public override void OnDestroy() {
		base.OnDestroy();
		StopAllCoroutines();
		
		TxtTitleAchievement = null;
		ImgStar1 = null;
		ImgStar2 = null;
		ImgStar3 = null;

		m_achievements = null;
		m_levels = null;
		m_starToAnim = null;
	}

	public bool AddAchievement(GameAchievement achievement, PlayerAchievement progress) {
        long progressCount = progress != null ? progress.CurrentCount : 0;
		// -1 means the count is below the first level, so nothing is queued and the caller gets
		// false.
		int levelPassed = achievement.GetLevelPassed(progressCount);
		if(levelPassed == -1) {
			Debug.LogWarning("[AchievementNotif] Can't set the achievement received as the player doesn't have enough action points (" + progressCount
				+ ") to pass a level");
			return false;
		}

		m_achievements.Add(achievement);
		m_levels.Add(levelPassed);

		// Only shown right away when no notice is showing or hiding; otherwise the queue is drained
		// from _onHide.
		if(!m_isShowing) {
			_showNextAchievement();
		}
		return true;
	}

	#region Private methods

	protected override void _onHide(Tween currentTween) {
		base._onHide(currentTween);
		m_isShowing = false;
		_showNextAchievement();
    }

	protected override void _onShow(Tween currentTween) {
		base._onShow(currentTween);
		_playStarsAnim();
	}

	private void _showNextAchievement() {
		m_starToAnim = null;
		// Clearing m_starToAnim first means an empty queue leaves nothing to animate, and
		// m_isShowing stays false, so the next AddAchievement shows immediately.
		if(m_achievements.Count == 0 || m_levels.Count == 0) {
			return;
		}

		GameAchievement achievement = m_achievements[0];
		int level = m_levels[0];

		m_achievements.RemoveAt(0);
		m_levels.RemoveAt(0);

		if(TxtTitleAchievement != null) {
			TxtTitleAchievement.text = achievement.GetDescription(level);
		}

		if(ImgStar1 != null) {
			// Stars below the passed level appear without intro (component disabled); the star of
			// the passed level stays hidden, so for level 1 star 1 is visible and star 2 waits for
			// _playStarsAnim.
			ImgStar1.enabled = false;
			ImgStar1.gameObject.SetActive(level > 0);
			if(level == 0) {
				m_starToAnim = ImgStar1;
			}
		}

		if(ImgStar2 != null) {
			ImgStar2.enabled = false;
			ImgStar2.gameObject.SetActive(level > 1);
			if(level == 1) {
				m_starToAnim = ImgStar2;
			}
		}

		if(ImgStar3 != null) {
			ImgStar3.enabled = false;
			ImgStar3.gameObject.SetActive(level > 2);
			if(level == 2) {
				m_starToAnim = ImgStar3;
			}
		}

		m_isShowing = true;
		Show();
		// The timer starts together with the show tween, so the 3 seconds include the 0.3 second
		// tween in.
		StartCoroutine(_waitThenHide());
	}

	private IEnumerator _waitThenHide() {
		yield return new WaitForSeconds(M_SHOW_WAIT_TIME);

		Hide();
	}

	private void _playStarsAnim() {
		if(m_starToAnim != null) {
			// Enabling the component first means activating the object fires its OnEnable intro.
			m_starToAnim.enabled = true;
			m_starToAnim.gameObject.SetActive(true);
		}
	}

	#endregion // Private methods
}
