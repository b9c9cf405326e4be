/*
 * A button that toggles the shared Menu's visibility and colours its image by whether the menu is
 * visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuToggleButton : MonoBehaviour {

    private static Color COLOR_SELECTED = new Color(14.0f / 255, 136.0f / 255, 79.0f / 255);
    private static Color COLOR_UNSELECTED = new Color(54.0f / 255, 185.0f / 255, 109.0f / 255);

    public Image Image;

    /// <summary>
    /// Makes ToggleMenu subscribe to the menu's visibility signal only once.
    /// </summary>
    private bool m_hasAddedSignal;

    public void OnDestroy() {
        Menu menu = Main.HasInstance ? Main.instance.Menu : null;
        if (menu != null) {
            menu.SignalOnVisibleChange -= _onMenuVisibleChange;
        }
        Image = null;
    }

    public void ToggleMenu() {
        Menu menu = Main.instance.Menu;
        if (menu == null) {
            Debug.LogError("Can't toggle the menu as we don't have one on the MenuController");
            return;
        }

        // The handler is attached before the visibility flips, so it is in place for the change it
        // reports.
        if (!m_hasAddedSignal) {
            menu.SignalOnVisibleChange += _onMenuVisibleChange;
            m_hasAddedSignal = true;
        }
        menu.IsVisible = !menu.IsVisible;
    }

    private void _onMenuVisibleChange(bool isVisible) {
        // The selected colour marks the menu as visible, the unselected colour as hidden.
        Image.color = isVisible ? COLOR_SELECTED : COLOR_UNSELECTED;
    }
}
