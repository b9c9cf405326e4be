/*
 * Maps the integer error codes shared with the server to readable English text. Codes are grouped
 * by hundreds: general codes in the 100s, user in the 200s, game in the 300s and purchase in the
 * 400s, with 0 meaning no error. The constants name each code, and Parse turns a code into its
 * message. The class holds no state, so any instance gives the same result for the same code.
 */
using UnityEngine;

public class ErrorTypes : ObvoVan.ICErrorParser {

    // GENERAL
    public const int NONE = 0;
    /// <summary>
    /// General codes run from 100 to 106 without gaps. A new general code must stay unique across
    /// every group, or Parse returns the first matching message.
    /// </summary>
    public const int BAD_ATTACHMENT = 100;
    public const int CANT_FIND_COLLECTION = 101;
    public const int CANT_FIND_ENTITY = 102;
    public const int CANT_ADD_ENTITY = 103;
    public const int CANT_FIND_TARGET = 104;
    public const int SERVER_UNDER_MAINTENANCE = 105;
    public const int SERVER_IS_PRODUCTION = 106;


    // USER
    public const int USER_NOT_A_FB_PLAYER = 200;
    public const int PLAYER_CANT_FIND = 201;
    public const int PLAYER_CANT_AUTH = 202;
    public const int PLAYER_IS_PLAYER = 203;


    // GAME
    public const int GAME_CANT_FIND_OR_CREATE_GAME = 300;
    public const int GAME_BAD_STATE = 301;
    public const int GAME_PLAYER_NOT_IN_GAME = 302;
    public const int GAME_CANT_REMOVE_PLAYER = 303;
    public const int GAME_PLAYER_ALREADY_IN_GAME = 304;
    public const int GAME_DOESNT_EXIST = 305;
    public const int GAME_PLAYER_NOT_PRESENT = 306;


    // PURCHASE
    public const int PURCHASE_CANT_AFFORD = 401;
    /// <summary>
    /// Purchase codes begin at 401. No constant is 400, so Parse(400) falls through to the
    /// unknown-error text.
    /// </summary>
    public const int PURCHASE_ALREADY_BOUGHT = 402;
    public const int PURCHASE_CANT_APPLY = 403;
    public const int PURCHASE_NOT_BOUGHT = 404;
    public const int PURCHASE_NOT_BALL_SKIN = 405;

    
	public ErrorTypes() {}
	

	/// <summary>
	/// Compares error with each constant in turn and returns the first match. No two constants
	/// share a value, so the order of the tests does not change any result. Every path returns a
	/// string literal or a concatenation, so Parse never returns null.
	/// </summary>
	public string Parse(int error) {

        // GENERAL
		if (error == NONE) {
			return "None";
		}
		if (error == BAD_ATTACHMENT) {
			return "Bad attachment";
		}
		if (error == CANT_FIND_COLLECTION) {
			return "Can't find collection";
		}
		if (error == CANT_FIND_ENTITY) {
			return "Can't find entity";
		}
		if (error == CANT_ADD_ENTITY) {
			return "Can't add entity";
		}
		if (error == CANT_FIND_TARGET) {
			return "Can't find the target";
		}
		if (error == SERVER_UNDER_MAINTENANCE) {
			return "Server is under maintainence";
		}
		if (error == SERVER_IS_PRODUCTION) {
			return "Server is the production server";
		}

		
		// USER
		if(error == USER_NOT_A_FB_PLAYER) {
			return "The player isn't a Facebook player";
		}
		if(error == PLAYER_CANT_FIND) {
			return "Can't find the player looked for";
		}
		if(error == PLAYER_CANT_AUTH) {
			return "The player can't auth";
		}
		if(error == PLAYER_IS_PLAYER) {
			return "We're trying to do something with the main player that we shouldn't be allowed to do";
		}


        // GAME
		if(error == GAME_CANT_FIND_OR_CREATE_GAME) {
			return "Can't find or create a game";
		}
		if(error == GAME_BAD_STATE) {
			return "Bad GameStateType";
		}
		if(error == GAME_PLAYER_NOT_IN_GAME) {
			return "The Player isn't in this game";
		}
		if(error == GAME_CANT_REMOVE_PLAYER) {
			return "Can't remove the Player from the game";
		}
		if(error == GAME_PLAYER_ALREADY_IN_GAME) {
			return "The Player is already in a game";
		}
		if(error == GAME_DOESNT_EXIST) {
			return "The Game doesn't exist";
		}
		if(error == GAME_PLAYER_NOT_PRESENT) {
			return "The Player isn't present in the game";
		}
		
		
		// PURCHASE
		if(error == PURCHASE_CANT_AFFORD) {
			return "The player can't afford the buy the item";
		}
		if(error == PURCHASE_ALREADY_BOUGHT) {
			return "The player has already bought the item";
		}
		if(error == PURCHASE_CANT_APPLY) {
			return "The player can't apply the purchase (e.g. power or precision)";
		}
		if(error == PURCHASE_NOT_BOUGHT) {
			return "The player is trying to do something with a purchase that they don't own";
		}
		if(error == PURCHASE_NOT_BALL_SKIN) {
			return "The product in question isn't a ball skin";
		}
		
		
		// Reached for any code without a constant, for example 307, 400 or -5. Parse(307) returns
		// "Unknown error 307".
		return "Unknown error " + error;
	}
	
}
