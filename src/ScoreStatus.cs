// Represents the status (resolution) of a score
public enum ScoreStatus
{
    WIN,
    LOSE,
    DRAWN,
    NOT_PLAYED,
    QUIT,
    ERROR,
    LEFT_BEFORE_FIND_PLAYER     // The player cancelled the screen while we were still sending a ball across
}

public static class ScoreStatusExtensions
{
    // Returns the lower case string version of the score status
    public static string ToLowerCaseString(this ScoreStatus status)
    {
        if (status == ScoreStatus.WIN)
            return "win";
        else if (status == ScoreStatus.LOSE)
            return "lose";
        else if (status == ScoreStatus.DRAWN)
            return "drawn";
        else if (status == ScoreStatus.NOT_PLAYED)
            return "not_played";
        else if (status == ScoreStatus.QUIT)
            return "quit";
        else if (status == ScoreStatus.ERROR)
            return "error";
        else if (status == ScoreStatus.LEFT_BEFORE_FIND_PLAYER)
            return "left_before_find_player";

        // Only reached for values outside the enum; the result is not lower case.
        return "Unknown ScoreStats " + status;
    }
}
