/*
 * Collects fully qualified server class names as string constants, grouped under DTOs and TPSs.
 * Several values equal the ServerClassName that a DTO constructor assigns. For example, BALL_STATE
 * equals the string set by the BallState constructor, and END_GAME_DTO equals the one set by the
 * EndGameDTO constructor. Each such constant and its constructor string must be changed together
 * to stay equal. The class holds no state and is read only through its constants.
 */
using UnityEngine;

/* This file is generated automatically from the server.
 * Don't change it, because the changes would be overridden on the next code generation.
 */
public class ServerClassnames {


    // DTOs

    public const string GET_ACHIEVEMENTS_PROGRESS_DTO = "com.obvovan.microgolfmulti.server.event.achievements.dto.GetAchievementsProgressDTO";

    /// <summary>
    /// The constant is named NEW_ACHIEVEMENT, but its value ends in
    /// NotifyNewUnlockedAchievementDTO. It is the same string that the
    /// NotifyNewUnlockedAchievementDTO constructor assigns.
    /// </summary>
    public const string NOTIFY_NEW_ACHIEVEMENT_DTO = "com.obvovan.microgolfmulti.server.event.achievements.dto.NotifyNewUnlockedAchievementDTO";

    public const string REDEEM_ACHIEVEMENT_GIFT_DTO = "com.obvovan.microgolfmulti.server.event.achievements.dto.RedeemAchievementGiftDTO";

    /// <summary>
    /// This is the Ret partner of REDEEM_ACHIEVEMENT_GIFT_DTO; the two values differ only by the
    /// RetDTO ending. LEAVE_GAME_DTO and LEAVE_GAME_RET_DTO follow the same pairing.
    /// </summary>
    public const string REDEEM_ACHIEVEMENT_GIFT_RET_DTO = "com.obvovan.microgolfmulti.server.event.achievements.dto.RedeemAchievementGiftRetDTO";

    public const string GET_DAILY_BONUS_DTO = "com.obvovan.microgolfmulti.server.event.connect.dto.GetDailyBonusDTO";

    /// <summary>
    /// Same string as GetGameDataDTO's ServerClassName. It sits in the connect package next to
    /// GET_DAILY_BONUS_DTO, whose value also matches its constructor.
    /// </summary>
    public const string GET_GAME_DATA_DTO = "com.obvovan.microgolfmulti.server.event.connect.dto.GetGameDataDTO";

    public const string NOTIFY_NEW_PROMOTION_DTO = "com.obvovan.microgolfmulti.server.event.commercial.dto.NotifyNewPromotionDTO";

    /// <summary>
    /// This value lives in game.dto, like LEAVE_GAME_DTO and FIND_OR_CREATE_GAME_DTO. The
    /// notifications from NOTIFY_CHAT_DTO onward live in game.notify.dto.
    /// </summary>
    public const string END_GAME_DTO = "com.obvovan.microgolfmulti.server.event.game.dto.EndGameDTO";

    public const string LEAVE_GAME_DTO = "com.obvovan.microgolfmulti.server.event.game.dto.LeaveGameDTO";

    public const string LEAVE_GAME_RET_DTO = "com.obvovan.microgolfmulti.server.event.game.dto.LeaveGameRetDTO";

    public const string PLAYER_IS_READY_DTO = "com.obvovan.microgolfmulti.server.event.game.dto.PlayerIsReadyDTO";

    public const string FIND_OR_CREATE_GAME_DTO = "com.obvovan.microgolfmulti.server.event.game.dto.FindOrCreateGameDTO";

    public const string RESPOND_TO_INVITATION_GAME_DTO = "com.obvovan.microgolfmulti.server.event.game.dto.RespondToInvitationGameDTO";

    /// <summary>
    /// Listed among the DTOs although the value has no DTO ending. It equals what the BallState
    /// constructor assigns, in the game.notify.dto package.
    /// </summary>
    public const string BALL_STATE = "com.obvovan.microgolfmulti.server.event.game.notify.dto.BallState";

    public const string NOTIFY_CHAT_DTO = "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyChatDTO";

    /// <summary>
    /// Equals the ServerClassName of NotifyChatPlayersRoomDTO. That class can fill PlayersKeys in
    /// two layouts, but its class name is the same either way.
    /// </summary>
    public const string NOTIFY_CHAT_PLAYERS_ROOM_DTO = "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyChatPlayersRoomDTO";

    /// <summary>
    /// Equals the ServerClassName that the NotifyEndShotDTO constructor assigns, whichever layout
    /// its BallStates list uses.
    /// </summary>
    public const string NOTIFY_END_SHOT_DTO = "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyEndShotDTO";

    public const string NOTIFY_GAME_FINISHED_DTO = "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyGameFinishedDTO";

    public const string NOTIFY_INVITED_GAME_DTO = "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyInvitedGameDTO";

    public const string NOTIFY_MOVE_ON_DTO = "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyMoveOnDTO";

    public const string NOTIFY_PLAYER_ACTION_DTO = "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyPlayerActionDTO";

    public const string NOTIFY_PLAYER_JOINED_DTO = "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyPlayerJoinedDTO";

    public const string NOTIFY_PLAYER_LEFT_DTO = "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyPlayerLeftDTO";

    /// <summary>
    /// This is the only entry in the game.resync.dto package. The model names GAME_RESYNC,
    /// GAME_PLAYER_RESYNC and BALL_RESYNC further down use a matching resync segment under
    /// model.game.
    /// </summary>
    public const string RESYNC_GAME_DTO = "com.obvovan.microgolfmulti.server.event.game.resync.dto.ResyncGameDTO";

