// Part of the stand-in for the game's server: the requests for the session, coins, store, lists,
// friends, chat and profile, each answered from the request and the state.
using System.Text.Json.Nodes;

namespace GameServer;

public sealed partial class ServerState
{
    /// <summary>Dispatches one request (called under the lock).</summary>
    void Handle(Conn c, string en, JsonObject d)
    {
        if (en == "LOGIN") { Login(c, d); return; }
        var u = c.UserId != null && Users.TryGetValue(c.UserId, out var x) ? x : null;
        if (u == null) return; // nothing but LOGIN is answered before a login
        switch (en)
        {
            case "LOGOUT": Unbind(c, true); break;
            case "BCT": SendTop(u.Id, "BCTR", CoinTimer(u)); break;
            case "BCTP": break;
            case "CB": CollectCoins(u); break;
            case "REFBAT":
                {
                    int inf = u.RefCoins;
                    if (inf > 0) { u.Coins += inf; u.RefCoins = 0; UpdateCoins(u); }
                    Send(u.Id, "REFBATR", O(("inf", inf)));
                    break;
                }
            case "CLAIM_BONUS":
                if (BonusClaimable(u)) { u.Rackets += DailyBonusRacket; u.LastBonus = DateTime.UtcNow.Date; }
                UpdateRackets(u);
                break;
            case "CTR": CoinsToRackets(u, d); break;
            case "TRACKREPO": TrackReport(u, d); break;
            case "BETLIST":
                Send(u.Id, "BETLISTR", O(("array", new JsonArray(100, 500, 1000, 2500, 5000, 10000))));
                break;
            case "CHECKCOINS":
                {
                    double bet = N(d["coins"]);
                    Send(u.Id, "CHECKCOINSR", O(("coins", u.Coins), ("betCoins", (long)bet), ("offline", (int)N(d["flag"])), ("flag", bet > u.Coins)));
                    break;
                }
            case "COINS_STORE": Send(u.Id, "COINS_STORER", StoreList(u, true)); break;
            case "RACKETS_STORE": Send(u.Id, "RACKETS_STORER", StoreList(u, false)); break;
            case "STORE_ORDER": StoreOrder(u, d); break;
            case "PR":
            case "FPR":
            case "AFPR":
                // A bet above the player's coins starts nothing: OFR tells him his coins and whether
                // even the lowest bet (100) is out of reach; a friend whose challenge he took is told.
                if (N(d["coins"], 100) <= u.Coins) { HandleMatch(u, en, d); break; }
                Send(u.Id, "OFR", O(("coins", u.Coins), ("table", u.Coins < 100)));
                if (en == "AFPR")
                {
                    var cid = S(d["rUserId"]);
                    challenges.RemoveAll(c => c.From == cid && c.To == u.Id);
                    Send(cid, "CFPRR", O(("cancel", true)));
                }
                break;

            case "BL": Send(u.Id, "BLR", BuddyList(u, u.Friends, true)); break;
            case "FFL": Send(u.Id, "FFLR", BuddyList(u, u.Friends.Where(f => Users.TryGetValue(f, out var fu) && fu.Ult == "fb"), true)); break;
            case "BOL": Send(u.Id, "BOLR", BuddyList(u, u.Blocked, false)); break;
            case "NL":
                Send(u.Id, "NLR", new JsonArray(u.Requests.Where(Users.ContainsKey).Select(id => (JsonNode)O(("_id", id), ("pp", PpOf(Users[id])), ("un", Users[id].Name))).ToArray()));
                break;
            case "BR": FriendRequest(u, S(d["rUserId"])); break;
            case "BA": AcceptFriend(u, S(d["rUserId"])); break;
            case "BRJ":
                u.Requests.Remove(S(d["rUserId"]));
                Send(u.Id, "BRJR");
                break;
            case "BRB": Block(u, S(d["rUserId"])); break;
            case "UB":
                u.Blocked.Remove(S(d["rUserId"]));
                Send(u.Id, "UBR");
                break;
            case "INBOX": Send(u.Id, "INBOXR", InboxList(u)); break;
            case "ID":
                {
                    var o = S(d["rUserId"]);
                    foreach (var m in Thread(u.Id, o)) m.HiddenFor.Add(u.Id);
                    Send(u.Id, "IDR");
                    break;
                }
            case "MESSAGE": OpenChat(u, S(d["rUserId"])); break;
            case "SM": SendChat(u, S(d["rUserId"]), Clean(S(d["msg"]), 2000)); break;
            case "RMC":
                MarkRead(u, S(d["rUserId"]));
                Send(u.Id, "IBCU", O(("inboxcount", InboxCount(u).ToString())));
                break;
            case "MESSAGE_ADMIN":
                u.AdminUnread = 0;
                Send(u.Id, "MESSAGE_ADMINR", new JsonArray(AdminMessages.Where(m => m.From == u.Id || m.To == u.Id).OrderByDescending(m => m.At)
                    .Select(m => (JsonNode)O(("to", m.To), ("msg", m.Text))).ToArray()));
                break;
            case "SM_ADMIN": AdminChat(u, Clean(S(d["msg"]), 2000)); break;
            case "INFO": Info(u, S(d["userId"])); break;
            case "GLOBAL": Leaderboard(u, "LBG", Users.Values, S(d["type"])); break;
            case "FRIENDS": Leaderboard(u, "LBF", Users.Values.Where(x => x.Id == u.Id || u.Friends.Contains(x.Id)), S(d["type"])); break;
            case "FEEDBACK":
                {
                    var kind = S(d["type"]);
                    Feedbacks.Add((u.Id, kind, Clean(S(d["message"]), 2000)));
                    if (!kind.Equals("REPORT", StringComparison.OrdinalIgnoreCase)) u.Feedback = true;
                    Send(u.Id, "FEEDBACKR", O(("flag", true)));
                    break;
                }
            case "AVATAR":
                Send(u.Id, "AVATARR", new JsonArray(Enumerable.Range(1, 8).Select(i => (JsonNode)O(("_id", "av" + i), ("AvatarImage", Img("avatar" + i + ".png")))).ToArray()));
                break;
            case "UPDATEAPROFILE":
                {
                    var un = Clean(S(d["un"]), 20);
                    if (un.Length > 0) u.Name = un;
                    var pp = Clean(S(d["pp"]), 500);
                    if (pp.Length > 0) u.Pp = pp;
                    Send(u.Id, "UPDATEAPROFILER");
                    break;
                }
            case "SEX":
                u.Sex = (int)N(d["sex"], u.Sex) == 0 ? 0 : 1;
                Send(u.Id, "SEXR", O(("sex", u.Sex)));
                break;
            case "HT":
                u.Ht = (int)N(d["type"], u.Ht) == 0 ? 0 : 1;
                Send(u.Id, "HTR", O(("type", u.Ht)));
                break;
            case "NOTIFICATION":
                u.PushFlag = B(d["flag"], !u.PushFlag);
                Send(u.Id, "NOTIFICATIONR");
                break;
            default:
                HandleMatch(u, en, d);
                break;
        }
    }

