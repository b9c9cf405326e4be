/// <summary>
/// Menu button kinds; toggles come in ON/OFF pairs numbered 1 to 6.
/// </summary>
public enum MenuBtnType
{
	NONE = 0,
	SOUND_ON, 
	SOUND_OFF, 
	MUSIC_ON, 
	MUSIC_OFF, 
	CHAT_ON, 
	CHAT_OFF, 
	SETTINGS, 
	LEAVE
}
