// Part of the stand-in for the game's server: matchmaking, challenges, the toss, the live match
// relay with its score and shot clock, rematch, rejoin and the 8-player tournament.
using System.Text.Json.Nodes;

namespace GameServer;

/// <summary>A live match between two players (P[1] may be a robot the client plays).</summary>
public sealed class Match
{
    public string[] P = new string[2];
    public bool Robot, Rematched;
    public int Type = 1;
    public long Bet;
    public Tourney T;
    public string Phase = "toss"; // toss, play, ending, over
    public string Caller, TossWinner, Server;
    public int[] Games = new int[2], Pts = new int[2];
    public int PtsInGame, Chances, ClockGen, Gen, Pair, Serve;
    public bool ServeSeen, FaultCalled;
    public DateTime LastPointAt = DateTime.MinValue;
    public int[] Aces = new int[2], Df = new int[2], Na = new int[2], Tp = new int[2];
    public readonly Dictionary<string, DateTime> Gone = new();
    public readonly HashSet<string> Rematch = new(), Left = new();
    public int Idx(string id) => P[0] == id ? 0 : 1;
    public string Other(string id) => P[0] == id ? P[1] : P[0];
    public IEnumerable<string> Humans => P.Where(p => !ServerState.IsBot(p));
}

/// <summary>An 8-player knock-out: round 1 slots A1..D2, round 2 A..D, final A and C.</summary>
public sealed class Tourney
{
    public int Round; // 0 while players join
    public string[] R1 = new string[8], R2 = new string[4], R3 = new string[2];
    public string Champion;
    public DateTime FillAt, RoundEnd;
    public readonly HashSet<string> Out = new();
    public readonly List<Match> Matches = new();
    public string[] Of(int round) => round == 1 ? R1 : round == 2 ? R2 : R3;
    public string[] Next(int round) => round == 1 ? R2 : round == 2 ? R3 : null;
    public IEnumerable<string> Humans => R1.Where(p => p != null && !ServerState.IsBot(p));
}

public sealed partial class ServerState
{
    sealed class Wait { public string Id; public int Type; public long Coins; }
    readonly List<Wait> waiting = new();
    readonly List<(string From, string To, string Type, string Coins)> challenges = new();
    internal readonly Dictionary<string, Match> MatchOf = new();
    /// <summary>Seconds a player may take to call the toss or to choose serve or pass before it is done for him.</summary>
    public double TossWait = 30;
    /// <summary>Seconds from a round's bracket to its matches (the clients count 3-2-1-GO); a round's end waits 2 more.</summary>
    public double RoundPause = 4;
    /// <summary>Seconds the receiving game's call of a serve fault waits for the server's game to call it too.</summary>
    public double FaultWait = 1.5;
    readonly List<Tourney> tourneys = new();

    public Match CurrentMatch(string userId) { lock (Sync) return userId != null && MatchOf.TryGetValue(userId, out var m) ? m : null; }

    Match Active(string id) => MatchOf.TryGetValue(id, out var m) && m.Phase != "over" ? m : null;
    Match Playing(string id) => MatchOf.TryGetValue(id, out var m) && (m.Phase == "play" || m.Phase == "ending") ? m : null;
    Match RejoinableMatch(string id) => MatchOf.TryGetValue(id, out var m) && m.Phase == "play" ? m : null;
    bool Busy(string id) => Active(id) != null || waiting.Any(w => w.Id == id) || InTourney(id) != null;
    Tourney InTourney(string id) => tourneys.FirstOrDefault(t => t.Champion == null && t.R1.Contains(id) && !t.Out.Contains(id));

    static int SetsOf(JsonNode n) { int t = (int)N(n, 1); return t >= 5 ? 5 : t >= 3 ? 3 : 1; }

