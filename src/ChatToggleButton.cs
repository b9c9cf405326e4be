/*
 * Opens and closes the chat menu of whichever UI controller is current, game or players' room, and
 * tints its own image to match. The first ToggleMenu call subscribes to the chat's visibility
 * signal, so the tint follows every later change. OnDestroy unsubscribes from the chat it can
 * still find.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatToggleButton : MonoBehaviour 
{

	public Image Image;

	private static Color COLOR_SELECTED = new Color (14 / 255.0f, 136/ 255.0f, 79 / 255.0f); // 0e884f
	private static Color COLOR_UNSELECTED = new Color (54 / 255.0f, 185/ 255.0f, 109 / 255.0f); // 36b96d
	
	private bool m_hasAddedSignal;

	public void OnDestroy()
	{
		ChatBoxDisplayer chat = null;
		if (Main.HasInstance)
		{
			if (Main.instance.CurrUIController is GameUIController)
			{
				chat = ((GameUIController)Main.instance.CurrUIController).Chat;
			}
			else if (Main.instance.CurrUIController is PlayersRoomUIController)
			{
				chat = ((PlayersRoomUIController)Main.instance.CurrUIController).Chat;
			}
		}

		if (chat != null)
		{
			chat.SignalOnVisibleChange -= _onMenuVisibleChange;
		}

		Image = null;
	}

	public void ToggleMenu()
	{
		ChatBoxDisplayer chat = null;
		if (Main.instance.CurrUIController is GameUIController)
		{
			chat = ((GameUIController)Main.instance.CurrUIController).Chat;
		}
		else if (Main.instance.CurrUIController is PlayersRoomUIController)
		{
			chat = ((PlayersRoomUIController)Main.instance.CurrUIController).Chat;
		}

		if (chat == null)
		{
			Debug.LogError ("Can't toggle the chat as we don't have one on the GameUIController");
			return;
		}

		// The flag keeps the handler from being added twice. Before the first toggle, the tint
		// does not track the menu.
		if (!m_hasAddedSignal)
		{
			chat.SignalOnVisibleChange += _onMenuVisibleChange;
			m_hasAddedSignal = true;
		}

		chat.IsVisible = !chat.IsVisible;
	}

	private void _onMenuVisibleChange(bool isVisible)
	{
		Image.color = isVisible ? COLOR_SELECTED : COLOR_UNSELECTED;

	}

}
