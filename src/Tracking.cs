/*
 * Sends the game's analytics events through ObvoVan.Gem.Analytics. The constructor picks the dev
 * or prod mode and key and sets them, along with the client version, on that shared Analytics
 * object; Init then passes the user identity to it. Each Track method builds a string dictionary
 * from _getProps, which always starts with the session number, adds its own fields and sends one
 * named event. Purchases also go through _trackRevenue, which normalises the store price string
 * before reporting revenue and returns it for the event's price field.
 */
using UnityEngine;
using static ObvoVan.Gem;
using System.Collections.Generic;

public class Tracking
{
	private ObvoVan.CatalyticsConstants m_constants;

	// Public functions

	public Tracking(bool isProdBuild)
	{
		ObvoVan.AnalyticsMode analyticsMode = ObvoVan.AnalyticsMode.DEV;
		string apiKey                         = "DEFAULT_ANALYTICS_API_KEY";
		
		// isProdBuild alone decides both the analytics mode and the key, replacing the defaults
		// set just above.
		analyticsMode = isProdBuild ? ObvoVan.AnalyticsMode.PROD : ObvoVan.AnalyticsMode.DEV;
		apiKey        = isProdBuild ? "PROD_ANALYTICS_API_KEY"     : "DEV_ANALYTICS_API_KEY";

		m_constants                               = new ObvoVan.CatalyticsConstants(analyticsMode, apiKey);
		ObvoVan.Gem.Analytics.Constants         = m_constants;
		ObvoVan.Gem.Analytics.ClientVersion     = CurrentiOSBundleVersion.Version;
	}

	public void Init(string userID, string userCountry, string userLang, string bundleIdentifier = null, string bundleVersion = null, bool shouldUseHTTPS = false)
	{
		// Passes identity and connection options straight to Analytics. bundleIdentifier and
		// bundleVersion default to null, and HTTPS is off unless asked for.
		ObvoVan.Gem.Analytics.Init(userID, userCountry, userLang, bundleIdentifier, bundleVersion, shouldUseHTTPS);
	}

	public void Destroy()
	{
		m_constants = null;
	}

	// Login

	public void TrackLoad()
	{
		var props = _getProps();
		if (props != null)
		{
			// The load event takes null as its first argument and carries only the session
			// property.
			ObvoVan.Gem.Analytics.TrackLoad(null, props);
		}
	}

	public void TrackLinkID(string catapultID)
	{
		var props = _getProps();
		if (props != null)
		{
			ObvoVan.Gem.Analytics.TrackLinkID(catapultID, props);
		}
	}

	public void TrackLogin(bool isFacebook)
	{
		var props = _getProps("golfchall_login");
		if (props == null)
		{
			return;
		}

		// Any login that is not through Facebook is tracked as a guest.
		props["player_type"] = isFacebook ? "facebook" : "guest";

		ObvoVan.Gem.Analytics.Track("golfchall_login", props);
	}

	// Start Game
	public void TrackTraining()
	{
		var props = _getProps("golfchall_training");
		if (props != null)
		{
			ObvoVan.Gem.Analytics.Track("golfchall_training", props);
		}
	}

	public void TrackLinkGameCenter()
	{
		var props = _getProps("golfchall_gc_linked");
		if (props != null)
		{
			ObvoVan.Gem.Analytics.Track("golfchall_gc_linked", props);
		}
	}
	
	public void TrackLinkFacebook()
	{
		var props = _getProps("golfchall_fb_linked");
		if (props != null)
		{
			ObvoVan.Gem.Analytics.Track("golfchall_fb_linked", props);
		}
	}

	public void TrackTutoStarted()
	{
		var props = _getProps("golfchall_started_tuto");
		if (props != null)
		{
			ObvoVan.Gem.Analytics.Track("golfchall_started_tuto", props);
		}
	}

	public void TrackTutoFinished()
	{
		var props = _getProps("golfchall_finished_tuto");
		if (props != null)
		{
			ObvoVan.Gem.Analytics.Track("golfchall_finished_tuto", props);
		}
	}

	public void TrackAIStarted()
	{
		var props = _getProps("golfchall_start_bot");
		if (props != null)
		{
			ObvoVan.Gem.Analytics.Track("golfchall_start_bot", props);
		}
	}

	public void TrackAIFinished(ScoreStatus status)
	{
		var props = _getProps("golfchall_end_bot");
		if (props == null)
		{
			return;
		}

		props["game_status"] = status.ToLowerCaseString();

		ObvoVan.Gem.Analytics.Track("golfchall_end_bot", props);
	}