    void HandleMatch(User u, string en, JsonObject d)
    {
        switch (en)
        {
            case "PR": PlayRequest(u, SetsOf(d["type"]), (long)N(d["coins"])); break;
            case "HSFC":
                Send(u.Id, "OFL", O(("list", new JsonArray(u.Friends.Where(f => Online.ContainsKey(f) && !Busy(f) && Users.ContainsKey(f))
                    .Select(f => (JsonNode)O(("un", Users[f].Name), ("id", f), ("pp", PpOf(Users[f])))).ToArray()))));
                break;
            case "FR": Send(u.Id, "FRR"); break;
            case "FPR": Challenge(u, S(d["rUserId"]), SetsOf(d["type"]).ToString(), ((long)N(d["coins"], 100)).ToString()); break;
            case "AFPR": AcceptChallenge(u, S(d["rUserId"]), SetsOf(d["type"]), (long)N(d["coins"], 100)); break;
            case "CFPR":
                {
                    var cid = S(d["rUserId"]);
                    challenges.RemoveAll(c => c.From == cid && c.To == u.Id);
                    Send(cid, "CFPRR", O(("cancel", true)));
                    break;
                }
            case "TSP":
                {
                    var m = Active(u.Id);
                    if (m != null && m.Phase == "toss" && m.Caller == u.Id) Toss(m, S(d["select"]));
                    break;
                }
            case "FINALTABLE":
                {
                    var m = Active(u.Id);
                    if (m != null && m.Phase == "toss" && m.TossWinner == u.Id) ChooseService(m, u.Id, S(d["select"]) == "pass" ? "pass" : "service");
                    break;
                }
            case "CLR": Relay(u, "CLR", d); break;
            case "FT": Relay(u, "FT", d); break;
            case "FAULT": Relay(u, "FAULT", d); break;
            case "SLR": Relay(u, "SLR", d); break;
            case "REMATCH": RematchRequest(u); break;
            case "HOME":
            case "PRC": Leave(u); break;
            case "TPR": JoinTourney(u); break;
        }
    }

    // ---------------------------------------------------------------- matchmaking

    void PlayRequest(User u, int type, long coins)
    {
        waiting.RemoveAll(w => w.Id == u.Id);
        ReleaseOver(u.Id);
        if (Active(u.Id) is Match stale && stale.Phase == "toss") CancelToss(stale, u.Id);
        if (Active(u.Id) != null) return;
        Send(u.Id, "PRR");
        var other = waiting.FirstOrDefault(w => w.Type == type && w.Coins == coins && Online.ContainsKey(w.Id)
            && !Users[w.Id].Blocked.Contains(u.Id) && !u.Blocked.Contains(w.Id));
        if (other != null)
        {
            waiting.Remove(other);
            NewMatch(other.Id, u.Id, type, coins, true);
            return;
        }
        var me = new Wait { Id = u.Id, Type = type, Coins = coins };
        waiting.Add(me);
        After(Settings.RobotWaitSeconds, () =>
        {
            if (!waiting.Remove(me) || !Online.ContainsKey(me.Id)) return;
            NewMatch(me.Id, PickBot(), type, coins, true);
        });
    }

    string PickBot(IEnumerable<string> taken = null)
    {
        var free = Bots.Keys.Where(b => taken == null || !taken.Contains(b)).ToList();
        return free[NextRandom(free.Count)];
    }

    void ReleaseOver(string id)
    {
        if (MatchOf.TryGetValue(id, out var m) && m.Phase == "over")
        {
            MatchOf.Remove(id);
            m.Left.Add(id);
            var o = m.Other(id);
            if (!IsBot(o) && MatchOf.TryGetValue(o, out var om) && om == m) Send(o, "REMATCHC");
        }
    }

    Match NewMatch(string a, string b, int type, long bet, bool sendPd, Tourney t = null)
    {
        var m = new Match { P = new[] { a, b }, Type = type, Bet = bet, T = t, Robot = IsBot(a) || IsBot(b) };
        foreach (var h in m.Humans) { waiting.RemoveAll(w => w.Id == h); MatchOf[h] = m; }
        challenges.RemoveAll(c => m.P.Contains(c.From) || m.P.Contains(c.To));
        if (sendPd)
            foreach (var h in m.Humans)
            {
                var o = Who(m.Other(h));
                Send(h, "PD", O(("compInfo", O(("pp", PpOf(o)), ("un", o.Name), ("_id", o.Id)))));
            }
        if (t != null) { m.Server = m.P[NextRandom(2)]; StartPlay(m); return m; }
        var humans = m.Humans.ToList();
        m.Caller = humans[NextRandom(humans.Count)];
        int gen = m.Gen;
        After(1, () =>
        {
            if (m.Gen != gen || m.Phase != "toss") return;
            foreach (var h in m.Humans) Send(h, "TSR", O(("flag", "1"), ("ID", m.Caller), ("rUserId", m.Other(m.Caller))));
            After(TossWait, () => { if (m.Gen == gen && m.Phase == "toss" && m.TossWinner == null) Toss(m, NextRandom(2) == 0 ? "head" : "tail"); });
        });
        return m;
    }