    // ---------------------------------------------------------------- login

    void Login(Conn c, JsonObject d)
    {
        bool fb = S(d["ult"]).Trim().Equals("fb", StringComparison.OrdinalIgnoreCase);
        string did = Clean(S(d["did"]), 200), fid = Clean(S(d["fid"]), 100);
        User u = null;
        if (fb && fid != "") u = Users.Values.FirstOrDefault(x => x.Ult == "fb" && x.FbId == fid);
        else if (!fb && did != "") u = Users.Values.FirstOrDefault(x => x.Ult == "guest" && x.DeviceId == did);
        if (u == null)
        {
            u = NewUser(fb ? "fb" : "guest");
            if (fb)
            {
                u.FbId = fid;
                var fname = Clean(S(d["fname"]), 20);
                u.Name = fname.Length > 0 ? fname : "Player" + u.Id.Substring(1);
            }
        }
        u.DeviceId = did; u.Dvc = Clean(S(d["dvc"])); u.Os = Clean(S(d["os"])); u.Det = Clean(S(d["det"]));
        u.Ver = Clean(S(d["ver"])); u.DToken = Clean(S(d["dtoken"])); u.Per = Clean(S(d["per"])); u.At = Clean(S(d["at"]), 500);

        if (c.UserId != null && c.UserId != u.Id) Unbind(c, true);
        if (Online.TryGetValue(u.Id, out var old) && old != c)
        {
            old.Send(Frame(O(("en", "AnotherLogin"), ("data", new JsonObject()))));
            old.UserId = null;
        }
        c.UserId = u.Id;
        Online[u.Id] = c;

        var m = RejoinableMatch(u.Id);
        Send(u.Id, "user_data", O(
            ("ult", u.Ult), ("id", u.Id), ("un", u.Name), ("pp", PpOf(u)),
            ("friend", u.Friends.Count.ToString()),
            ("rfl", "https://play.google.com/store/apps/details?id=com.example.tennis&referrer=" + u.Id),
            ("noticount", u.Requests.Count.ToString()), ("inboxcount", InboxCount(u).ToString()),
            ("coins", u.Coins), ("rackets", u.Rackets), ("sex", u.Sex), ("ht", u.Ht),
            ("dailybonus", BonusClaimable(u)), ("rateus", 0), ("admincount", u.AdminUnread),
            ("feedback", u.Feedback), ("rejoin", m != null), ("pushflag", u.PushFlag)));
        Send(u.Id, "config", Config());
        if (m != null) Rejoin(u, m);
    }