    public const string PURCHASE_IN_GAME_ITEM_DTO = "com.obvovan.microgolfmulti.server.event.purchase.dto.PurchaseInGameItemDTO";

    public const string PURCHASE_IN_GAME_ITEM_RET_DTO = "com.obvovan.microgolfmulti.server.event.purchase.dto.PurchaseInGameItemRetDTO";

    public const string VERIFY_PURCHASE_DTO = "com.obvovan.microgolfmulti.server.event.purchase.dto.VerifyPurchaseDTO";

    public const string VERIFY_PURCHASE_RET_DTO = "com.obvovan.microgolfmulti.server.event.purchase.dto.VerifyPurchaseRetDTO";

    public const string PLAYER_RANKING_DTO = "com.obvovan.microgolfmulti.server.event.ranking.dto.PlayerRankingDTO";

    public const string RANKING_DTO = "com.obvovan.microgolfmulti.server.event.ranking.dto.RankingDTO";

    public const string FRIENDS_RANKING_DTO = "com.obvovan.microgolfmulti.server.event.ranking.dto.FriendsRankingDTO";

    public const string COUNTRY_RANKING_DTO = "com.obvovan.microgolfmulti.server.event.ranking.dto.CountryRankingDTO";

    public const string LEAGUE_RANKING_DTO = "com.obvovan.microgolfmulti.server.event.ranking.dto.LeagueRankingDTO";

    public const string ADD_SOCIAL_FRIENDS_DTO = "com.obvovan.microgolfmulti.server.event.user.dto.AddSocialFriendsDTO";

    public const string GET_USER_DTO = "com.obvovan.microgolfmulti.server.event.user.dto.GetUserDTO";

    public const string GET_USER_RET_DTO = "com.obvovan.microgolfmulti.server.event.user.dto.GetUserRetDTO";

    public const string GET_USER_STATUSES_DTO = "com.obvovan.microgolfmulti.server.event.user.dto.GetUserStatusesDTO";

    public const string GET_USER_STATUSES_RET_DTO = "com.obvovan.microgolfmulti.server.event.user.dto.GetUserStatusesRetDTO";

    public const string UPDATE_DETAILS_DTO = "com.obvovan.microgolfmulti.server.event.user.dto.UpdateDetailsDTO";

    public const string UPDATE_FB_DETAILS_DTO = "com.obvovan.microgolfmulti.server.event.user.dto.UpdateFBDetailsDTO";

    /// <summary>
    /// The constant is named CHECK_FB_EXIST, but its value ends in FacebookDTO. A string built from
    /// the constant's name would not match this value.
    /// </summary>
    public const string CHECK_FB_EXIST_DTO = "com.obvovan.microgolfmulti.server.event.user.dto.FacebookDTO";

    public const string USER_DTO = "com.obvovan.microgolfmulti.server.event.user.dto.UserDTO";

    public const string USER_STATUS_DTO = "com.obvovan.microgolfmulti.server.event.user.dto.UserStatusDTO";

    public const string INVITATION_STATUS_DTO = "com.obvovan.microgolfmulti.server.event.user.dto.InvitationStatusDTO";

    public const string NOTIFY_COURSES_AVAILABLE_DTO = "com.obvovan.microgolfmulti.server.event.course.dto.NotifyCoursesAvailableDTO";


    // TPSs

    public const string GAME_ACHIEVEMENT = "com.obvovan.microgolfmulti.server.model.achievements.GameAchievement";

    /// <summary>
    /// From GAME_ACHIEVEMENT on, the values point into the server's model packages instead of its
    /// event packages. GAME_ACHIEVEMENT and PLAYER_ACHIEVEMENT end in the same names as the element
    /// types of GetGameDataDTO's achievement fields.
    /// </summary>
    public const string PLAYER_ACHIEVEMENT = "com.obvovan.microgolfmulti.server.model.achievements.PlayerAchievement";

    public const string COURSE = "com.obvovan.microgolfmulti.server.model.course.Course";

    public const string GAME = "com.obvovan.microgolfmulti.server.model.game.Game";

    public const string GAME_PLAYER = "com.obvovan.microgolfmulti.server.model.game.GamePlayer";

    public const string GAME_RESYNC = "com.obvovan.microgolfmulti.server.model.game.resync.GameResync";

    public const string GAME_PLAYER_RESYNC = "com.obvovan.microgolfmulti.server.model.game.resync.GamePlayerResync";

    public const string BALL_RESYNC = "com.obvovan.microgolfmulti.server.model.game.resync.BallResync";

    public const string LEAGUE = "com.obvovan.microgolfmulti.server.model.league.League";

    public const string VEC3 = "com.obvovan.microgolfmulti.server.model.math.Vec3";

    /// <summary>
    /// The last segment, Vec3Int, is the same name as the type of BallState.Position.
    /// </summary>
    public const string VEC3_INT = "com.obvovan.microgolfmulti.server.model.math.Vec3Int";

    public const string IN_GAME_PRODUCT = "com.obvovan.microgolfmulti.server.model.purchase.InGameProduct";

    public const string STORE_PRODUCT = "com.obvovan.microgolfmulti.server.model.purchase.StoreProduct";

    public const string PLAYER = "com.obvovan.microgolfmulti.server.model.user.Player";

    public const string PLAYER_BALL = "com.obvovan.microgolfmulti.server.model.user.PlayerBall";

    public const string PLAYER_STATS = "com.obvovan.microgolfmulti.server.model.user.PlayerStats";

    public const string PLAYER_STATS_GAME_TYPE = "com.obvovan.microgolfmulti.server.model.user.PlayerStatsGameType";



    /// <summary>
    /// Empty constructor. The class carries only constants, so there is nothing to set up.
    /// </summary>
    public ServerClassnames() {
        
    }
}