    // ---------------------------------------------------------------- friend challenges

    void Challenge(User u, string tid, string type, string coins)
    {
        waiting.RemoveAll(w => w.Id == u.Id);
        ReleaseOver(u.Id);
        var t = Who(tid);
        if (t == null) return;
        bool reachable = !t.IsRobot && Online.ContainsKey(tid) && !t.Blocked.Contains(u.Id) && !u.Blocked.Contains(tid);
        if (!reachable || Busy(tid))
        {
            Send(u.Id, "BFRR", O(("ID", tid), ("un", t.Name)));
            // A friend in a match still sees the challenge, as an alert over the match.
            if (!reachable || Active(tid) == null) return;
        }
        else
        {
            challenges.RemoveAll(c => c.From == u.Id && c.To == tid);
            challenges.Add((u.Id, tid, type, coins));
        }
        Send(tid, "FPRR", O(("comp", O(("_id", u.Id), ("un", u.Name), ("pp", PpOf(u)))), ("type", type), ("coins", coins)));
    }

    void AcceptChallenge(User u, string cid, int type, long coins)
    {
        var ch = challenges.FirstOrDefault(c => c.From == cid && c.To == u.Id);
        if (ch.From != null) { type = SetsOf(ch.Type); coins = (long)N(ch.Coins, coins); }
        challenges.RemoveAll(c => c.From == cid && c.To == u.Id);
        ReleaseOver(u.Id);
        // Accepted from the alert over a running match: the player has left that match.
        if (Playing(u.Id) is Match left) { if (left.T != null) left.T.Out.Add(u.Id); EndMatch(left, left.Other(u.Id), "2", u.Id); }
        if (!Users.ContainsKey(cid) || !Online.ContainsKey(cid) || Active(cid) != null || InTourney(cid) != null || Active(u.Id) != null)
        {
            Send(u.Id, "CFPRR", O(("cancel", true)));
            return;
        }
        waiting.RemoveAll(w => w.Id == cid || w.Id == u.Id);
        ReleaseOver(cid);
        NewMatch(cid, u.Id, type, coins, true);
    }

    // ---------------------------------------------------------------- toss

    /// <summary>The caller's pick against a random coin; a player who waits too long gets a pick made for him.</summary>
    void Toss(Match m, string select)
    {
        if (m.TossWinner != null) return;
        string coin = NextRandom(2) == 0 ? "head" : "tail";
        m.TossWinner = coin == select.Trim() ? m.Caller : m.Other(m.Caller);
        // Each client reads flag "1" with its own id in ID as "I won the toss".
        foreach (var h in m.Humans)
            Send(h, "TSPR", O(("flag", h == m.TossWinner ? "1" : "0"), ("ID", m.TossWinner), ("rUserId", m.Other(h))));
        int gen = m.Gen;
        After(IsBot(m.TossWinner) ? 5 : TossWait, () =>
        {
            if (m.Gen == gen && m.Phase == "toss") ChooseService(m, m.TossWinner, IsBot(m.TossWinner) && NextRandom(2) == 0 ? "pass" : "service");
        });
    }

    void ChooseService(Match m, string chooser, string select)
    {
        m.Server = select == "service" ? chooser : m.Other(chooser);
        m.Gen++;
        foreach (var h in m.Humans) Send(h, "FINALTABLER", O(("ID", chooser), ("select", select)));
        int gen = m.Gen;
        After(1.5, () => { if (m.Gen == gen && m.Phase == "toss") StartPlay(m); });
    }