    JsonObject Config()
    {
        int mmn = Remaining(MmnEnd);
        string baseUrl = $"http://127.0.0.1:{Host?.HttpPort ?? Settings.HttpPort}/";
        return O(("MAINTAINANCE_MODE", mmn > 0), ("MAINTAINANCE_DATA", O(("RemoveAfter", mmn))),
            ("S3_URL", baseUrl + "images/"),
            ("COINS_COLLECTTIMER", CoinsCollectTimer), ("TIME_INTERVAL_COINS", TimeIntervalCoins), ("COINS_COLLECTCOUNT", CoinsCollectCount),
            ("REF_COINS", RefCoins), ("DAILY_BONUS_RACKET", DailyBonusRacket), ("ADD_POSSIBILITY", 0),
            ("RATEME_ANDROID", "https://play.google.com/store/apps/details?id=com.example.tennis"),
            ("RATEME_IOS", "https://apps.apple.com/app/id1000000000"),
            ("MOREAPP_ANDROID", baseUrl + "moregames?det=android"), ("MOREAPP_IOS", baseUrl + "moregames?det=ios"),
            ("TOURNAMENT_PLAY", true), ("ONE_RACKTE_COST", OneRacketCost));
    }

    internal static int Remaining(DateTime end) => end <= DateTime.UtcNow ? 0 : (int)Math.Ceiling((end - DateTime.UtcNow).TotalSeconds);

    // ---------------------------------------------------------------- coins and rackets

    static bool BonusClaimable(User u) => u.LastBonus == null || u.LastBonus.Value < DateTime.UtcNow.Date;

    void UpdateCoins(User u) { if (!u.IsRobot) Send(u.Id, "update_coins", O(("coins", u.Coins))); }
    void UpdateRackets(User u) { if (!u.IsRobot) Send(u.Id, "update_rackets", O(("rackets", u.Rackets))); }

