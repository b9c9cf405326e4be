/*
 * Two shared constants: a 3000 ms countdown and a -1 quit score.
 */
using UnityEngine;

public class GameConstants {


    public const int COUNTDOWN_TIME_MS = 3000;
    public const int QUIT_SCORE = -1;


    public GameConstants() {

    }

}