    JsonObject Detail(string id)
    {
        var p = Who(id);
        return O(("id", p.Id), ("un", p.Name), ("sex", p.Sex), ("ht", p.Ht), ("pp", PpOf(p)), ("cc", CcOf(p)), ("wp", Wp(p)),
            ("nmp", p.Nmp.ToString()), ("win", p.Win.ToString()), ("aces", p.Aces.ToString()), ("df", p.Df.ToString()), ("na", p.Na.ToString()));
    }

    void StartPlay(Match m)
    {
        m.Phase = "play";
        m.Gen++;
        m.Games = new int[2]; m.Pts = new int[2]; m.PtsInGame = 0; m.Chances = 0; m.ServeSeen = false;
        foreach (var h in m.Humans)
        {
            Send(h, "GCR", O(("tournament", m.T != null), ("is_robot", m.Robot), ("side", m.Server), ("service", m.Server),
                ("userDetail", Detail(h)), ("compUserDetail", Detail(m.Other(h)))));
            if (!Online.ContainsKey(h)) MarkGone(m, h);
        }
        // Against a robot the client announces nothing before the first serve, so the clock is started here.
        if (m.Robot && !IsBot(m.Server))
        {
            int gen = m.Gen;
            foreach (var delay in new[] { 5.0, 8.0 })
                After(delay, () => { if (m.Gen == gen && m.Phase == "play" && !m.ServeSeen && m.Games.Sum() == 0 && m.PtsInGame == 0) StartClock(m); });
        }
    }

    // ---------------------------------------------------------------- the live match

    void SendBoth(Match m, string en, JsonObject top)
    {
        foreach (var h in m.Humans) SendTop(h, en, top);
    }

    void Relay(User u, string en, JsonObject d)
    {
        var m = Playing(u.Id);
        if (m == null) return;
        var top = (JsonObject)d.DeepClone();
        if (!top.ContainsKey("UID")) top["UID"] = u.Id;
        if (!top.ContainsKey("OID")) top["OID"] = m.Other(u.Id);
        switch (en)
        {
            case "CLR":
                // A shot of a serve already settled is stale.
                if (top.ContainsKey("hit") && !top.ContainsKey("FS") && !m.Robot && !m.ServeSeen) { Stale(m, u.Id, false); return; }
                SendBoth(m, "CLR", top);
                // The server of the point has placed the players: his shot clock starts.
                if (top.ContainsKey("up") && m.Phase == "play" && !m.ServeSeen)
                {
                    int gen = m.Gen;
                    After(1, () => { if (m.Gen == gen && m.Phase == "play" && !m.ServeSeen) StartClock(m); });
                }
                break;
            case "FT":
                m.ServeSeen = true;
                m.FaultCalled = false;
                m.Serve++;
                m.Chances = 0;
                StopClock(m);
                SendBoth(m, "TIME_STOP", new JsonObject());
                SendBoth(m, "FTR", top);
                break;
            case "FAULT":
                if (!m.Robot && u.Id != m.Server && m.ServeSeen)
                {
                    // The receiving game's call waits for the server's game: not called there in a moment, the serve
                    // was in for it and it waits for a return, so the unreturned serve is the server's point.
                    int serve = m.Serve;
                    After(FaultWait, () => { if (m.Serve == serve && m.Phase == "play" && m.ServeSeen) Point(m, m.Server, "ACE", false); });
                    return;
                }
                if (!FreshPointEnd(m)) { Stale(m, u.Id, true); return; }
                StopClock(m);
                m.ServeSeen = false;
                m.FaultCalled = !m.Robot;
                SendBoth(m, "FAULTR", top);
                break;
            case "SLR":
                {
                    if (!FreshPointEnd(m)) { Stale(m, u.Id, false); return; }
                    var winner = S(d["UID"]);
                    if (!m.P.Contains(winner)) winner = u.Id;
                    var d1 = d["data1"] as JsonObject;
                    Point(m, winner, Clean(S(d1?["text"]), 40), B(d1?["net"]));
                    break;
                }
        }
    }

