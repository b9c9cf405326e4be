/*
 * Maps each chat message type to its localised text through Gem.Localise; ChatButton uses the
 * result as its label.
 */
using UnityEngine;
using ObvoVan;

public static class ChatMsgTypeExtensions
{
	/// <summary>
	/// Types with no branch below keep msg null. ChatButton logs an error and leaves its label
	/// unchanged when it gets null, so a new enum value needs its own branch here.
	/// </summary>
	public static string Translate(this ChatMsgType type)
	{
		string msg = null;

		if (type == ChatMsgType.HELLO)
		{
			msg = Gem.Localise.Get (LocaliseConstants.CHAT_HELLO);
		}
		else if (type == ChatMsgType.GOOD_GAME)
		{
			msg = Gem.Localise.Get (LocaliseConstants.CHAT_GG);
		}
		else if (type == ChatMsgType.GOOD_LUCK)
		{
			msg = Gem.Localise.Get (LocaliseConstants.CHAT_GOOD_LUCK);
		}
		else if (type == ChatMsgType.NICE_TRIED)
		{
			msg = Gem.Localise.Get (LocaliseConstants.CHAT_NICE_TRIED);
		}
		else if (type == ChatMsgType.LUCKY_SHOT)
		{
			msg = Gem.Localise.Get (LocaliseConstants.CHAT_LUCKY_SHOT);
		}
		else if (type == ChatMsgType.OH_NO)
		{
			msg = Gem.Localise.Get (LocaliseConstants.CHAT_OH_NO);
		}
		else if (type == ChatMsgType.SORRY)
		{
			msg = Gem.Localise.Get (LocaliseConstants.CHAT_SORRY);
		}
		else if (type == ChatMsgType.THANK_YOU)
		{
			msg = Gem.Localise.Get (LocaliseConstants.CHAT_THANK_YOU);
		}
		else if (type == ChatMsgType.NICE_GAME)
		{
			msg = Gem.Localise.Get (LocaliseConstants.CHAT_NICE_GAME);
		}
		else if (type == ChatMsgType.LOL)
		{
			msg = Gem.Localise.Get (LocaliseConstants.CHAT_LOL);
		}

		return msg;
	}
}