    /// <summary>Coins accrue TIME_INTERVAL_COINS per COINS_COLLECTTIMER minutes since the last collect, up to COINS_COLLECTCOUNT intervals.</summary>
    (int Coins, int Interval, int Elapsed) Collectable(User u)
    {
        int interval = CoinsCollectTimer * 60;
        double secs = Math.Max(0, (DateTime.UtcNow - u.LastCollect).TotalSeconds);
        int n = (int)(secs / interval);
        int coins = Math.Min(n, CoinsCollectCount) * TimeIntervalCoins;
        return (coins, interval, n >= CoinsCollectCount ? 0 : (int)(secs % interval));
    }

    JsonObject CoinTimer(User u)
    {
        var (coins, interval, elapsed) = Collectable(u);
        return O(("coinsCount", coins), ("timer", interval), ("ctime", elapsed));
    }

    void CollectCoins(User u)
    {
        var (coins, _, elapsed) = Collectable(u);
        u.Coins += coins;
        // The part of the running interval is kept, so the client's countdown goes on.
        u.LastCollect = DateTime.UtcNow.AddSeconds(-elapsed);
        SendTop(u.Id, "CBR", O(("userId", u.Id), ("coinsCount", u.Coins)));
        UpdateCoins(u);
    }

    void CoinsToRackets(User u, JsonObject d)
    {
        long coins = (long)N(d["coins"]);
        long rackets = coins / OneRacketCost;
        if (rackets < 1 || rackets * OneRacketCost > u.Coins)
        {
            // Not enough coins: nothing is converted; the header is brought up to date.
            UpdateCoins(u);
            UpdateRackets(u);
            return;
        }
        u.Coins -= rackets * OneRacketCost;
        u.Rackets += rackets;
        Send(u.Id, "CTRR");
        UpdateCoins(u);
        UpdateRackets(u);
    }

    void TrackReport(User u, JsonObject d)
    {
        TrackReports.Add((u.Id, d.ToJsonString(JsonOut)));
        // The end report of a practice match moves the bet.
        if ((int)N(d["end"]) != 1) return;
        var res = S(d["res"]).Trim();
        long bet = (long)N(d["coins"]);
        if (bet <= 0) return;
        if (res.EndsWith("win")) u.Coins += bet;
        else if (res.EndsWith("lose")) u.Coins = Math.Max(0, u.Coins - bet);
        else return;
        UpdateCoins(u);
    }

    static readonly (string Id, long Amount, string Price)[] CoinPacks = { ("cp1", 5000, "0.99"), ("cp2", 30000, "4.99"), ("cp3", 75000, "9.99"), ("cp4", 200000, "19.99") };
    static readonly (string Id, long Amount, string Price)[] RacketPacks = { ("rp0", 1, "0"), ("rp1", 5, "0.99"), ("rp2", 15, "2.99"), ("rp3", 40, "4.99"), ("rp4", 100, "9.99") };

    JsonArray StoreList(User u, bool coins)
    {
        var packs = coins ? CoinPacks : RacketPacks.Where(p => p.Price != "0" || BonusClaimable(u)).ToArray();
        return new JsonArray(packs.Select(p => (JsonNode)O(("_id", p.Id), (coins ? "coins" : "rackets", p.Amount), ("Price", p.Price))).ToArray());
    }

    void StoreOrder(User u, JsonObject d)
    {
        var id = S(d["id"]);
        var cp = CoinPacks.FirstOrDefault(p => p.Id == id);
        var rp = RacketPacks.FirstOrDefault(p => p.Id == id);
        if (cp.Id != null)
        {
            u.Coins += cp.Amount;
            Send(u.Id, "orderResp", O(("msg", "success"), ("coins", cp.Amount)));
            UpdateCoins(u);
        }
        else if (rp.Id != null && (rp.Price != "0" || BonusClaimable(u)))
        {
            if (rp.Price == "0") u.LastBonus = DateTime.UtcNow.Date;
            u.Rackets += rp.Amount;
            Send(u.Id, "orderResp", O(("msg", "success"), ("rackets", rp.Amount)));
            UpdateRackets(u);
        }
        else Send(u.Id, "orderResp", O(("msg", "failed"), ("rackets", 0)));
    }

    // ---------------------------------------------------------------- friends

