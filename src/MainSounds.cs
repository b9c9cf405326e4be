/*
 * Holds the audio clips the game plays as public AudioClip fields on a MonoBehaviour, so each can
 * be assigned in the Unity inspector: home and game music, clicks, ball contact and surface
 * sounds, countdown and matchmaking cues, and reward, purchase, defeat and tiebreak sounds. It has
 * no logic of its own.
 */
using UnityEngine;

using static ObvoVan.Gem;

public class MainSounds : MonoBehaviour 
{	
	public AudioClip MUSIC_HOME;
	public AudioClip MUSIC_GAME;
	
	public AudioClip SOUND_CLICK;
	public AudioClip SOUND_VICTORY;

	// BALL SOUNDS GAME
	public AudioClip SOUND_BALL;
	public AudioClip SOUND_FALL_IN_WATER;
	public AudioClip SOUND_TOUCH_WALL;
	public AudioClip SOUND_PUTT;
	public AudioClip SOUND_IS_PUTTED;
	public AudioClip SOUND_BLACK_HOLE;

	public AudioClip SOUND_COUNTDOWN;
	public AudioClip SEARCHING_OPPONENT;
	public AudioClip PLACE_BALL_STARTING_ZONE;

// NEW
	public AudioClip SOUND_TOUCH_BALL;
	public AudioClip SOUND_ON_SAND;
	public AudioClip SOUND_ON_GLUE;
	public AudioClip SOUND_CHAT_MSG;
	public AudioClip SOUND_MISSED_SHOT;

	public AudioClip SOUND_DEFEAT;

	
	public AudioClip SOUND_WINNING_COINS;
	public AudioClip SOUND_WINNING_XP;
	
	public AudioClip SOUND_ADD_COINS;
	
	public AudioClip SOUND_APPLAUSE;
	public AudioClip SOUND_WIN_LEVEL;

	public AudioClip SOUND_BALL_UPGRADE_BOUGHT;
	public AudioClip SOUND_BALL_BOUGHT;
	public AudioClip SOUND_DIAMOND;

//tiebreak
	public AudioClip SOUND_TIEBREAK_STARTED;

}