	public void TrackChooseCourse(Course course, int playerLevel, long playerMoneyPrimary, long playerMoneySecondary)
	{
		var props = _getProps("golfchall_choose_course");
		if (props == null)
		{
			return;
		}

		props["course_key"]             = course.Key;
		// EntryFeeType 0 reports the fee as the primary price and 1 as the secondary price, with
		// the other field set to "0"; e.g. type 1 with a fee of 200 gives primary "0" and
		// secondary "200". Any other type reports "0" for both.
		props["course_price_primary"]   = course.EntryFeeType == 0 ? course.EntryFee + string.Empty : "0";
		props["course_price_secondary"] = course.EntryFeeType == 1 ? course.EntryFee + string.Empty : "0";
		// Numbers become strings by appending string.Empty, because every property value is a
		// string.
		props["player_level"]           = playerLevel + string.Empty;
		props["player_money_primary"]   = playerMoneyPrimary + string.Empty;
		props["player_money_secondary"] = playerMoneySecondary + string.Empty;

		ObvoVan.Gem.Analytics.Track("golfchall_choose_course", props);
	}

	public void TrackCourseStarted(string courseKey, int waitingTimeS, bool isInvitationGame)
	{
		var props = _getProps("golfchall_course_started");
		if (props == null)
		{
			return;
		}

		props["course_key"]     = courseKey;
		props["waiting_time_s"] = waitingTimeS + string.Empty;
		// Invitation games are reported as "friends", and all others as "random".
		props["game_type"]      = isInvitationGame ? "friends" : "random";

		ObvoVan.Gem.Analytics.Track("golfchall_course_started", props);
	}

	public void TrackCourseFinished(string courseKey, int playTimeS, ScoreStatus status)
	{
		var props = _getProps("golfchall_course_finished");
		if (props == null)
		{
			return;
		}

		props["course_key"]  = courseKey;
		props["play_time_s"] = playTimeS + string.Empty;
		props["game_status"] = status.ToLowerCaseString();

		ObvoVan.Gem.Analytics.Track("golfchall_course_finished", props);
	}

	public void TrackCourseCantAfford(string courseKey)
	{
		var props = _getProps("golfchall_course_cant_afford");
		if (props == null)
		{
			return;
		}

		props["course_key"] = courseKey;

		ObvoVan.Gem.Analytics.Track("golfchall_course_cant_afford", props);
	}

	public void TrackFBShare(string courseKey)
	{
		var props = _getProps("golfchall_fb_share");
		if (props == null)
		{
			return;
		}

		props["course_key"] = courseKey;
		
		ObvoVan.Gem.Analytics.Track("golfchall_fb_share", props);
	}

	public void TrackInviteFBFriends(int count, bool fromPopup)
	{
		var props = _getProps("golfchall_invite_friend");
		if (props == null)
		{
			return;
		}

		// Invites from the popup are located at "home", and all others at "friends".
		props["invite_location"] = fromPopup ? "home" : "friends";
		props["invite_count"]    = count + string.Empty;
		props["invite_type"]     = "facebook";

		ObvoVan.Gem.Analytics.Track("golfchall_invite_friend", props);
	}

	public void TrackAddFriend()
	{
		// Shares the invite event name with TrackInviteFBFriends; the two are told apart by
		// invite_type "uid" and a fixed count of 1.
		var props = _getProps("golfchall_invite_friend");
		if (props == null)
		{
			return;
		}

		props["invite_location"] = "friends";
		props["invite_count"]    = "1";
		props["invite_type"]     = "uid";

		ObvoVan.Gem.Analytics.Track("golfchall_invite_friend", props);
	}

	public void TrackVisitShop(string originState)
	{
		var props = _getProps("golfchall_visit_shop");
		if (props == null)
		{
			return;
		}

		// originState must not be null, since it is lowercased here.
		props["origin"] = originState.ToLower();

		ObvoVan.Gem.Analytics.Track("golfchall_visit_shop", props);
	}

	public void TrackVisitParameters()
	{
		var props = _getProps("golfchall_visit_parameters");
		if (props != null)
		{
			ObvoVan.Gem.Analytics.Track("golfchall_visit_parameters", props);
		}
	}

	public void TrackVisitProfile()
	{
		var props = _getProps("golfchall_visit_profile");
		if (props != null)
		{
			ObvoVan.Gem.Analytics.Track("golfchall_visit_profile", props);
		}
	}

	public void TrackVisitChooseCourse()
	{
		var props = _getProps("golfchall_visit_choose_course");
		if (props != null)
		{
			ObvoVan.Gem.Analytics.Track("golfchall_visit_choose_course", props);
		}
	}