    JsonArray BuddyList(User me, IEnumerable<string> ids, bool withOnline)
    {
        var arr = new JsonArray();
        foreach (var id in ids.ToList())
        {
            var b = Who(id);
            if (b == null) continue;
            var row = O(("_id", b.Id), ("pp", PpOf(b)), ("un", b.Name), ("result", O(("win", b.Win), ("nmp", b.Nmp))));
            if (withOnline) row["online"] = Online.ContainsKey(b.Id);
            arr.Add(row);
        }
        return arr;
    }

    void FriendCount(User u) => Send(u.Id, "FCR", O(("friend", u.Friends.Count.ToString())));

    void FriendRequest(User u, string tid)
    {
        if (!Users.TryGetValue(tid, out var t) || t.Id == u.Id) return;
        if (u.Friends.Contains(tid) || t.Blocked.Contains(u.Id) || u.Blocked.Contains(tid)) return;
        if (u.Requests.Contains(tid)) { AcceptFriend(u, tid); return; } // both asked: they are friends
        if (!t.Requests.Contains(u.Id)) t.Requests.Add(u.Id);
        Send(t.Id, "BRR");
    }

    void AcceptFriend(User u, string rid)
    {
        u.Requests.Remove(rid);
        if (Users.TryGetValue(rid, out var r) && !u.Blocked.Contains(rid) && !r.Blocked.Contains(u.Id))
        {
            u.Friends.Add(rid);
            r.Friends.Add(u.Id);
            r.Requests.Remove(u.Id);
            FriendCount(r);
        }
        Send(u.Id, "BAR");
        FriendCount(u);
    }

    void Block(User u, string tid)
    {
        if (string.IsNullOrEmpty(tid) || tid == u.Id) { Send(u.Id, "BRBR"); return; }
        u.Blocked.Add(tid);
        u.Requests.Remove(tid);
        bool wasFriend = u.Friends.Remove(tid);
        if (Users.TryGetValue(tid, out var t))
        {
            t.Requests.Remove(u.Id);
            if (t.Friends.Remove(u.Id)) FriendCount(t);
        }
        Send(u.Id, "BRBR");
        if (wasFriend) FriendCount(u);
    }

    void Info(User u, string id)
    {
        var t = string.IsNullOrEmpty(id) ? u : Who(id);
        if (t == null) return;
        bool me = t.Id == u.Id, human = !t.IsRobot;
        bool blocked = u.Blocked.Contains(t.Id) || t.Blocked.Contains(u.Id);
        bool asked = t.Requests.Contains(u.Id) || u.Requests.Contains(t.Id);
        Send(u.Id, "INFOR", O(("pp", PpOf(t)), ("un", t.Name), ("nmp", t.Nmp.ToString()), ("win", t.Win.ToString()), ("tsp", t.Tsp.ToString()),
            ("winset", t.WinSet.ToString()), ("df", t.Df.ToString()), ("na", t.Na.ToString()), ("aces", t.Aces.ToString()),
            ("AF", !me && human && !blocked && !asked && !u.Friends.Contains(t.Id)), ("ME", !me && human && !blocked),
            ("BL", !me && human && !u.Blocked.Contains(t.Id)), ("RE", !me && human)));
    }

    void Leaderboard(User u, string en, IEnumerable<User> who, string type)
    {
        bool weekly = type.Trim().Equals("WEEKLY", StringComparison.OrdinalIgnoreCase);
        Func<User, int> score = weekly ? x => x.WeeklyWin : x => x.Win;
        var ranked = who.OrderByDescending(score).ThenByDescending(x => x.Nmp).ThenBy(x => x.Id, StringComparer.Ordinal).ToList();
        int pos = ranked.FindIndex(x => x.Id == u.Id) + 1;
        var rows = new JsonArray(ranked.Take(50).Select(x => (JsonNode)O(("_id", x.Id), ("pp", PpOf(x)), ("un", x.Name),
            ("result", O(("nmp", x.Nmp), ("win", score(x)))),
            ("Message", x.Id != u.Id && !u.Blocked.Contains(x.Id) && !x.Blocked.Contains(u.Id)))).ToArray());
        SendTop(u.Id, en, O(("type", weekly ? "WEEKLY" : "ALLTIME"), ("UserData", O(("position", pos))), ("data", rows)));
    }

