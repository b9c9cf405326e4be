/*
 * Lists fully qualified server event names as string constants, grouped by feature: achievements,
 * ball, bonus, commercial, connection, game, resync, purchase, push, ranking and user. These
 * values name events rather than classes, so they sit one package above the dto folders and carry
 * no DTO ending. For example, NOTIFY_CHAT ends in game.notify.NotifyChat, while the class name
 * ends in game.notify.dto.NotifyChatDTO. The class holds no state and is used only through its
 * constants.
 */
using UnityEngine;

/* This file is generated automatically from the server.
 * Don't change it, because the changes would be overridden on the next code generation.
 */
public class ServerEventnames {
    
    
    // ACHIEVEMENTS
        
    public const string GET_ACHIEVEMENTS_PROGRESS = "com.obvovan.microgolfmulti.server.event.achievements.GetAchievementsProgress";

    /// <summary>
    /// The constant is named NOTIFY_NEW_ACHIEVEMENT, but its value ends in
    /// NotifyNewUnlockedAchievement. This mirrors NOTIFY_NEW_ACHIEVEMENT_DTO in ServerClassnames.
    /// </summary>
    public const string NOTIFY_NEW_ACHIEVEMENT = "com.obvovan.microgolfmulti.server.event.achievements.NotifyNewUnlockedAchievement";

    /// <summary>
    /// The constant name is spelled REDEEM_ACHIEVMENT_GIFT, and any reference to it has to use that
    /// exact spelling.
    /// </summary>
    public const string REDEEM_ACHIEVMENT_GIFT = "com.obvovan.microgolfmulti.server.event.achievements.RedeemAchievementGift";

  
    
    // BALL
        
    public const string CHANGE_BALL = "com.obvovan.microgolfmulti.server.event.ball.ChangeBall";
  
    
    // BONUS
        
    public const string GET_BONUS = "com.obvovan.microgolfmulti.server.event.bonus.GetBonus";
  
    
    // COMMERCIAL
        
    public const string NOTIFY_NEW_PROMOTION = "com.obvovan.microgolfmulti.server.event.commercial.NotifyNewPromotion";
          
    /// <summary>
    /// Sits beside NOTIFY_NEW_PROMOTION in the commercial package. ServerClassnames lists a DTO
    /// only for the new-promotion name.
    /// </summary>
    public const string NOTIFY_NO_PROMOTION = "com.obvovan.microgolfmulti.server.event.commercial.NotifyNoPromotion";
  
    
    // CONNECTION.+utils
        
    public const string ASK_FOR_BONUS = "com.obvovan.microgolfmulti.server.event.connect.AskForBonus";
  
    /// <summary>
    /// Shares the connect package with ASK_FOR_BONUS. Adding DTO to its last segment gives the last
    /// segment of GET_GAME_DATA_DTO.
    /// </summary>
    public const string GET_GAME_DATA = "com.obvovan.microgolfmulti.server.event.connect.GetGameData";
  
    // GAME
    
    public const string CHAT = "com.obvovan.microgolfmulti.server.event.game.Chat";

    /// <summary>
    /// CHAT and CHAT_PLAYERS_ROOM sit directly in the game package. The Notify events from
    /// NOTIFY_CHAT onward sit one level deeper, in game.notify.
    /// </summary>
    public const string CHAT_PLAYERS_ROOM = "com.obvovan.microgolfmulti.server.event.game.ChatPlayersRoom";

    public const string END_GAME = "com.obvovan.microgolfmulti.server.event.game.EndGame";

    public const string FIND_OR_CREATE_GAME = "com.obvovan.microgolfmulti.server.event.game.FindOrCreateGame";

    public const string LEAVE_GAME = "com.obvovan.microgolfmulti.server.event.game.LeaveGame";
  
    public const string PLAYER_IS_READY = "com.obvovan.microgolfmulti.server.event.game.PlayerIsReady";

    /// <summary>
    /// REJOIN_GAME has a notify partner, NOTIFY_PLAYER_REJOINED. ServerClassnames lists a DTO for
    /// neither name.
    /// </summary>
    public const string REJOIN_GAME = "com.obvovan.microgolfmulti.server.event.game.RejoinGame"; 
    
    public const string RESPOND_TO_INVITATION_GAME = "com.obvovan.microgolfmulti.server.event.game.RespondToInvitationGame";  
    
    public const string NOTIFY_CHAT = "com.obvovan.microgolfmulti.server.event.game.notify.NotifyChat";
  
    public const string NOTIFY_END_SHOT = "com.obvovan.microgolfmulti.server.event.game.notify.NotifyEndShot";
  
    public const string NOTIFY_GAME_FINISHED = "com.obvovan.microgolfmulti.server.event.game.notify.NotifyGameFinished";
  