    /// <summary>
    /// Each game judges the ball on its own, so near a line two calls of one serve can differ: the first report after
    /// its FT settles it (the receiving game's fault call waits for the server's game), a later one is dropped.
    /// </summary>
    bool FreshPointEnd(Match m)
    {
        if (m.Phase != "play") return false;
        bool fresh = m.ServeSeen || m.Robot && (DateTime.UtcNow - m.LastPointAt).TotalSeconds > 2;
        if (!fresh) return false;
        m.ServeSeen = false;
        m.LastPointAt = DateTime.UtcNow;
        return true;
    }

    /// <summary>A receiving game that played on after the server's game called a fault is brought to that call: SLRR with the score as it stands.</summary>
    void Stale(Match m, string from, bool agrees)
    {
        if (!m.FaultCalled || from == m.Server) return;
        m.FaultCalled = false;
        if (!agrees) SendTop(from, "SLRR", Score(m, m.Server, false, "FAULT", false));
    }

    /// <summary>Tennis counting: 0, 15, 30, 40, game (AD shown as 50; deuce back to 40-40); a "set" is one game.</summary>
    void Point(Match m, string winner, string text, bool net)
    {
        StopClock(m);
        m.ServeSeen = false;
        m.Chances = 0;
        m.LastPointAt = DateTime.UtcNow;
        int w = m.Idx(winner), l = 1 - w;
        m.Tp[w]++;
        if (text == "ACE") m.Aces[w]++;
        if (text == "DOUBLE FAULT") m.Df[l]++;
        if (net) m.Na[l]++;
        int pw = m.Pts[w], pl = m.Pts[l];
        bool game = false;
        if (pw == 50 || (pw == 40 && pl < 40)) game = true;
        else if (pw == 40 && pl == 50) m.Pts[l] = 40;
        else if (pw == 40 && pl == 40) m.Pts[w] = 50;
        else m.Pts[w] = pw == 0 ? 15 : pw == 15 ? 30 : 40;
        m.PtsInGame++;
        if (game)
        {
            m.Games[w]++;
            m.Pts = new int[2];
            m.PtsInGame = 0;
            m.Server = m.Other(m.Server);
        }
        bool over = m.Games[w] >= m.Type / 2 + 1;
        SendBoth(m, "SLRR", Score(m, winner, game, text == "" ? "POINT" : text, net));
        if (over)
        {
            m.Phase = "ending";
            int gen = ++m.Gen;
            After(2.5, () => { if (m.Gen == gen && m.Phase == "ending") EndMatch(m, winner, "3"); });
        }
    }

    JsonObject Score(Match m, string id, bool serviceChange, string text, bool net)
    {
        int w = m.Idx(id), l = 1 - w;
        return O(("ID", id), ("user_1_win", m.Games[w]), ("u_score", m.Pts[w]), ("user_2_win", m.Games[l]), ("o_score", m.Pts[l]),
            ("service", m.Server), ("side", m.PtsInGame % 2 == 0 ? m.Server : m.Other(m.Server)), ("tr", m.Type),
            ("service_flag", serviceChange), ("data1", O(("text", text), ("net", net))));
    }

    void StartClock(Match m)
    {
        if (m.Phase != "play" || IsBot(m.Server) || m.Gone.Count > 0) return;
        int g = ++m.ClockGen;
        SendBoth(m, "TIME_START", O(("UID", m.Server), ("st", ShotSeconds)));
        After(ShotSeconds + 1, () =>
        {
            if (m.ClockGen != g || m.Phase != "play" || m.ServeSeen) return;
            SendBoth(m, "TIME_OUT", new JsonObject());
            m.ClockGen++;
            if (++m.Chances >= 3) { EndMatch(m, m.Other(m.Server), "1"); return; }
            int gen = m.Gen, pts = m.PtsInGame;
            After(2, () => { if (m.Gen == gen && m.Phase == "play" && !m.ServeSeen && m.PtsInGame == pts) StartClock(m); });
        });
    }

    static void StopClock(Match m) => m.ClockGen++;

