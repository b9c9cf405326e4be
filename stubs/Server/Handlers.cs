// Stand-in for the game server: the handshake and every request and push the client's code uses, answered
// as the client validates them, from the request and the stand-in's own state.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public partial class GameServer
    {
        const string E = M + "event.";

        // Error types as the client's CErrorType numbers them (CError maps 0-12 onto it).
        public const int ERR_GENERIC = 1, ERR_INVALID_CREDENTIALS = 2, ERR_MAINTENANCE = 5, ERR_NO_OTHER_PLAYER = 6, ERR_BAD_VERSION = 12;
        // The game's own codes (ErrorTypes.cs).
        const int CANT_FIND_ENTITY = 102, USER_NOT_A_FB_PLAYER = 200, PLAYER_CANT_FIND = 201, GAME_CANT_FIND_OR_CREATE_GAME = 300,
            GAME_DOESNT_EXIST = 305, PURCHASE_CANT_AFFORD = 401, PURCHASE_ALREADY_BOUGHT = 402, PURCHASE_NOT_BOUGHT = 404, PURCHASE_NOT_BALL_SKIN = 405;

        static JToken F(JToken o, string name) { JObject jo = o as JObject; return jo != null ? jo.GetValue(name, StringComparison.OrdinalIgnoreCase) : null; }
        static string S(JToken o, string name) { JToken t = F(o, name); return t == null || t.Type == JTokenType.Null ? null : (string)t; }
        static long L(JToken o, string name, long def = 0) { JToken t = F(o, name); return t == null || t.Type == JTokenType.Null ? def : (long)t; }
        static bool B(JToken o, string name) { JToken t = F(o, name); return t != null && t.Type == JTokenType.Boolean && (bool)t; }

        // The client sends its lists as ["java.util.ArrayList", [...]].
        static List<JToken> JavaList(JToken t)
        {
            JArray a = t as JArray;
            if (a == null) return new List<JToken>();
            if (a.Count == 2 && a[0].Type == JTokenType.String && (string)a[0] == "java.util.ArrayList" && a[1] is JArray) a = (JArray)a[1];
            return a.ToList();
        }

        Account Find(string key) { Account a; return key != null && m_accounts.TryGetValue(key, out a) ? a : null; }
        Game FindGame(string key) { Game g; return key != null && m_games.TryGetValue(key, out g) ? g : null; }

        void Handle(Connection c, JObject dto)
        {
            string ev = (string)dto["event"];
            JToken att = dto["attachment"];
            if (ev != "Heartbeat") Console.WriteLine("[StandInServer] <- " + (c.Acc != null ? c.Acc.Key : "?") + " " + ev);
            switch (ev)
            {
                case "Version":
                    if (S(att, "version") == (string)m_data["version"]) c.Reply(dto, (string)m_data["environment"]);
                    else c.Fail(dto, ERR_BAD_VERSION, "The client's version " + S(att, "version") + " isn't the server's", (string)m_data["version"]);
                    return;
                case "Auth": Auth(c, dto, att); return;
                case "Ping": c.Reply(dto, null); return;
                case "Heartbeat": return;
            }
            Account a = c.Acc;
            if (a == null) { c.Fail(dto, ERR_GENERIC, "Not signed in"); return; }
            string name = ev.StartsWith(E) ? ev.Substring(E.Length) : ev;
            Game g = FindGame(S(att, "gameKey"));
            switch (name)
            {
                // ---- connect, bonus ----
                case "connect.GetGameData":
                    c.Reply(dto, new JObject
                    {
                        ["class"] = M + "event.connect.dto.GetGameDataDTO", ["hourlyBonusMS"] = m_data["hourlyBonusMS"],
                        ["courses"] = Entries(Section("courses"), "model.course.Course"), ["storeProducts"] = Entries(Section("storeProducts"), "model.purchase.StoreProduct"),
                        ["inGameProducts"] = Entries(Section("inGameProducts"), "model.purchase.InGameProduct"), ["gameAchievements"] = Entries(Section("gameAchievements"), "model.achievements.GameAchievement"),
                        ["leagues"] = Entries(Section("leagues"), "model.league.League"), ["playerStats"] = StatsJson(a), ["playerAchievements"] = AchievementsJson(a),
                        ["currLeagueSeasonNum"] = m_data["currLeagueSeasonNum"],
                    });
                    if (m_data["promotion"] is JObject promotion)
                    {
                        JObject p = WithClass(promotion, "event.commercial.dto.NotifyNewPromotionDTO");
                        p["startCampaignTimeMS"] = m_startMS;
                        c.Send(E + "commercial.NotifyNewPromotion", p);
                    }
                    else c.Send(E + "commercial.NotifyNoPromotion", null);
                    break;
                case "connect.AskForBonus":
                    c.Reply(dto, NowMS() - a.LastHourlyBonusTS >= (long)m_data["hourlyBonusMS"] || NowMS() - a.LastDailyBonusTS >= 86400000L);
                    break;
                case "bonus.GetBonus":
                {
                    JObject bonus = (JObject)m_data["bonus"];
                    long now = NowMS(), primary = 0, secondary = 0;
                    bool daily = now - a.LastDailyBonusTS >= 86400000L;
                    if (daily) { primary = (long)bonus["dailyPrimary"]; secondary = (long)bonus["dailySecondary"]; a.LastDailyBonusTS = a.LastHourlyBonusTS = now; }
                    else if (now - a.LastHourlyBonusTS >= (long)m_data["hourlyBonusMS"]) { primary = (long)bonus["hourlyPrimary"]; a.LastHourlyBonusTS = now; }
                    a.MoneyPrimary += primary;
                    a.MoneySecondary += secondary;
                    c.Reply(dto, new JObject { ["class"] = M + "event.connect.dto.GetDailyBonusDTO", ["bonusPrimaryMoney"] = primary, ["bonusSecondaryMoney"] = secondary, ["isDailyBonus"] = daily });
                    break;
                }

                // ---- user ----
                case "user.CheckFBExist":
                {
                    string fbID = att != null && att.Type == JTokenType.String ? (string)att : null;
                    c.Reply(dto, new JObject { ["class"] = M + "event.user.dto.FacebookDTO", ["facebookID"] = fbID, ["isExist"] = fbID != null && m_accounts.Values.Any(x => x.FacebookID == fbID), ["golfUID"] = -1 });
                    break;
                }
                case "user.MergeFBAccount": c.Fail(dto, USER_NOT_A_FB_PLAYER, "Social sign-in isn't available"); break;
                case "user.GetUser":
                {
                    string key = S(att, "key"), fbID = S(att, "facebookID");
                    long uid = L(att, "golfUID", -1);
                    Account u = m_accounts.Values.FirstOrDefault(x => (key != null && x.Key == key) || (fbID != null && x.FacebookID == fbID) || (uid >= 0 && x.GolfUID == uid));
                    if (u == null) { c.Fail(dto, PLAYER_CANT_FIND, "No such player"); break; }
                    c.Reply(dto, new JObject { ["class"] = M + "event.user.dto.GetUserRetDTO", ["userDTO"] = UserJson(u, a), ["playerStats"] = B(att, "shouldIncludeStats") ? StatsJson(u) : null });
                    break;
                }
                case "user.GetUserStatuses":
                    c.Reply(dto, new JObject { ["class"] = M + "event.user.dto.GetUserStatusesRetDTO", ["statuses"] = new JArray(JavaList(F(att, "keys")).Select(k => Find((string)k)).Where(u => u != null).Select(StatusJson)) });
                    break;
                case "user.UpdateInvitationStatus":
                    a.InvitationStatus = (int)att;
                    c.Reply(dto, new JObject { ["class"] = M + "event.user.dto.InvitationStatusDTO", ["invitationStatus"] = a.InvitationStatus });
                    break;
                case "user.UpdateDetails": a.Country = S(att, "country"); a.Language = S(att, "language"); c.Reply(dto, true); break;
                case "user.UpdateFBDetails": a.GolfNickname = S(att, "golfNickname"); a.ImageURL = S(att, "imageURL"); c.Reply(dto, true); break;
                case "push.RegisterForPush": a.PushToken = S(att, "token"); c.Reply(dto, a.PushToken != null); break;

                // ---- friends ----
                case "user.GetFriends": c.Reply(dto, new JArray(a.Friends.Select(Find).Select(f => UserJson(f, a)))); break;
                case "user.AddSocialFriends":
                {
                    List<string> ids = JavaList(F(att, "socialIDs")).Select(x => (string)x).ToList();
                    List<Account> found = m_accounts.Values.Where(x => x != a && x.FacebookID != null && ids.Contains(x.FacebookID)).ToList();
                    foreach (Account f in found) MakeFriends(a, f);
                    c.Reply(dto, new JArray(found.Select(f => UserJson(f, a))));
                    break;
                }
                case "user.AddFriend":
                {
                    Account f = Find(att != null && att.Type == JTokenType.String ? (string)att : null);
                    if (f == null || f == a) { c.Fail(dto, PLAYER_CANT_FIND, "No such player"); break; }
                    MakeFriends(a, f);
                    c.Reply(dto, UserJson(f, a));
                    if (f.Online) f.Conn.Send(ev, UserJson(a, f), true, a.Key);
                    break;
                }
                case "user.RemoveFriend":
                {
                    string key = (string)att;
                    a.Friends.Remove(key);
                    if (Find(key) != null) Find(key).Friends.Remove(a.Key);
                    c.Reply(dto, key);
                    break;
                }

                // ---- achievements ----
                case "achievements.GetAchievementsProgress":
                    c.Reply(dto, new JObject { ["class"] = M + "event.achievements.dto.GetAchievementsProgressDTO", ["progression"] = AchievementsJson(a) });
                    break;
                case "achievements.RedeemAchievementGift":
                {
                    int type = (int)L(att, "type", -1), step = (int)L(att, "stepToRedeem");
                    JObject def = Section("gameAchievements").FirstOrDefault(x => (int)x["type"] == type);
                    if (def == null || !a.Achievements.ContainsKey(type)) { c.Fail(dto, CANT_FIND_ENTITY, "No such achievement"); break; }
                    JObject pa = a.Achievements[type];
                    JArray levels = (JArray)def["redeemedLevel"], dates = (JArray)pa["redeemedDates"];
                    bool ok = step >= 0 && step < levels.Count && (long)pa["currentCount"] >= (long)levels[step] && (long)dates[step] <= 0;
                    if (ok)
                    {
                        dates[step] = NowMS();
                        pa["redeemedStep"] = Math.Max((int)pa["redeemedStep"], step);
                        a.MoneySecondary += (long)def["redeemGift"][step];
                    }
                    c.Reply(dto, new JObject { ["class"] = M + "event.achievements.dto.RedeemAchievementGiftRetDTO", ["playerAchievement"] = pa.DeepClone(), ["success"] = ok, ["moneySecondary"] = a.MoneySecondary, ["type"] = type });
                    break;
                }

                // ---- balls and purchases ----
                case "ball.ChangeBall":
                {
                    string key = att != null && att.Type == JTokenType.String ? (string)att : null;
                    JObject p = Entry("inGameProducts", key);
                    if (p == null || (int)p["type"] != 3) { c.Fail(dto, PURCHASE_NOT_BALL_SKIN, "Not a ball skin: " + key); break; }
                    if ((int)p["priceAmount"] > 0 && !a.Purchased.Contains(key)) { c.Fail(dto, PURCHASE_NOT_BOUGHT, "Not bought: " + key); break; }
                    a.BallKey = key;
                    c.Reply(dto, key);
                    break;
                }
                case "purchase.PurchaseInGameItem": PurchaseInGameItem(c, dto, a, S(att, "itemKey"), B(att, "setAsCurrentBall")); break;
                case "purchase.VerifyPurchase":
                {
                    string productID = S(att, "productID");
                    JObject sp = Section("storeProducts").FirstOrDefault(x => (string)x["productID"] == productID);
                    // TransactionStatusType: 1 COMPLETED, 5 FAILED_ALREADY_PURCHASED, 6 FAILED_UNVERIFIABLE; each transaction is credited once.
                    int status = sp == null ? 6 : !m_creditedTransactions.Add(S(att, "transactionID")) ? 5 : 1;
                    int type = status == 1 ? (int)sp["type"] : 0;  // a refused transaction credits nothing
                    long amount = type == 0 ? 0 : (long)sp["amount"] + (long)sp["bonusAmount"];
                    JArray items = new JArray();
                    if (type == 1) a.MoneyPrimary += amount;
                    else if (type == 2) a.MoneySecondary += amount;
                    JObject promo = m_data["promotion"] as JObject;
                    if (type == 3 && promo != null && (string)promo["storeProductID"] == productID)
                    {
                        a.Packs.Add((string)promo["key"]);
                        a.MoneyPrimary += (long)promo["primaryMoney"];
                        a.MoneySecondary += (long)promo["secondaryMoney"];
                        foreach (string item in promo["inGameProducts"].Select(x => (string)x).Where(x => !a.Purchased.Contains(x))) { a.Purchased.Add(item); items.Add(item); }
                    }
                    c.Reply(dto, new JObject
                    {
                        ["class"] = M + "event.purchase.dto.VerifyPurchaseRetDTO", ["productID"] = productID, ["status"] = status, ["moneyPrimary"] = a.MoneyPrimary,
                        ["moneySecondary"] = a.MoneySecondary, ["playerBall"] = BallJson(a), ["inGameProductsKeys"] = items,
                    });
                    break;
                }

                // ---- rankings ----
                case "ranking.Ranking": RankingReply(c, dto, a, m_accounts.Values); break;
                case "ranking.CountryRanking": { string cc = S(att, "countryCode"); RankingReply(c, dto, a, m_accounts.Values.Where(x => x.Country == cc)); break; }
                case "ranking.FriendsRanking":
                {
                    List<string> keys = JavaList(F(att, "friendsKey")).Select(x => (string)x).ToList();
                    RankingReply(c, dto, a, m_accounts.Values.Where(x => x == a || keys.Contains(x.Key)));
                    break;
                }
                case "ranking.LeagueRanking": { string lk = LeagueKey(a); RankingReply(c, dto, a, m_accounts.Values.Where(x => LeagueKey(x) == lk)); break; }

                // ---- games ----
                case "game.FindOrCreateGame": FindOrCreateGame(c, dto, a, S(att, "courseKey"), S(att, "friendKey")); break;
                case "game.RespondToInvitationGame":
                {
                    if (g == null || g.FriendKey != a.Key || g.State != 0 || g.Get(a.Key) != null || g.NumActive == 0) { c.Fail(dto, GAME_DOESNT_EXIST, "No invitation for that game"); break; }
                    if (!B(att, "hasAccepted"))
                    {
                        c.Reply(dto, null);
                        SendToPlayers(g, E + "game.notify.NotifyInvitedGameRefusal", g.Key, a.Key, null);
                        break;
                    }
                    if (!Pay(a, g.Course, 1)) { c.Fail(dto, PURCHASE_CANT_AFFORD, "Can't afford the entry fee"); break; }
                    Join(c, dto, g, a);
                    break;
                }
                case "game.RejoinGame":
                {
                    g = FindGame(att != null && att.Type == JTokenType.String ? (string)att : null);
                    GamePlayer p = g != null ? g.Get(a.Key) : null;
                    a.DroppedGameKey = null;
                    if (p == null || p.Left || g.State == 3) { c.Fail(dto, GAME_DOESNT_EXIST, "No game to rejoin"); break; }
                    p.Dropped = false;
                    a.Game = g;
                    c.Reply(dto, GameJson(g));
                    SendToPlayers(g, E + "game.notify.NotifyPlayerRejoined", a.Key, g.Key, a);
                    break;
                }
                case "game.PlayerIsReady":
                    if (g == null || g.Get(a.Key) == null) break;
                    g.Ready.Add(a.Key);
                    if (g.NumActive == g.NumPlayers && g.Players.Where(p => p.Present).All(p => g.Ready.Contains(p.Acc.Key)))
                    {
                        g.Ready.Clear();
                        g.State = (int)L(att, "gameStateType") + 1;
                        SendToPlayers(g, E + "game.notify.NotifyMoveOn", new JObject { ["class"] = M + "event.game.notify.dto.NotifyMoveOnDTO", ["stateType"] = g.State }, g.Key, null);
                    }
                    break;
                case "game.notify.NotifyPlayerAction":
                case "game.notify.NotifyEndShot":
                    if (g == null || g.Get(a.Key) == null) break;
                    if (g.State < 2) g.State = 2;
                    SendToPlayers(g, ev, att, a.Key, a);
                    break;
                case "game.Chat":
                    if (g == null) break;
                    SendToPlayers(g, E + "game.notify.NotifyChat", new JObject { ["class"] = M + "event.game.notify.dto.NotifyChatDTO", ["gameKey"] = g.Key, ["golfUID"] = a.GolfUID, ["chatMsgType"] = L(att, "chatMsgType", -1) }, g.Key, null);
                    break;
                case "game.ChatPlayersRoom":
                {
                    List<string> keys = JavaList(F(att, "playersKeys")).Select(x => (string)x).ToList();
                    JObject chat = new JObject { ["class"] = M + "event.game.notify.dto.NotifyChatPlayersRoomDTO", ["golfUID"] = a.GolfUID, ["chatMsgType"] = L(att, "chatMsgType", -1), ["playersKeys"] = new JArray(keys) };
                    foreach (Account u in keys.Select(Find).Where(u => u != null && u.Online)) u.Conn.Send(ev, chat, true, a.Key);
                    break;
                }
                case "game.EndGame":
                {
                    if (g == null || g.Get(a.Key) == null) { c.Fail(dto, GAME_DOESNT_EXIST, "No such game"); break; }
                    JObject result;
                    if (g.Results.Count == 0) FinishGame(g, JavaList(F(att, "scores")).Select(x => (int)x).ToList(), JavaList(F(att, "scoreKeys")).Select(x => (string)x).ToList());
                    else if (g.Results.TryGetValue(a.Key, out result)) c.Send(E + "game.notify.NotifyGameFinished", result, true, g.Key);
                    break;
                }
                case "game.LeaveGame":
                {
                    GamePlayer p = g != null ? g.Get(a.Key) : null;
                    if (p == null) { c.Fail(dto, GAME_DOESNT_EXIST, "Not in that game"); break; }
                    bool started = Leave(g, p, (int)L(att, "reason", 1), false);
                    c.Reply(dto, new JObject { ["class"] = M + "event.game.dto.LeaveGameRetDTO", ["type"] = g.Type, ["hasGameStarted"] = started, ["moneyPrimary"] = a.MoneyPrimary, ["moneySecondary"] = a.MoneySecondary });
                    break;
                }
                case "game.resync.ResyncGame":
                {
                    Account target = Find(S(att, "forPlayerKey"));
                    GamePlayer tp = g != null && target != null ? g.Get(target.Key) : null;
                    if (tp == null || !tp.Present || !target.Online) { c.Fail(dto, ERR_NO_OTHER_PLAYER, "The player to resync isn't in the game"); break; }
                    target.Conn.Send(ev, att, true, a.Key);
                    break;
                }
                default: c.Fail(dto, ERR_GENERIC, "Unknown event " + ev); break;
            }
        }

        void Auth(Connection c, JObject dto, JToken att)
        {
            string plugin = S(att, "authPluginName");
            JToken data = F(att, "data");
            Account a = null;
            if (plugin == "RegisterAuthPlugin") a = NewAccount(S(data, "nickname"));
            else if (plugin == "SessionAuthPlugin")
            {
                a = Find(S(data, "user_id"));
                if (a != null && a.Token != S(data, "session_token")) a = null;
            }
            if (a == null) { c.Fail(dto, ERR_INVALID_CREDENTIALS, "Can't sign in with " + plugin); return; }
            if (a.Conn != null && a.Conn != c)
            {
                Connection old = a.Conn;
                old.Send("ClientsConflict", null);
                Disconnected(a);
                old.Acc = null;
                old.Close();
            }
            c.Acc = a;
            a.Conn = c;
            c.Reply(dto, new JObject { ["class"] = "com.obvovan.catapult.server.auth.UserAuthSession", ["user"] = PlayerJson(a), ["sessionToken"] = a.Token });
        }

        void Disconnected(Account a)
        {
            Game g = a.Game;
            GamePlayer p = g != null ? g.Get(a.Key) : null;
            if (p != null && !p.Left && g.State != 3)
            {
                bool started = g.State != 0 || g.Type == 4;
                Leave(g, p, started ? 9 : 0, started);  // EndGameReason DROPPED_CONNECTION / DISCONNECT
            }
            a.Conn = null;
        }

        void MakeFriends(Account a, Account b)
        {
            if (!a.Friends.Contains(b.Key)) a.Friends.Add(b.Key);
            if (!b.Friends.Contains(a.Key)) b.Friends.Add(a.Key);
        }

        void SendToPlayers(Game g, string ev, JToken att, string origin, Account except)
        {
            foreach (GamePlayer p in g.Players.Where(p => p.Present && p.Acc != except && p.Acc.Online).ToList()) p.Acc.Conn.Send(ev, att, true, origin);
        }

        // Adds (or, with sign -1, gives back) a course's entry fee; false if the account can't afford it.
        bool Pay(Account a, JObject course, int sign)
        {
            long fee = (long)course["entryFee"] * sign;
            if ((int)course["entryFeeType"] == 0) { if (a.MoneyPrimary < fee) return false; a.MoneyPrimary -= fee; }
            else { if (a.MoneySecondary < fee) return false; a.MoneySecondary -= fee; }
            return true;
        }

        void PurchaseInGameItem(Connection c, JObject dto, Account a, string key, bool setAsCurrentBall)
        {
            JObject p = Entry("inGameProducts", key);
            if (p == null) { c.Fail(dto, CANT_FIND_ENTITY, "No such product: " + key); return; }
            int type = (int)p["type"], price = (int)p["priceAmount"];
            string prefix = type == 1 ? "UpgradePower" : "UpgradePrecision";
            int value = type == 1 || type == 2 ? int.Parse(key.Substring(key.IndexOf(prefix) + prefix.Length)) * 10 : 0;
            bool owned = a.Purchased.Contains(key) || (type == 3 && price == 0) || (type == 1 && a.MaxPowerPCI >= value) || (type == 2 && a.MaxPrecisionPCI >= value);
            if (owned) { c.Fail(dto, PURCHASE_ALREADY_BOUGHT, "Already bought: " + key); return; }
            if (((int)p["priceMoneyType"] == 0 ? a.MoneyPrimary : a.MoneySecondary) < price) { c.Fail(dto, PURCHASE_CANT_AFFORD, "Can't afford " + key); return; }
            if ((int)p["priceMoneyType"] == 0) a.MoneyPrimary -= price; else a.MoneySecondary -= price;
            a.Purchased.Add(key);
            if (type == 1) a.MaxPowerPCI = value;
            else if (type == 2) a.MaxPrecisionPCI = value;
            else if (type == 3 && setAsCurrentBall) a.BallKey = key;
            c.Reply(dto, new JObject { ["class"] = M + "event.purchase.dto.PurchaseInGameItemRetDTO", ["itemKey"] = key, ["playerBall"] = BallJson(a), ["moneyPrimary"] = a.MoneyPrimary, ["moneySecondary"] = a.MoneySecondary });
            if (type == 3) Progress(a, 9, a.Purchased.Select(k => Entry("inGameProducts", k)).Count(e => e != null && (int)e["type"] == 3 && (int)e["priceAmount"] > 0), true);  // BALLS_OWNED: skins bought
        }

        void RankingReply(Connection c, JObject dto, Account a, IEnumerable<Account> accounts)
        {
            List<Account> ranked = accounts.OrderByDescending(x => x.MoneyPrimary).ThenByDescending(x => x.XP).ThenBy(x => x.GolfUID).ToList();
            c.Reply(dto, new JObject
            {
                ["class"] = M + "event.ranking.dto.RankingDTO", ["mainPlayer"] = RankingJson(a, ranked.IndexOf(a) + 1),
                ["players"] = new JArray(ranked.Select((x, i) => RankingJson(x, i + 1))),
            });
        }

        // Sets (or adds to) an achievement's count and pushes the unlock when it passes one of its levels.
        void Progress(Account a, int type, long value, bool set)
        {
            JObject def = Section("gameAchievements").FirstOrDefault(x => (int)x["type"] == type);
            if (def == null || !a.Achievements.ContainsKey(type)) return;
            JObject pa = a.Achievements[type];
            long before = (long)pa["currentCount"], after = set ? value : before + value;
            pa["currentCount"] = after;
            if (a.Online && def["redeemedLevel"].Any(t => (long)t > before && (long)t <= after))
                a.Conn.Send(E + "achievements.NotifyNewUnlockedAchievement", new JObject { ["class"] = M + "event.achievements.dto.NotifyNewUnlockedAchievementDTO", ["progression"] = pa.DeepClone(), ["type"] = type });
        }

        void FindOrCreateGame(Connection c, JObject dto, Account a, string courseKey, string friendKey)
        {
            JObject course = Entry("courses", courseKey);
            int type = course != null ? (int)course["type"] : -1;
            Account friend = Find(friendKey);
            if ((type != 0 && type != 1 && type != 4) || (friendKey != null && (friend == null || friend == a)))
            {
                c.Fail(dto, GAME_CANT_FIND_OR_CREATE_GAME, "Can't find or create a game on " + courseKey);
                return;
            }
            if (a.Game != null && a.Game.Get(a.Key) != null && !a.Game.Get(a.Key).Left && a.Game.State != 3) Leave(a.Game, a.Game.Get(a.Key), 4, false);  // STARTING_NEW_GAME
            if (!Pay(a, course, 1)) { c.Fail(dto, PURCHASE_CANT_AFFORD, "Can't afford the entry fee"); return; }
            Game g = friendKey == null && type != 4
                ? m_games.Values.FirstOrDefault(x => x.CourseKey == courseKey && x.FriendKey == null && x.State == 0 && x.NumActive < x.NumPlayers)
                : null;
            if (g == null)
            {
                List<string> levels = course["levelNames"].Select(x => (string)x).ToList(), tieBreaks = course["tieBreakLevelNames"] != null ? course["tieBreakLevelNames"].Select(x => (string)x).ToList() : new List<string>();
                g = new Game
                {
                    Key = "Game." + m_nextGame++, CourseKey = courseKey, Course = course, Type = type, FriendKey = friendKey,
                    Levels = levels.OrderBy(x => m_random.Next()).Take((int)course["numLevelsToUse"]).ToList(),
                    TieBreak = tieBreaks.Count > 0 ? tieBreaks[m_random.Next(tieBreaks.Count)] : null,
                };
                m_games[g.Key] = g;
            }
            Join(c, dto, g, a);
            if (friend == null) return;
            if (Available(friend))
                friend.Conn.Send(E + "game.notify.NotifyInvitedGame", new JObject { ["class"] = M + "event.game.notify.dto.NotifyInvitedGameDTO", ["from"] = UserJson(a, friend), ["gameKey"] = g.Key, ["courseKey"] = courseKey }, true, a.Key);
            else c.Send(E + "game.notify.NotifyInvitedGameRefusal", g.Key);
        }

        void Join(Connection c, JObject dto, Game g, Account a)
        {
            GamePlayer p = new GamePlayer { Acc = a };
            g.Players.Add(p);
            a.Game = g;
            c.Reply(dto, GameJson(g));
            SendToPlayers(g, E + "game.notify.NotifyPlayerJoined", new JObject { ["class"] = M + "event.game.notify.dto.NotifyPlayerJoinedDTO", ["gamePlayer"] = GamePlayerJson(p), ["index"] = g.Players.IndexOf(p) }, g.Key, a);
        }

        // A player leaves (or drops out of) a game; returns whether the game had started.
        bool Leave(Game g, GamePlayer p, int reason, bool dropped)
        {
            Account a = p.Acc;
            bool started = g.State != 0 || (g.Type == 4 && reason != 8);  // 8: LEFT_BEFORE_FIND_PLAYER
            a.Game = null;
            if (g.State == 3) return true;
            if (!dropped)
            {
                if (!started) Pay(a, g.Course, -1);
                JObject stats = g.Type == 1 ? a.Stats1v3 : a.Stats1v1;
                if (started) { stats["numGames"] = (long)stats["numGames"] + 1; stats["numQuits"] = (long)stats["numQuits"] + 1; }
                else stats["numQuitsPreGame"] = (long)stats["numQuitsPreGame"] + 1;
            }
            if (started || g.FriendKey != null) { if (dropped) p.Dropped = true; else p.Left = true; }
            else g.Players.Remove(p);
            if (dropped) a.DroppedGameKey = g.Key;
            g.Ready.Remove(a.Key);
            GamePlayer proxy = g.Players.FirstOrDefault(x => x.Present);
            SendToPlayers(g, E + "game.notify.NotifyPlayerLeft", new JObject
            {
                ["class"] = M + "event.game.notify.dto.NotifyPlayerLeftDTO", ["gamePlayerKey"] = a.Key, ["isDroppedConnection"] = dropped,
                ["proxyGamePlayerKey"] = dropped && proxy != null ? proxy.Acc.Key : null, ["reason"] = reason, ["newStateType"] = g.State,
                ["newPlayerOrder"] = new JArray(g.Players.Select(x => x.Acc.Key)),
            }, g.Key, a);
            Account friend = Find(g.FriendKey);
            if (friend != null && friend != a && g.Get(friend.Key) == null && g.Players.All(x => !x.Present) && friend.Online)
                friend.Conn.Send(E + "game.notify.NotifyInvitedGameRescind", g.Key);
            if (!g.Players.Any(x => x.Present || x.Dropped)) m_games.Remove(g.Key);
            return started;
        }

        // The game's results, from the scores a player sent: positions (shared on ties), the course's jackpot
        // to the first (split on ties), XP as the jackpot's share by position, stats and achievements; each
        // player still in the game is told with NotifyGameFinished.
        void FinishGame(Game g, List<int> scores, List<string> keys)
        {
            int n = keys.Count;
            List<int> positions = scores.Select(s => scores.Count(o => o > s)).ToList();
            int jackpot = (int)g.Course["jackpot"], jackpotType = (int)g.Course["jackpotType"], winners = Math.Max(1, positions.Count(x => x == 0));
            g.State = 3;
            foreach (GamePlayer p in g.Players.Where(x => !x.Left))
            {
                Account a = p.Acc;
                int i = keys.IndexOf(a.Key);
                if (i < 0) continue;
                int pos = positions[i];
                bool draw = positions.Count(x => x == pos) > 1;
                int money = pos == 0 && scores[i] >= 0 ? jackpot / winners : 0, xp = scores[i] >= 0 ? jackpot * (n - pos) / n : 0;
                if (jackpotType == 0) { a.MoneyPrimary += money; a.TotalPrimaryWon += money; } else { a.MoneySecondary += money; a.TotalSecondaryWon += money; }
                a.XP += xp;
                JObject stats = g.Type == 1 ? a.Stats1v3 : a.Stats1v1;
                JArray finals = (JArray)stats["numFinalPositions"];
                while (finals.Count <= pos) finals.Add(0L);
                finals[pos] = (long)finals[pos] + 1;
                stats["numGames"] = (long)stats["numGames"] + 1;
                if (draw) stats["numDraws"] = (long)stats["numDraws"] + 1;
                for (int j = 0; j < n; j++)
                {
                    if (j == i || positions[j] == pos || Find(keys[j]) == null) continue;
                    if (!a.Versus.ContainsKey(keys[j])) a.Versus[keys[j]] = new int[2];
                    a.Versus[keys[j]][pos < positions[j] ? 0 : 1]++;
                }
                JObject result = new JObject
                {
                    ["class"] = M + "event.game.notify.dto.NotifyGameFinishedDTO", ["gameKey"] = g.Key, ["finalPosition"] = pos, ["isDraw"] = draw,
                    ["moneyWon"] = money, ["moneyWonType"] = jackpotType, ["newMoneyAmount"] = jackpotType == 0 ? a.MoneyPrimary : a.MoneySecondary,
                    ["xpWon"] = xp, ["newXPAmount"] = a.XP, ["playerStats"] = StatsJson(a), ["finalPositions"] = new JArray(positions), ["scores"] = new JArray(scores),
                    ["scoresIndexes"] = new JArray(g.Players.Select(x => keys.IndexOf(x.Acc.Key))), ["scoreKeys"] = new JArray(keys),
                };
                g.Results[a.Key] = result;
                a.Game = null;
                if (p.Present && a.Online) a.Conn.Send(E + "game.notify.NotifyGameFinished", result, true, g.Key);
                Progress(a, 5, 1, false);  // NUM_GAMES
                if (pos == 0 && !draw && g.Course["victoryAchievement"] != null) Progress(a, (int)g.Course["victoryAchievement"], 1, false);
                Progress(a, 12, Level(a.XP), true);  // GET_LEVEL
            }
        }
    }
}
