// Stand-in for the game server: its small in-memory state (accounts, sessions, games), the game data
// read from gamedata.json beside it, and the JSON shapes of the client's classes it sends.
// gamedata.json holds: version and environment (the Version answer), hourlyBonusMS, currLeagueSeasonNum,
// newAccount (money and ball of a new guest), bonus (hourly / daily amounts), and the entries of courses,
// storeProducts, inGameProducts, gameAchievements, leagues and an optional promotion, each in the client's
// own JSON shape (its classes' camel-case field names) without "class". A course's "type" is its games'
// type (0 one against one, 1 one against three, 2 tutorial, 3 training, 4 against the AI);
// "victoryAchievement" (optional) is the achievement type counted when a player wins on it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public class Account
    {
        public string Key, Token, GolfNickname, FacebookID, ImageURL, Country, Language, DroppedGameKey, PushToken;
        public long GolfUID, MoneyPrimary, MoneySecondary, XP, LastDailyBonusTS, LastHourlyBonusTS, TotalPrimaryWon, TotalSecondaryWon;
        public string BallKey;
        public int MaxPowerPCI, MaxPrecisionPCI, InvitationStatus;
        public List<string> Purchased = new List<string>(), Friends = new List<string>(), Packs = new List<string>();
        public Dictionary<string, int[]> Versus = new Dictionary<string, int[]>();  // other key -> {victories, defeats}
        public JObject Stats1v1 = GameServer.NewStatsGameType(0), Stats1v3 = GameServer.NewStatsGameType(1);
        public Dictionary<int, JObject> Achievements = new Dictionary<int, JObject>();
        public Connection Conn;
        public Game Game;
        public bool Online { get { return Conn != null; } }
    }

    public class GamePlayer
    {
        public Account Acc;
        public bool Left, Dropped;
        public bool Present { get { return !Left && !Dropped; } }
    }

    public class Game
    {
        public string Key, CourseKey, FriendKey, TieBreak;
        public JObject Course;
        public int Type, State;  // State: 0 pre-game, 1 countdown, 2 playing, 3 finished
        public List<string> Levels = new List<string>();
        public List<GamePlayer> Players = new List<GamePlayer>();
        public HashSet<string> Ready = new HashSet<string>();
        public Dictionary<string, JObject> Results = new Dictionary<string, JObject>();
        public int NumPlayers { get { return Type == 1 ? 4 : Type == 0 || Type == 4 ? 2 : 1; } }
        public int NumActive { get { return Players.Count(p => !p.Left); } }
        public GamePlayer Get(string key) { return Players.FirstOrDefault(p => p.Acc.Key == key); }
    }

    public partial class GameServer
    {
        const string M = "com.obvovan.microgolfmulti.server.";

        JObject m_data;
        readonly Dictionary<string, Account> m_accounts = new Dictionary<string, Account>();
        readonly Dictionary<string, Game> m_games = new Dictionary<string, Game>();
        readonly Random m_random = new Random();
        readonly HashSet<string> m_creditedTransactions = new HashSet<string>();
        readonly long m_startMS = NowMS();
        int m_nextGame = 1;

        /// <summary>For tests: the account the stand-in keeps under this key, or null.</summary>
        public Account FindAccount(string key) { lock (m_sync) return m_accounts.TryGetValue(key, out Account a) ? a : null; }

        /// <summary>For tests: a new account, as a guest sign-up makes it (not signed in).</summary>
        public Account AddAccount(string nickname) { lock (m_sync) return NewAccount(nickname); }

        public static long NowMS() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

        void LoadData()
        {
            m_data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "gamedata.json")));
        }

        IEnumerable<JObject> Section(string name) { return m_data[name] != null ? m_data[name].Children<JObject>() : Enumerable.Empty<JObject>(); }
        JObject Entry(string section, string key) { return Section(section).FirstOrDefault(e => (string)e["key"] == key); }
        static JObject WithClass(JObject entry, string cls) { JObject o = (JObject)entry.DeepClone(); o["class"] = M + cls; return o; }
        static JArray Entries(IEnumerable<JObject> entries, string cls) { return new JArray(entries.Select(e => WithClass(e, cls))); }

        Account NewAccount(string nickname)
        {
            JObject n = (JObject)m_data["newAccount"];
            int num = m_accounts.Count + 1;
            Account a = new Account
            {
                Key = "Player." + num, GolfUID = 100000 + num, Token = Guid.NewGuid().ToString("N"), GolfNickname = nickname,
                MoneyPrimary = (long)n["moneyPrimary"], MoneySecondary = (long)n["moneySecondary"],
                BallKey = (string)n["ballKey"], Purchased = { (string)n["ballKey"] }, MaxPowerPCI = (int)n["maxPowerPCI"], MaxPrecisionPCI = (int)n["maxPowerPrecisionPCI"],
            };
            foreach (JObject ach in Section("gameAchievements"))
                a.Achievements[(int)ach["type"]] = new JObject { ["class"] = M + "model.achievements.PlayerAchievement", ["currentCount"] = 0L, ["redeemedDates"] = new JArray(((JArray)ach["redeemedLevel"]).Select(x => 0L)), ["redeemedStep"] = -1 };
            m_accounts[a.Key] = a;
            return a;
        }

        // The client's level rule (PlayerXPLevelUtil): cumulative XP 0, 50, 250, then each step grows by a multiplier.
        static readonly float[] s_multipliers = { 0, 0, 0, 3, 2, 2, 1.75f, 1.75f, 1.75f, 1.5f, 1.45f, 1.35f, 1.25f, 1.25f, 1.25f, 1.25f, 1.25f, 1.25f, 1.25f, 1.25f, 1.25f, 1.2f };
        public static int Level(long xp)
        {
            List<long> cumulative = new List<long> { 0, 50, 250 };
            int level = 0;
            while (true)
            {
                if (level >= cumulative.Count)
                {
                    float mult = Math.Max(1, s_multipliers[Math.Min(level, s_multipliers.Length - 1)]);
                    long prev = cumulative[cumulative.Count - 1], prevPrev = cumulative[cumulative.Count - 2];
                    cumulative.Add(prev + (long)Math.Round((prev - prevPrev) * mult));
                }
                if (cumulative[level] > xp) return Math.Max(level, 1);
                level++;
            }
        }

        string LeagueKey(Account a)
        {
            int level = Level(a.XP);
            JObject league = Section("leagues").FirstOrDefault(l => level >= (int)l["minLevel"] && ((int)l["maxLevel"] < 0 || level <= (int)l["maxLevel"]));
            return league != null ? (string)league["key"] : null;
        }

        bool Available(Account a) { return a.Online && a.Game == null && a.InvitationStatus == 0; }

        // ---- JSON shapes of the client's classes ----

        public static JObject NewStatsGameType(int type)
        {
            return new JObject { ["class"] = M + "model.user.PlayerStatsGameType", ["numGames"] = 0L, ["numDraws"] = 0L, ["numQuits"] = 0L, ["numQuitsPreGame"] = 0L, ["type"] = type, ["numFinalPositions"] = new JArray() };
        }

        JObject StatsJson(Account a)
        {
            return new JObject { ["class"] = M + "model.user.PlayerStats", ["key"] = "PlayerStats." + a.Key, ["totalMoneyPrimaryWon"] = a.TotalPrimaryWon, ["totalMoneySecondaryWon"] = a.TotalSecondaryWon, ["stats1v1"] = a.Stats1v1.DeepClone(), ["stats1v3"] = a.Stats1v3.DeepClone() };
        }

        JObject BallJson(Account a)
        {
            return new JObject { ["class"] = M + "model.user.PlayerBall", ["currBallGraphicsKey"] = a.BallKey, ["maxPowerPCI"] = a.MaxPowerPCI, ["maxPowerPrecisionPCI"] = a.MaxPrecisionPCI };
        }

        // A UserDTO (or one of its subclasses, by cls) as seen by the viewer.
        JObject UserJson(Account a, Account viewer, string cls = "event.user.dto.UserDTO")
        {
            int[] vs = viewer != null && viewer.Versus.ContainsKey(a.Key) ? viewer.Versus[a.Key] : new int[2];
            string league = LeagueKey(a);
            return new JObject
            {
                ["class"] = M + cls, ["key"] = a.Key, ["golfUID"] = a.GolfUID, ["golfNickname"] = a.GolfNickname, ["imageURL"] = a.ImageURL,
                ["facebookId"] = a.FacebookID, ["currXP"] = a.XP, ["league"] = league, ["previousLeague"] = league,
                ["isSocialFriend"] = viewer != null && a.FacebookID != null && viewer.FacebookID != null && viewer.Friends.Contains(a.Key),
                ["hasInstalledApp"] = true, ["numVictoriesAgainst"] = vs[0], ["numDefeatsAgainst"] = vs[1],
                ["isConnected"] = a.Online, ["isAvailabeForMatch"] = Available(a), ["invitationStatus"] = a.InvitationStatus,
            };
        }

        JObject StatusJson(Account a)
        {
            return new JObject { ["class"] = M + "event.user.dto.UserStatusDTO", ["key"] = a.Key, ["isConnected"] = a.Online, ["isAvailabeForMatch"] = Available(a), ["invitationStatus"] = a.InvitationStatus };
        }

        JObject GamePlayerJson(GamePlayer p)
        {
            JObject o = UserJson(p.Acc, null, "model.game.GamePlayer");
            o["playerBall"] = BallJson(p.Acc);
            o["playerHasLeft"] = p.Left;
            o["playerHasDroppedConnection"] = p.Dropped;
            return o;
        }

        JObject PlayerJson(Account a)
        {
            JObject o = UserJson(a, null, "model.user.Player");
            o["playerBall"] = BallJson(a);
            o["nickname"] = a.GolfNickname;
            o["country"] = a.Country;
            o["language"] = a.Language;
            o["isRealUser"] = true;
            o["isTempUser"] = false;
            o["droppedConnectionGameKey"] = a.DroppedGameKey;
            o["lastDailyBonusTS"] = a.LastDailyBonusTS;
            o["lastHourlyBonusTS"] = a.LastHourlyBonusTS;
            o["moneyPrimary"] = a.MoneyPrimary;
            o["moneySecondary"] = a.MoneySecondary;
            o["purchasedInGameItems"] = new JArray(a.Purchased);
            o["purchasedPackItems"] = new JArray(a.Packs);
            return o;
        }

        JObject GameJson(Game g)
        {
            return new JObject
            {
                ["class"] = M + "model.game.Game", ["key"] = g.Key, ["type"] = g.Type, ["courseKey"] = g.CourseKey, ["levelNamesChosen"] = new JArray(g.Levels),
                ["tieBreakLevelNameChosen"] = g.TieBreak, ["players"] = new JArray(g.Players.Select(GamePlayerJson)), ["friendKey"] = g.FriendKey, ["stateType"] = g.State,
            };
        }

        JObject AchievementsJson(Account a)
        {
            JObject o = new JObject();
            foreach (KeyValuePair<int, JObject> kv in a.Achievements) o[kv.Key.ToString()] = kv.Value.DeepClone();
            return o;
        }

        JObject RankingJson(Account a, int ranking)
        {
            return new JObject
            {
                ["class"] = M + "event.ranking.dto.PlayerRankingDTO", ["golfNickname"] = a.GolfNickname, ["ranking"] = ranking, ["imageURL"] = a.ImageURL,
                ["primaryMoney"] = a.MoneyPrimary, ["lastWeekRankingEarningsType"] = 0, ["lastWeekRankingEarnings"] = 0, ["xp"] = a.XP, ["golfUID"] = a.GolfUID,
            };
        }
    }
}