    // ---------------------------------------------------------------- inbox and chat

    IEnumerable<ChatMsg> Thread(string a, string b) =>
        Messages.Where(m => (m.From == a && m.To == b) || (m.From == b && m.To == a));

    int InboxCount(User u) => Messages.Count(m => m.To == u.Id && !m.Read && !m.HiddenFor.Contains(u.Id));

    JsonArray InboxList(User u)
    {
        var arr = new JsonArray();
        var threads = Messages.Where(m => (m.From == u.Id || m.To == u.Id) && !m.HiddenFor.Contains(u.Id))
            .GroupBy(m => m.From == u.Id ? m.To : m.From).OrderByDescending(g => g.Max(m => m.At));
        foreach (var g in threads)
        {
            var o = Who(g.Key);
            if (o == null) continue;
            bool unread = g.Any(m => m.To == u.Id && !m.Read);
            arr.Add(O(("_id", o.Id), ("pp", PpOf(o)), ("un", o.Name), ("flag", unread ? "0" : "1")));
        }
        return arr;
    }

    void MarkRead(User u, string other)
    {
        foreach (var m in Messages) if (m.To == u.Id && m.From == other) m.Read = true;
    }

    void OpenChat(User u, string oid)
    {
        var o = Who(oid);
        if (o == null) return;
        int before = InboxCount(u);
        MarkRead(u, oid);
        var msgs = Thread(u.Id, oid).Where(m => !m.HiddenFor.Contains(u.Id)).OrderByDescending(m => m.At);
        SendTop(u.Id, "MESSAGER", O(("oppdata", O(("_id", o.Id), ("un", o.Name), ("pp", PpOf(o)))),
            ("data", new JsonArray(msgs.Select(m => (JsonNode)O(("to", m.To), ("msg", m.Text))).ToArray()))));
        if (InboxCount(u) != before) Send(u.Id, "IBCU", O(("inboxcount", InboxCount(u).ToString())));
    }

    void SendChat(User u, string tid, string msg)
    {
        if (msg.Length == 0 || !Users.TryGetValue(tid, out var t)) return;
        bool blocked = u.Blocked.Contains(tid) || t.Blocked.Contains(u.Id);
        var m = new ChatMsg { From = u.Id, To = tid, Text = msg, At = DateTime.UtcNow };
        if (blocked) m.HiddenFor.Add(tid); // a blocked player never sees it
        Messages.Add(m);
        SendTop(u.Id, "SMR", O(("sender", u.Id), ("type", "sender"), ("data", msg)));
        if (blocked) return;
        SendTop(tid, "SMR", O(("sender", u.Id), ("type", "receiver"), ("data", msg)));
        Send(tid, "IBC");
    }

    void AdminChat(User u, string msg)
    {
        if (msg.Length == 0) return;
        AdminMessages.Add(new ChatMsg { From = u.Id, To = "admin", Text = msg, At = DateTime.UtcNow });
        SendTop(u.Id, "SM_ADMINR", O(("sender", u.Id), ("type", "sender"), ("data", msg)));
        var uid = u.Id;
        After(1.5, () =>
        {
            var reply = Uri.EscapeDataString("Thanks for writing to us. The support team will answer you soon.");
            AdminMessages.Add(new ChatMsg { From = "admin", To = uid, Text = reply, At = DateTime.UtcNow });
            if (Users.TryGetValue(uid, out var uu)) uu.AdminUnread++;
            SendTop(uid, "SM_ADMINR", O(("sender", "admin"), ("type", "receiver"), ("data", reply)));
        });
    }
}