    public const string NOTIFY_INVITED_GAME = "com.obvovan.microgolfmulti.server.event.game.notify.NotifyInvitedGame";
  
    /// <summary>
    /// The refusal and rescind notifications share the NotifyInvitedGame prefix with
    /// NOTIFY_INVITED_GAME. Only the invitation itself has a DTO name in ServerClassnames.
    /// </summary>
    public const string NOTIFY_INVITED_GAME_REFUSAL = "com.obvovan.microgolfmulti.server.event.game.notify.NotifyInvitedGameRefusal";
  
    public const string NOTIFY_INVITED_GAME_RESCIND = "com.obvovan.microgolfmulti.server.event.game.notify.NotifyInvitedGameRescind";

    public const string NOTIFY_MOVE_ON = "com.obvovan.microgolfmulti.server.event.game.notify.NotifyMoveOn";

    public const string NOTIFY_PLAYER_ACTION = "com.obvovan.microgolfmulti.server.event.game.notify.NotifyPlayerAction";
    
    public const string NOTIFY_PLAYER_JOINED = "com.obvovan.microgolfmulti.server.event.game.notify.NotifyPlayerJoined";

    public const string NOTIFY_PLAYER_LEFT = "com.obvovan.microgolfmulti.server.event.game.notify.NotifyPlayerLeft";

    public const string NOTIFY_PLAYER_REJOINED = "com.obvovan.microgolfmulti.server.event.game.notify.NotifyPlayerRejoined";
    
    // DATA RESYNC
    
    public const string RESYNC_GAME = "com.obvovan.microgolfmulti.server.event.game.resync.ResyncGame";
  
    
    // PURCHASE
        
    public const string PURCHASE_IN_GAME_ITEM = "com.obvovan.microgolfmulti.server.event.purchase.PurchaseInGameItem";

    /// <summary>
    /// Shares the purchase package with PURCHASE_IN_GAME_ITEM. Each has a request and a Ret name in
    /// ServerClassnames.
    /// </summary>
    public const string VERIFY_PURCHASE = "com.obvovan.microgolfmulti.server.event.purchase.VerifyPurchase";
  
    
    // PUSH MESSAGE
        
    public const string REGISTER_FOR_PUSH = "com.obvovan.microgolfmulti.server.event.push.RegisterForPush";
  
    
    // RANKING
        
    public const string WORLD_RANKING = "com.obvovan.microgolfmulti.server.event.ranking.Ranking";

    /// <summary>
    /// WORLD_RANKING ends in plain Ranking, while this constant and the next two add a Country,
    /// Friends or League prefix to the same word.
    /// </summary>
    public const string COUNTRY_RANKING = "com.obvovan.microgolfmulti.server.event.ranking.CountryRanking";

    public const string FRIENDS_RANKING = "com.obvovan.microgolfmulti.server.event.ranking.FriendsRanking";

    public const string LEAGUE_RANKING = "com.obvovan.microgolfmulti.server.event.ranking.LeagueRanking";

    
    // USER
    
    public const string ADD_FRIEND = "com.obvovan.microgolfmulti.server.event.user.AddFriend";
      
    public const string ADD_SOCIAL_FRIENDS = "com.obvovan.microgolfmulti.server.event.user.AddSocialFriends";

    public const string CHECK_FB_EXIST = "com.obvovan.microgolfmulti.server.event.user.CheckFBExist";

    public const string GET_FRIENDS = "com.obvovan.microgolfmulti.server.event.user.GetFriends";

    public const string GET_USER = "com.obvovan.microgolfmulti.server.event.user.GetUser";

    public const string GET_USER_STATUSES = "com.obvovan.microgolfmulti.server.event.user.GetUserStatuses";
    
    /// <summary>
    /// Sits among the Facebook-related user events, next to CHECK_FB_EXIST and UPDATE_FB_DETAILS.
    /// </summary>
    public const string MERGE_FB_ACCOUNT = "com.obvovan.microgolfmulti.server.event.user.MergeFBAccount";
    
    public const string REMOVE_FRIEND = "com.obvovan.microgolfmulti.server.event.user.RemoveFriend";

    public const string UPDATE_DETAILS = "com.obvovan.microgolfmulti.server.event.user.UpdateDetails";

    public const string UPDATE_FB_DETAILS = "com.obvovan.microgolfmulti.server.event.user.UpdateFBDetails";

    public const string UPDATE_INVITATION_STATUS = "com.obvovan.microgolfmulti.server.event.user.UpdateInvitationStatus";


    
    /// <summary>
    /// Empty constructor. The class is used only through its constants.
    /// </summary>
    public ServerEventnames() {
        
    }
}
