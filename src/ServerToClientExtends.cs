/* This file is generated automatically from the server.
 * Don't change it, because the changes would be overridden on the next code generation.
 */
public static class AchievementTypeExtensions {
    /// <summary>
    /// Accepts only integer values from 0 to 13. Any other value cast to AchievementType, such as
    /// -1 or 14, returns false.
    /// </summary>
    public static bool IsValid(this AchievementType type) {
        return ((int)type) > -1 && ((int)type) < 14;
    }
}


public static class EndGameReasonExtensions {
    /// <summary>
    /// Same check with an upper limit of 12, so only values 0 to 11 pass.
    /// </summary>
    public static bool IsValid(this EndGameReason type) {
        return ((int)type) > -1 && ((int)type) < 12;
    }
}


public static class GameStateTypeExtensions {
    /// <summary>
    /// Written with inclusive bounds, unlike the checks above. Values 0 to 3 pass, and 4 does not.
    /// </summary>
    public static bool IsValid(this GameStateType type) {
        return ((int)type) >= 0 && ((int)type) <= 3;
    }
    
    /// <summary>
    /// Only PRE_GAME maps to LEFT_BEFORE_FIND_PLAYER. Every other value, including ones that fail
    /// IsValid, maps to WITHDRAW.
    /// </summary>
    public static EndGameReason GetEndGameReason(this GameStateType type) {
        if(type == GameStateType.PRE_GAME) {
            return EndGameReason.LEFT_BEFORE_FIND_PLAYER;
        }
        
        return EndGameReason.WITHDRAW;
    }
}


public static class GameTypeExtension {
    public static bool IsTuto(this GameType type) {
        return type == GameType.TUTORIAL;
    }
    
    public static bool IsTraining(this GameType type) {
        return type == GameType.TRAINING;
    }
    
    public static bool IsAI(this GameType type) {
        return type == GameType.AI;
    }
    
    public static bool IsSinglePlayer(this GameType type) {
        return type == GameType.TRAINING || type == GameType.TUTORIAL;
    }
    
    /// <summary>
    /// ShouldUseTimeout, ShouldPayCourseFee, ShouldUseStats and ShouldUseGUI all accept the same
    /// three types: AI, ONE_V_ONE and ONE_V_THREE. A new type has to be added to each of them
    /// separately.
    /// </summary>
    public static bool ShouldUseTimeout(this GameType type) {
        return type == GameType.AI || type == GameType.ONE_V_ONE || type == GameType.ONE_V_THREE;
    }
    
    /// <summary>
    /// Leaves out AI, so only the two multiplayer types use the network. ShouldUseTracking, by
    /// contrast, adds TUTORIAL to the three types above.
    /// </summary>
    public static bool ShouldUseNetwork(this GameType type) {
        return type == GameType.ONE_V_ONE || type == GameType.ONE_V_THREE;
    }
    
    public static bool ShouldUseTracking(this GameType type) {
        return type == GameType.TUTORIAL || type == GameType.AI || type == GameType.ONE_V_ONE || type == GameType.ONE_V_THREE;
    }
    
    public static bool ShouldPayCourseFee(this GameType type) {
        return type == GameType.AI || type == GameType.ONE_V_ONE || type == GameType.ONE_V_THREE;
    }
    
    public static bool ShouldUseStats(this GameType type) {
        return type == GameType.AI || type == GameType.ONE_V_ONE || type == GameType.ONE_V_THREE;
    }
    
    public static bool ShouldUseGUI(this GameType type) {
        return type == GameType.AI || type == GameType.ONE_V_ONE || type == GameType.ONE_V_THREE;
    }
    
    /// <summary>
    /// TRAINING can be chosen, but AI and TUTORIAL cannot, even though AI uses timeouts and fees.
    /// </summary>
    public static bool CanBeChosen(this GameType type) {
        return type == GameType.ONE_V_ONE || type == GameType.ONE_V_THREE || type == GameType.TRAINING;
    }
    
    /// <summary>
    /// TUTORIAL and TRAINING give 1, AI and ONE_V_ONE give 2, and ONE_V_THREE gives 4. Any other
    /// value logs an error and returns 0, so a caller that divides by this result needs a guard.
    /// </summary>
    public static int NumPlayers(this GameType type) {
        if(type == GameType.TUTORIAL || type == GameType.TRAINING) {
            return 1;
        } else if(type == GameType.AI || type == GameType.ONE_V_ONE) {
            return 2;
        } else if(type == GameType.ONE_V_THREE) {
            return 4;
        } else {
            UnityEngine.Debug.LogError("[GameTypeExtension] Can't get the number of players, as the type " + type + " isn't supported");
        }
        
        return 0;
    }
}


public static class InvitationUserStatusExtensions {
    /// <summary>
    /// Only ACCEPT_ALL returns true. REFUSE_ALL and every other status return false.
    /// </summary>
    public static bool IsAvailableForMatch(this InvitationUserStatus type) {
        if(type == InvitationUserStatus.ACCEPT_ALL) {
            return true;
        }
        
        if(type == InvitationUserStatus.REFUSE_ALL) {
            return false;
        }
        
        return false;
    }
}

public static class PlayerActionTypeExtensions {
    /// <summary>
    /// The lower bound is strict, so 0 is rejected here, unlike the checks above. Only values 1 to
    /// 4 pass.
    /// </summary>
    public static bool IsValid(this PlayerActionType type) {
        return ((int)type) > 0 && ((int)type) < 5;
    }
}