    /// <summary>Ends the match: stats, coins, HTHR to each player still there, and the tournament's next step.</summary>
    void EndMatch(Match m, string winner, string reason, string leaver = null)
    {
        if (m.Phase == "over") return;
        m.Phase = "over";
        m.Gen++;
        StopClock(m);
        string loser = m.Other(winner);
        for (int i = 0; i < 2; i++)
        {
            var p = Who(m.P[i]);
            if (p == null || p.IsRobot) continue;
            p.Nmp++; p.Tsp += m.Games.Sum(); p.WinSet += m.Games[i]; p.Aces += m.Aces[i]; p.Df += m.Df[i]; p.Na += m.Na[i];
            if (p.Id == winner) { p.Win++; p.WeeklyWin++; }
            if (m.T == null && m.Bet > 0)
            {
                p.Coins = p.Id == winner ? p.Coins + m.Bet : Math.Max(0, p.Coins - m.Bet);
            }
        }
        string[] status = new string[2];
        long prize = 0;
        if (m.T != null)
        {
            bool final = m.T.Round == 3;
            for (int i = 0; i < 2; i++) status[i] = m.P[i] == winner ? (final ? "3" : "1") : "2";
            if (final && !IsBot(winner)) { prize = TourneyPrize; Users[winner].Coins += prize; }
        }
        for (int i = 0; i < 2; i++)
        {
            var h = m.P[i];
            if (IsBot(h)) continue;
            // The leaver's result is not shown (dpf false); it clears his client's back-to-lobby flag.
            var me = Who(h); var op = Who(m.Other(h));
            var data = O(("tournament", m.T != null), ("type", h == winner ? "win" : "lose"), ("dpf", h != leaver), ("reason", reason),
                ("isBuddy", me.Friends.Contains(op.Id)), ("status", status[i] ?? "0"), ("coins", m.T != null ? prize : m.Bet),
                ("rUserId", op.Id), ("totalset", m.Type),
                ("userInfo", ResultInfo(m, i)), ("compInfo", ResultInfo(m, 1 - i)));
            Send(h, "HTHR", data);
            if (m.T == null ? m.Bet > 0 : prize > 0 && h == winner) UpdateCoins(Users[h]);
        }
        if (m.T != null)
        {
            foreach (var h in m.Humans) if (MatchOf.TryGetValue(h, out var x) && x == m) MatchOf.Remove(h);
            TourneyMatchOver(m.T, m, winner);
        }
        if (leaver != null) { m.Left.Add(leaver); MatchOf.Remove(leaver); }
    }

    JsonObject ResultInfo(Match m, int i)
    {
        var p = Who(m.P[i]);
        return O(("un", p.Name), ("pp", PpOf(p)), ("cc", CcOf(p)), ("aces", m.Aces[i]), ("df", m.Df[i]), ("na", m.Na[i]), ("tp", m.Tp[i]), ("winset", m.Games[i]));
    }

    // ---------------------------------------------------------------- leaving, disconnects, rematch, rejoin

    /// <summary>PRC and HOME: leave whatever the player is in; he always gets PRCR.</summary>
    void Leave(User u)
    {
        waiting.RemoveAll(w => w.Id == u.Id);
        challenges.RemoveAll(c => c.From == u.Id);
        if (MatchOf.TryGetValue(u.Id, out var m))
        {
            if (m.Phase == "toss") CancelToss(m, u.Id);
            else if (m.Phase == "play" || m.Phase == "ending")
            {
                if (m.T != null) m.T.Out.Add(u.Id);
                EndMatch(m, m.Other(u.Id), "2", u.Id);
            }
            else ReleaseOver(u.Id);
        }
        else
        {
            var t = InTourney(u.Id);
            if (t != null) t.Out.Add(u.Id);
        }
        Send(u.Id, "PRCR");
    }

    void CancelToss(Match m, string leaver)
    {
        m.Phase = "over";
        m.Gen++;
        foreach (var h in m.Humans)
        {
            MatchOf.Remove(h);
            if (h != leaver) Send(h, "PRCR");
        }
    }

    void OnUserGone(string uid)
    {
        waiting.RemoveAll(w => w.Id == uid);
        challenges.RemoveAll(c => c.From == uid || c.To == uid);
        if (!MatchOf.TryGetValue(uid, out var m)) return;
        if (m.Phase == "toss") CancelToss(m, uid);
        else if (m.Phase == "play" || m.Phase == "ending") MarkGone(m, uid);
        else ReleaseOver(uid);
    }

