using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Manager that controls the display of all popups in the game, making sure only one can be shown at a time
/// </summary>
public class PopupManager : MonoBehaviour
{
    // Popups in the queue
    private static List<GamePopup> m_popups = new List<GamePopup>();

    // The current popup
    private static GamePopup m_currPopup = null;

    // Blocker bg image
    private static Image m_blockerBG = null;

    // Trigger for blocker bg image
    private static EventTrigger m_blockerTrigger = null;

    #region Public
    /// <summary>
    /// Adds a popup to the queue (if there isn't one showing already, it will be shown automatically)
    /// </summary>
    /// <param name="gamePopup"></param>
    public static void QueuePopup(GamePopup gamePopup)
    {
        // The popup is queued before the trigger check, so a popup can be queued more than once.
        m_popups.Add(gamePopup);

        if (gamePopup.ScreenBg != null)
        {
            EventTrigger t = gamePopup.ScreenBg.GetComponent<EventTrigger>();
            if (t != null)
            {
                // Clears any click handlers left on the background. If this background is the
                // shared blocker, the handler for the current popup is put back, so its clicks
                // keep working.
                t.triggers.Clear();
                if (t == m_blockerTrigger)
                {
                    _addBGTriggerForCurrPopup();
                }
            }
        }

        // A current popup that has been deactivated counts as no popup, so the queue moves on.
        if (m_currPopup == null || !m_currPopup.gameObject.activeSelf || !m_currPopup.gameObject.activeInHierarchy)
        {
            _showNext();
        }
    }

    /// <summary>
    /// Called by popups when they finish hiding
    /// </summary>
    /// <param name="gamePopup"></param>
    public static void PopupHidden(GamePopup gamePopup)
    {
        // A hide from a popup that is not current removes it from the queue so it is never shown.
        if (gamePopup != m_currPopup)
        {
            // Shouldn't get here... we remove the popup we didn't expect from the queue
            Debug.LogWarning("[PopupManager] The popup " + gamePopup + " is telling the PopupManager that it's being hidden, but it's not the current one - removing it from our list if we can find it");
            int i = m_popups.IndexOf(gamePopup);
            if (i != -1)
            {
                m_popups.RemoveAt(i);
            }
        }
        else
        {
            // We call to show the next popup
            _showNext();
        }
    }

    /// <summary>
    /// Called by popups when they disable themselves
    /// </summary>
    /// <param name="gamePopup"></param>
    public static void PopupDisabled(GamePopup gamePopup)
    {
        if (gamePopup == m_currPopup)
        {
            Debug.Log("[PopupManager] The current popup (" + gamePopup + ") has been disabled, assuming it's been hidden");
            _showNext();
        }
    }
    #endregion

    #region Private

    /// <summary>
    /// Shows the next popup
    /// </summary>
    private static void _showNext()
    {
        if (m_currPopup != null && m_blockerTrigger != null)
        {
            // Drops the background click handler of the previous popup before the next one is
            // chosen.
            m_blockerTrigger.triggers.Clear();
        }

        // If it's empty, return
        if (m_popups.Count == 0)
        {
            // Make sure the last blocker bg is disabled
            if (m_blockerBG != null)
                m_blockerBG.gameObject.SetActive(false);

            // Clearing the current popup lets the next QueuePopup call show its popup at once.
            m_currPopup = null;
            
            return;
        }

        m_currPopup = m_popups[0];
        // First in, first out: the front entry becomes current and leaves the queue.
        m_popups.RemoveAt(0);

        // If we have a blocker, make sure it's active
        if (m_currPopup.ScreenBg != null)
        {
            // Several popups can share one background; the trigger is looked up again only when
            // the background object changes.
            if (m_currPopup.ScreenBg != m_blockerBG)
            {
                if (m_blockerBG != null)
                    m_blockerBG.gameObject.SetActive(false);
                m_blockerBG = m_currPopup.ScreenBg;
                m_blockerTrigger = m_blockerBG.GetComponent<EventTrigger>();
                if (m_blockerTrigger == null)
                {
                    m_blockerTrigger = m_blockerBG.gameObject.AddComponent<EventTrigger>();
                }
                
            }
            _addBGTriggerForCurrPopup();
            m_blockerBG.gameObject.SetActive(true);
        }
        // Otherwise deactivate it if it isn't already disabled
        else if (m_blockerBG != null)
        {
            m_blockerBG.gameObject.SetActive(false);
        }

        // Shown last, after the blocker state matches the new popup.
        m_currPopup.InternalShow();
    }

    private static void _addBGTriggerForCurrPopup()
    {
        if (m_currPopup == null || m_blockerTrigger == null)
        {
            return;
        }

        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerClick;
        // Every click on the blocker goes to whichever popup is current at the time of the click.
        entry.callback.AddListener(_onBGTrigger);
        
        m_blockerTrigger.triggers.Add(entry);
    }

    private static void _onBGTrigger(BaseEventData e)
    {
        if (m_currPopup != null)
        {
            m_currPopup.OnPointerClickOnScreenBg();
        }
    }

    #endregion
}