	public void TrackVisitInGameShop()
	{
		var props = _getProps("golfchall_visit_ingameshop");
		if (props != null)
		{
			ObvoVan.Gem.Analytics.Track("golfchall_visit_ingameshop", props);
		}
	}

	public void TrackBoughtPack(StoreProduct product)
	{
		var props = _getProps("golfchall_pack_bought");
		if (props == null)
		{
			return;
		}

		// The revenue event receives the first props dictionary; a fresh one from _getProps is
		// then filled for the pack event.
		var price = _trackRevenue(product, props);
		
		props = _getProps("golfchall_pack_bought");

		props["pack"]          = product.ProductID;
		// The price is the normalised string from _trackRevenue rather than the raw store price,
		// so "4,99" is reported as "4.99".
		props["price"]         = price;
		props["currency_code"] = product.CurrencyCode;

		ObvoVan.Gem.Analytics.Track("golfchall_pack_bought", props);
	}

	public void TrackBoughtInGameProduct(InGameProduct product)
	{
		var props = _getProps("golfchall_ingame_purchase");
		if (props == null)
		{
			return;
		}

		// Reads the player's current ball stats from Main.instance.Player to name what was bought.
		var playerBall = Main.instance.Player.PlayerBall;

		if (product.Type == 1)
		{
			// The stat is divided by 10 for the label; e.g. a MaxPowerPCI of 50 gives "power5".
			props["bought"] = "power" + (playerBall.MaxPowerPCI / 10);
		}
		else if (product.Type == 2)
		{
			props["bought"] = "precision" + (playerBall.MaxPowerPrecisionPCI / 10);
		}
		else if (product.Type == 3)
		{
			props["bought"] = product.SpriteName;
		}
		else
		{
			// Types other than 1, 2 and 3 log an error and send no event.
			Debug.LogError("[Tracking] Can't track that we bought the in-game product " + product + " as the type isn't supported");
			return;
		}

		ObvoVan.Gem.Analytics.Track("golfchall_ingame_purchase", props);
	}

	public void TrackReviewApp(string choice)
	{
		var props = _getProps("golfchall_review_app");
		if (props == null)
		{
			return;
		}

		props["choice"] = choice;

		ObvoVan.Gem.Analytics.Track("golfchall_review_app", props);
	}

	public void TrackPromoPopup(string promoID, string groupID, string campaignID)
	{
		var props = _getProps("golfchall_promo_popup");
		if (props == null)
		{
			return;
		}

		props["promo_id"]	= promoID;
		props["group_id"]	= groupID;
		props["campaign_id"] = campaignID;

		ObvoVan.Gem.Analytics.Track("golfchall_promo_popup", props);
	}

	public void TrackPromoBuy(StoreProduct product, string promoID, string groupID, string campaignID)
	{
		var props = _getProps("golfchall_promo_buy");
		if (props == null)
		{
			return;
		}

		// The same props dictionary goes to the revenue call and is then filled with the promo
		// fields for the promo event.
		var price = _trackRevenue(product, props);

		props["promo_id"]		= promoID;
		props["group_id"]		= groupID;
		props["campaign_id"]  	= campaignID;
		props["price"]       	= price;
		props["currency_code"]	= product.CurrencyCode;

		ObvoVan.Gem.Analytics.Track("golfchall_promo_buy", props);
	}


	// Internal functions

	private string _trackRevenue(StoreProduct product, Dictionary<string, string> props = null)
	{
		// Only digits are kept and the last dot or comma becomes the decimal dot, e.g. "4,99"
		// becomes "4.99" and "1 234,56 €" becomes "1234.56".
		string rawPrice     = product.Price;
		// With no dot or comma the index is -1 and never matches, so "499" stays "499". With both,
		// only the last one counts, so "$1,234.56" becomes "1234.56".
		int decimalIndex    = rawPrice.LastIndexOfAny(new[] { '.', ',' });
		var priceBuilder    = new System.Text.StringBuilder();
		for (int i = 0; i < rawPrice.Length; i++)
		{
			char c = rawPrice[i];
			if (char.IsDigit(c))
			{
				priceBuilder.Append(c);
			}
			else if (i == decimalIndex)
			{
				priceBuilder.Append('.');
			}
		}
		string price = priceBuilder.ToString();

		// Revenue is sent with the store's currency code and the caller's props, which are null
		// when none are given.
		ObvoVan.Gem.Analytics.TrackRevenue(price, product.CurrencyCode, props);

		return price;
	}

	private Dictionary<string, string> _getProps(string eventName = null)
	{
		var result = new Dictionary<string, string>();
		// Every event carries the session number from Main.instance, so Main must exist before any
		// Track call.
		result["session"]         = Main.instance.SessionNum + string.Empty;
		return result;
	}
}
