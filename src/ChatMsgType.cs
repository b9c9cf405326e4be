/// <summary>
/// Preset chat messages; NONE is 0 and the ten phrases take 1 to 10.
/// </summary>
public enum ChatMsgType
{
	NONE = 0,
	HELLO, 
	GOOD_GAME, 
	GOOD_LUCK, 
	NICE_TRIED, 
	LUCKY_SHOT, 
	OH_NO, 
	SORRY, 
	THANK_YOU, 
	NICE_GAME, 
	LOL
}
