/*
 * Button names compared with BtnHomeDisplayer.BtnName to pick its localised label; ACHIEVEMENTS
 * has no label branch there.
 */
using UnityEngine;

public class BtnHomeNameConstants {

    public static string GAME = "Game";
    public static string TOURNAMENT = "Tournament";
    public static string TRAINING = "Training";
    public static string RANKING = "Ranking";
    public static string SETTINGS = "Settings";
    public static string FRIENDS = "Friends";
    public static string BALLS = "Balls";
    public static string ACHIEVEMENTS = "Achievements";

}