    /// <summary>A player of a running match lost his socket: the match waits RejoinSeconds for him, then he has left.</summary>
    void MarkGone(Match m, string uid)
    {
        var at = DateTime.UtcNow;
        m.Gone[uid] = at;
        StopClock(m);
        After(RejoinSeconds, () =>
        {
            if (!m.Gone.TryGetValue(uid, out var t0) || t0 != at || m.Phase == "over") return;
            m.Gone.Remove(uid);
            if (m.T != null) m.T.Out.Add(uid);
            EndMatch(m, m.Other(uid), "2", uid);
        });
    }

    void Rejoin(User u, Match m)
    {
        m.Gone.Remove(u.Id);
        int i = m.Idx(u.Id);
        JsonObject Block(int k)
        {
            var p = Who(m.P[k]);
            return O(("id", p.Id), ("un", p.Name), ("pp", PpOf(p)), ("cc", CcOf(p)), ("sex", p.Sex), ("wp", Wp(p)), ("ht", p.Ht),
                ("winset", m.Games[k]), ("score", m.Pts[k]));
        }
        var data = O(("tournament", m.T != null), ("type", m.Type), ("coins", m.Bet), ("tsp", false), ("rmf", m.Rematched),
            ("is_robot", m.Robot), ("rejoin", true), ("nst", 5), ("service", m.Server), ("userInfo", Block(i)), ("compInfo", Block(1 - i)));
        if (m.T != null) data["gt"] = Remaining(m.T.RoundEnd);
        Send(u.Id, "RLRR", data);
        // Once the client is back in Tennis, both players restart the point from the kept score.
        int gen = ++m.Gen;
        After(5, () =>
        {
            if (m.Gen != gen || m.Phase != "play") return;
            StopClock(m);
            m.ServeSeen = false;
            SendBoth(m, "SLRR", Score(m, m.Server, false, "REJOIN", false));
        });
    }

    void RematchRequest(User u)
    {
        if (!MatchOf.TryGetValue(u.Id, out var m) || m.Phase != "over" || m.T != null) { Send(u.Id, "REMATCHC"); return; }
        var o = m.Other(u.Id);
        if (IsBot(o))
        {
            if (u.Coins < m.Bet) { Send(u.Id, "REMATCHC"); return; }
            Send(u.Id, "REMATCHR");
            After(3.5, () => { if (MatchOf.TryGetValue(u.Id, out var x) && x == m) StartRematch(m); });
            return;
        }
        if (m.Left.Contains(o) || !MatchOf.TryGetValue(o, out var om) || om != m || !Online.ContainsKey(o)
            || u.Coins < m.Bet || Users[o].Coins < m.Bet)
        {
            Send(u.Id, "REMATCHC");
            return;
        }
        m.Rematch.Add(u.Id);
        Send(o, "REMATCHR");
        if (m.Rematch.Contains(o))
            After(3.5, () => { if (m.Humans.All(h => MatchOf.TryGetValue(h, out var x) && x == m)) StartRematch(m); });
    }

    void StartRematch(Match old)
    {
        foreach (var h in old.Humans) MatchOf.Remove(h);
        var m = NewMatch(old.P[0], old.P[1], old.Type, old.Bet, false);
        m.Rematched = true;
    }

    // ---------------------------------------------------------------- tournament

    void JoinTourney(User u)
    {
        ReleaseOver(u.Id);
        waiting.RemoveAll(w => w.Id == u.Id);
        if (Active(u.Id) != null) return;
        var t = InTourney(u.Id);
        if (t == null)
        {
            if (u.Rackets < 1) { Send(u.Id, "NER"); return; }
            u.Rackets--;
            t = tourneys.FirstOrDefault(x => x.Round == 0 && x.R1.Contains(null));
            if (t == null)
            {
                t = new Tourney { FillAt = DateTime.UtcNow.AddSeconds(Math.Max(2, Settings.RobotWaitSeconds)) };
                tourneys.Add(t);
                var tt = t;
                After(Math.Max(2, Settings.RobotWaitSeconds), () => FillTourney(tt));
            }
            t.R1[Array.IndexOf(t.R1, null)] = u.Id;
            UpdateRackets(u);
        }
        if (t.Round == 0)
            foreach (var h in t.Humans) Send(h, "TUD", Bracket(t, 1, false, Remaining(t.FillAt)));
        else Send(u.Id, "TUD", Bracket(t, t.Round, false, 0));
    }

