/*
 * Static Catapult settings; Connect copies VERSION into Gem.Catapult.Version on every attempt.
 */
using UnityEngine;

public class CatapultConstants
{
    public static string VERSION = "2.1.0";

    public static string GAME_ROOT_CONTEXT = "MicroGolfMulti";
    public static string IP;
    public static int[] Ports;
    
    public static string CLIENT_LOG_USERNAME = "obvovan";
    public static string CLIENT_LOG_PASSWORD = "YOUR_CLIENT_LOG_PASSWORD";
};
