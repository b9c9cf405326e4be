/// <summary>
/// Event-name strings for tracking calls, grouped by area: login and account linking, training and
/// tutorial, bot games, courses, sharing and invites, screen visits, purchases, app review and
/// promo. Being const, they are inlined into the calling code at compile time.
/// </summary>
public class TrackEvents {
    public const string LOGIN = "golfchall_login";

    public const string TRAINING = "golfchall_training";
    public const string LINKED_GAME_CENTER = "golfchall_gc_linked";
    public const string LINKED_FACEBOOK = "golfchall_fb_linked";

    public const string TUTO_STARTED = "golfchall_started_tuto";
    public const string TUTO_FINISHED = "golfchall_finished_tuto";

    public const string AI_STARTED = "golfchall_start_bot";
    public const string AI_FINISHED = "golfchall_end_bot";

    public const string COURSE_CHOOSE = "golfchall_choose_course";
    public const string COURSE_STARTED = "golfchall_course_started";
    public const string COURSE_FINISHED = "golfchall_course_finished";
    public const string COURSE_CANT_AFFORD = "golfchall_course_cant_afford";

    public const string FB_SHARE = "golfchall_fb_share";
    public const string INVITE_FRIEND = "golfchall_invite_friend";

    public const string VISIT_SHOP = "golfchall_visit_shop";
    public const string VISIT_PARAMETERS = "golfchall_visit_parameters";
    public const string VISIT_PROFILE = "golfchall_visit_profile";
    public const string VISIT_CHOOSE_COURSE = "golfchall_visit_choose_course";
    public const string VISIT_IN_GAME_SHOP = "golfchall_visit_ingameshop";

    public const string BOUGHT_PACK = "golfchall_pack_bought";
    public const string BOUGHT_IN_GAME_PROD = "golfchall_ingame_purchase";

    public const string REVIEW_APP = "golfchall_review_app";

	public const string PROMO_POPUP = "golfchall_promo_popup";
	public const string PROMO_BUY = "golfchall_promo_buy";
}

/// <summary>
/// The three outcome strings for the app-review prompt. They are static fields rather than const,
/// so they can be reassigned at runtime.
/// </summary>
public class TrackReviewAppConstants {
	public static string ACCEPTED = "accepted";
	public static string REMIND = "remind";
	public static string DECLINED = "declined";
}