    JsonObject Bracket(Tourney t, int round, bool als, int remain)
    {
        JsonNode E(string id, string g)
        {
            var p = Who(id);
            return O(("group_name", g), ("userId", p.Id), ("un", p.Name), ("pp", PpOf(p)), ("countryFlag", CcOf(p)));
        }
        JsonArray Groups(string[] slots, string[] names)
        {
            var arr = new JsonArray();
            for (int i = 0; i < slots.Length; i += 2)
            {
                var pair = new JsonArray();
                for (int k = i; k < i + 2; k++) if (slots[k] != null) pair.Add(E(slots[k], names[k]));
                arr.Add(pair);
            }
            return arr;
        }
        return O(("round", round), ("als", als), ("remainTime", remain),
            ("group1", Groups(t.R1, new[] { "A1", "A2", "B1", "B2", "C1", "C2", "D1", "D2" })),
            ("group2", Groups(t.R2, new[] { "A", "B", "C", "D" })),
            ("group3", Groups(t.R3, new[] { "A", "C" })));
    }

    void FillTourney(Tourney t)
    {
        if (t.Round != 0) return;
        for (int i = 0; i < 8; i++) if (t.R1[i] == null) t.R1[i] = PickBot(t.R1);
        t.Round = 1;
        StartRound(t);
    }

    void StartRound(Tourney t)
    {
        t.RoundEnd = DateTime.UtcNow.AddSeconds(RoundSeconds);
        var slots = t.Of(t.Round);
        foreach (var h in slots.Where(p => p != null && !IsBot(p) && !t.Out.Contains(p)))
        {
            Send(h, "TUD", Bracket(t, t.Round, true, 0));
            SendTop(h, "ROUND_TIME_START", O(("st", RoundSeconds)));
        }
        int round = t.Round;
        After(RoundPause, () =>
        {
            if (t.Round != round) return;
            for (int i = 0; i < slots.Length; i += 2)
            {
                string a = slots[i], b = slots[i + 1];
                bool aIn = IsBot(a) || !t.Out.Contains(a), bIn = IsBot(b) || !t.Out.Contains(b);
                if (aIn && bIn && (!IsBot(a) || !IsBot(b)))
                {
                    var m = NewMatch(a, b, 1, 0, false, t);
                    m.Pair = i / 2;
                    t.Matches.Add(m);
                }
                else if (aIn && bIn) Advance(t, i / 2, NextRandom(2) == 0 ? a : b);
                else Advance(t, i / 2, aIn ? a : bIn ? b : PickBot(slots));
            }
            RoundDone(t);
        });
    }

    void Advance(Tourney t, int pair, string winner)
    {
        var next = t.Next(t.Round);
        if (next == null) t.Champion = winner;
        else next[pair] = winner;
    }

    void TourneyMatchOver(Tourney t, Match m, string winner)
    {
        var loser = m.Other(winner);
        if (!IsBot(loser)) t.Out.Add(loser);
        Advance(t, m.Pair, winner);
        t.Matches.Remove(m);
        if (!IsBot(winner) && t.Round < 3)
        {
            int round = t.Round;
            After(RoundPause, () => { if (t.Round == round && !t.Out.Contains(winner)) Send(winner, "TUD", Bracket(t, round + 1, false, Math.Max(1, Remaining(t.RoundEnd)))); });
        }
        RoundDone(t);
    }

    void RoundDone(Tourney t)
    {
        if (t.Matches.Count > 0) return;
        var next = t.Next(t.Round);
        if (next == null || next.Contains(null)) { if (t.Champion != null) t.Round = 4; return; }
        // With no player left in it, the tournament just stops.
        if (!next.Any(p => !IsBot(p) && !t.Out.Contains(p))) { t.Champion = next[0]; t.Round = 4; return; }
        int round = ++t.Round;
        After(RoundPause + 2, () => { if (t.Round == round) StartRound(t); });
    }
}
