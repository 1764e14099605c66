/*
 * Turns local gameplay actions into socket messages and applies incoming socket events to the
 * shared game state. Outgoing builders put their fields into a JSONObject and pass it to
 * sent_Data, which adds both player ids and a robot flag, then wraps it as {"en": event, "data":
 * payload}. Incoming messages enter through socketResponseData, which dispatches on "en": CLR
 * carries in-rally updates (moves, shots, serve targets, player positions), and SLRR ends a point
 * with scores and service info. Almost all state lives in static Constant fields and the GS and
 * Playingscript singletons, so the order of flag writes here decides what the other scripts do
 * next.
 */
using UnityEngine;

public class SocketSenderReceiver : MonoBehaviour
{
    /* Broadcast players hit position , velocity ,speed ,with identity are sent*/
    internal static JSONObject BroadcastBallHitData(float drag, Vector3 position)
    {
        // Builds the shot payload only; the caller decides how it is sent. Vectors go as their
        // ToString text with five decimals, so the other side replays the same shot, and are
        // parsed back on the receiving side, so the format must match getVector3fromString.
        JSONObject obj = new JSONObject();
        obj.AddField("hit", Constant._able_to_hit);
        obj.AddField("vel", Constant.ballVelocity.ToString("F5"));
        obj.AddField("pos", position.ToString("F5"));
        obj.AddField("rps", Constant.reset_pos.ToString("F5"));
        // spd and drag go as JSON numbers; CLR_Response reads them with float.Parse without
        // trimming, unlike the vector fields.
        obj.AddField("spd", Constant._speed);
        obj.AddField("drag", drag);
        return obj;
    }

    /// <summary>
    /// Sends a point-ending SLR event. The text and net flag are nested under "data1", which is
    /// where SLR_Response reads the text back to pass to DestroyBall_Delay.
    /// </summary>
    internal static void BroadcastOut(string id, string oppId, string str, bool isNet)
    {
        JSONObject data = new JSONObject();
        data.AddField("text", str);
        data.AddField("net", isNet);
        JSONObject obj = new JSONObject();
        obj.AddField("data1", data);
        sent_Data("SLR", id, oppId, obj);
    }

    /*Player positions are update by every shot to survive in server*/
    internal static void Updateplayerposition(JSONObject obj)
    {
        obj.AddField("up", Constant.liveuserpos.ToString());
        obj.AddField("op", Constant.liveopppos.ToString());
        sent_Data("CLR", GS.Inst.gameInfo.Userid, GS.Inst.gameInfo.Oppid, obj);
    }
    internal static void player_translate(Vector3 position)
    {
        JSONObject obj = new JSONObject();
        // A CLR carrying "tp" takes the first branch of CLR_Response, which only animates a player
        // move and skips all other fields.
        obj.AddField("tp", position.ToString());
        sent_Data("CLR", GS.Inst.gameInfo.Userid, GS.Inst.gameInfo.Oppid, obj);
    }
    /*Sending dataJ to Server to distribute same  dataJ to other connected ID*/

    internal static void SentCustomRequest(string str, string id, string oppId, JSONObject obj)
    {

        obj.AddField(str, true);
        if (str.Equals("FT"))
        {
            sent_Data("FT", id, oppId, obj);
        }
        else
        {
            obj.AddField("target", Constant.BallTargetLocation.ToString());
            obj.AddField("FSS", Constant.first_serve_success);
            sent_Data("CLR", id, oppId, obj);
        }
    }

    internal static void sent_Data(string event_name, string id, string oppId, JSONObject obj)
    {
        // is_robot is true only when both is_Robot and _isLive are set; in every other case false
        // is sent.
        bool isrobot = false;
        obj.AddField("UID", id);
        obj.AddField("OID", oppId);
        if (Constant.is_Robot && Constant._isLive)
            isrobot = true;

        obj.AddField("is_robot", isrobot);
        JSONObject data = new JSONObject();
        data.AddField("en", event_name);
        data.AddField("data", obj);

        SocketHandler.Inst.SendData(data);
    }

    /*Collecting dataJ to update game per its type*/
    
    internal static void socketResponseData(JSONObject obj)
    {
        // GetField(...).ToString() gives the serialized JSON text, so the value is trimmed with
        // trim_char_arry before it is compared with the case labels. Unknown event names fall to
        // the default case and are ignored.
        string eventName = obj.GetField("en").ToString().Trim(BasicStuff.trim_char_arry);
        switch (eventName)
        {
            case "CLR":

                CLR_Response(obj);
                break;

            case "SLRR":
                // Setting _destroyball before SLR_Response makes CLR_Response drop any late shot
                // ("hit") messages that arrive for the finished point.
                Constant._destroyball = true;
                Constant.time_start_stop = false;
                SLR_Response(obj);
                break;
            case "FTR":
                // The first-serve start runs only on the client that did not send FTR, and never
                // in robot games.
                string senderId = obj.GetField("UID").ToString().Trim(BasicStuff.trim_char_arry);
                if (!senderId.Equals(GS.Inst.gameInfo.Userid) && !Constant.is_Robot)
                {
                    Playingscript.Inst._gameStartWithServe();
                }
                break;
            case "FAULTR":
                Constant.time_start_stop = false;
                SwipeDetect.Inst._running = false;
                break;
            case "TIME_START":

                {
                    Scorecard.Inst.TextAnimate(false);
                    // A pending scaleDown on the scorecard is cancelled and run at once, so the
                    // board is at its final state before it is forced to full scale below.
                    if (Scorecard.Inst.IsInvoking("scaleDown"))
                    {
                        Scorecard.Inst.CancelInvoke("scaleDown");
                        Scorecard.Inst.scaleDown();
                    }


                    if (Constant.rotatecamera)
                        Playingscript.Inst.Circulate_Cam_Off();

                    Scorecard.Inst._score_board.localScale = Vector3.one;
                    Constant.time_start_stop = true;
                    SwipeDetect.Inst._running = false;
                    Constant.user_translate_duration = true;

                    // The running timer is stopped before a new one starts from "st". The second
                    // argument is false when this user sent the event and true when the opponent
                    // did.
                    Playingscript.Inst.StopTimer();
                    if (obj.GetField("UID").ToString().Trim(BasicStuff.trim_char_arry).Equals(GS.Inst.gameInfo.Userid))
                    {
                        Playingscript.Inst.StartTimerFillImg(float.Parse(obj.GetField("st").ToString().Trim(BasicStuff.trim_char_arry)), false);
                    }
                    else
                    {
                        Playingscript.Inst.StartTimerFillImg(float.Parse(obj.GetField("st").ToString().Trim(BasicStuff.trim_char_arry)), true);
                    }
                    break;
                }
                

            case "TIME_STOP":
                Playingscript.Inst.StopTimer();
                break;
            case "TIME_OUT":
                Playingscript.Inst.StopTimer();
                Constant.time_start_stop = false;
                Constant.user_translate_duration = false;
                break;
            default:
                break;
        }

    }
    /*Parsing dataJ to play game - CLR is to get all updates during game*/
    private static void CLR_Response(JSONObject obj)
    {
        string u_id = obj.GetField("UID").ToString().Trim(BasicStuff.trim_char_arry);
        string o_id = obj.GetField("OID").ToString().Trim(BasicStuff.trim_char_arry);
        if (obj.HasField("tp"))
        {
            Vector3 position = BasicStuff.getVector3fromString(obj.GetField("tp").ToString().Trim(BasicStuff.trim_char_arry));
            if (u_id.Equals(GS.Inst.gameInfo.Userid))
            {
                SwipeDetect.Inst.User_Animated_translate(position, true);
            }
            else
            {
                // A move from the opponent is passed through GiveReverse before animating; this
                // user's own move is used as received.
                position = BasicStuff.GiveReverse(position);
                SwipeDetect.Inst.User_Animated_translate(position, false);
            }
            return;
        }
        else if (obj.HasField("hit") && Constant._destroyball && !obj.HasField("FS"))
        {
            NetworkCheck.RespTime = 100;
            return;
        }
        else
        {
            // Shot, serve and position fields are applied only when the message came from the
            // other player and the game is not against a robot.
            if (u_id != GS.Inst.gameInfo.Userid && !Constant.is_Robot)
            {
                if (obj.HasField("hit"))
                {
                    Constant.Getdataornot = true;
                    Constant.slow = false;

                    Constant.ballVelocity = BasicStuff.getVector3fromString(obj.GetField("vel").ToString().Trim(BasicStuff.trim_char_arry));
                    Constant.reset_pos = BasicStuff.getVector3fromString(obj.GetField("rps").ToString().Trim(BasicStuff.trim_char_arry));
                    Constant.ball_position = BasicStuff.getVector3fromString(obj.GetField("pos").ToString().Trim(BasicStuff.trim_char_arry));
                    // bool.Parse accepts the trimmed "true" or "false" that BroadcastBallHitData
                    // wrote from _able_to_hit.
                    Constant.able = bool.Parse(obj.GetField("hit").ToString().Trim(BasicStuff.trim_char_arry));
                    Constant.get_speed = float.Parse(obj.GetField("spd").ToString());
                    Constant._drag = float.Parse(obj.GetField("drag").ToString());
                }

                if (obj.HasField("FS"))
                {
                    Constant.BallTargetLocation = BasicStuff.getVector3fromString(obj.GetField("target").ToString().Trim(BasicStuff.trim_char_arry));
                    // The boolean is compared through its JSON text, so only a literal true sets
                    // first_serve_success.
                    Constant.first_serve_success = obj.GetField("FSS").ToString().Equals("true");
                }
                if (obj.HasField("up"))
                {
                    Constant.liveuserpos = BasicStuff.getVector3fromString(obj.GetField("up").ToString().Trim(BasicStuff.trim_char_arry));
                    Constant.liveopppos = BasicStuff.getVector3fromString(obj.GetField("op").ToString().Trim(BasicStuff.trim_char_arry));

                    // The two x values are swapped and negated; y and z are kept. For example, up
                    // (2,0,-10) and op (-3,0,10) become liveuserpos (3,0,-10) and liveopppos
                    // (-2,0,10).
                    float userX = Constant.liveuserpos.x;
                    Constant.liveuserpos.x = -Constant.liveopppos.x;
                    Constant.liveopppos.x = -userX;
                    Playingscript.Inst.ResetPlayerAnimator(true, true);
                    Playingscript.Inst.SetPlayerspositions(Constant.liveuserpos, Constant.liveopppos);
                    Playingscript.Inst.Play_Ready();
                    // When this user does not hold the first service, the opponent's model is put
                    // in its serve pose with its ball shown.
                    if (!Constant.First_Service)
                    {
                        Playingscript.Inst._oppuser[Constant._oppgender]._animator.SetBool("Serve", true);
                        Playingscript.Inst._oppuser[Constant._oppgender]._ball.SetActive(true);
                    }
                }
                // Every applied update from the opponent speeds the game to between 1.15x and
                // 1.2x. SLR_Response sets it back to 1 when the point ends.
                Time.timeScale = Random.Range(1.15f, 1.2f);
            }
            else
            {
                Constant.Getdataornot = false;
            }
        }

    }

    /*Parsing dataJ to play game - SLR is to get all updates before start and after end of game*/
    private static void SLR_Response(JSONObject obj)
    {
        Constant.ServiceCount = 0;
        Time.timeScale = 1f;
        Constant.Getdataornot = false;
        Constant._able_to_hit = false;
        Playingscript.Inst.PlayerReset();
        string id = obj.GetField("ID").ToString().Trim(BasicStuff.trim_char_arry);
        // who_out is true when the "ID" in the message is not this user.
        Constant.who_out = !id.Equals(GS.Inst.gameInfo.Userid);

        // The user_1_win and u_score fields belong to the player named by "ID". When that is the
        // other player, they are mapped onto the opponent and the user_2 and o_ fields onto this
        // user.
        if (id.Equals(GS.Inst.gameInfo.Userid))
        {
            // The clip ids are taken from the stored score before the new score is written below.
            float winnerClipId = BasicStuff.GetClipId(GS.Inst.gameInfo.UserScore);
            float loserClipId = BasicStuff.GetClipId(GS.Inst.gameInfo.UserScore);
            GS.Inst.gameInfo.UserFinalPoint = int.Parse(obj.GetField("user_1_win").ToString().Trim(BasicStuff.trim_char_arry));
            GS.Inst.gameInfo.UserScore = int.Parse(obj.GetField("u_score").ToString().Trim(BasicStuff.trim_char_arry));
            GS.Inst.gameInfo.OppFinalPoint = int.Parse(obj.GetField("user_2_win").ToString().Trim(BasicStuff.trim_char_arry));
            GS.Inst.gameInfo.OppScore = int.Parse(obj.GetField("o_score").ToString().Trim(BasicStuff.trim_char_arry));
            Playingscript.Inst.StateEvent(true, 1, winnerClipId);
            Playingscript.Inst.StateEvent(false, 2, loserClipId);
        }

        else
        {
            float winnerClipId = BasicStuff.GetClipId(GS.Inst.gameInfo.OppScore);
            float loserClipId = BasicStuff.GetClipId(GS.Inst.gameInfo.OppScore);
            GS.Inst.gameInfo.UserFinalPoint = int.Parse(obj.GetField("user_2_win").ToString().Trim(BasicStuff.trim_char_arry));
            GS.Inst.gameInfo.UserScore = int.Parse(obj.GetField("o_score").ToString().Trim(BasicStuff.trim_char_arry));
            GS.Inst.gameInfo.OppFinalPoint = int.Parse(obj.GetField("user_1_win").ToString().Trim(BasicStuff.trim_char_arry));
            GS.Inst.gameInfo.OppScore = int.Parse(obj.GetField("u_score").ToString().Trim(BasicStuff.trim_char_arry));
            Playingscript.Inst.StateEvent(false, 1, winnerClipId);
            Playingscript.Inst.StateEvent(true, 2, loserClipId);
        }
        bool wasFirstService = Constant.First_Service;
        Constant.First_Service = obj.GetField("service").ToString().Trim(BasicStuff.trim_char_arry).Equals(GS.Inst.gameInfo.Userid);
        // _Gamepoint is set only when the holder of the first service changes; it is never cleared
        // here.
        if (wasFirstService != Constant.First_Service)
            GS.Inst._Gamepoint = true;

        Constant.Serviceside = obj.GetField("side").ToString().Trim(BasicStuff.trim_char_arry).Equals(GS.Inst.gameInfo.Userid);
        GS.Inst.gameInfo.Gameset = int.Parse(obj.GetField("tr").ToString().Trim(BasicStuff.trim_char_arry));

        Constant.Service_Change = bool.Parse(obj.GetField("service_flag").ToString().Trim(BasicStuff.trim_char_arry));

        JSONObject data = obj.GetField("data1");
        string pointText = data.GetField("text").ToString().Trim(BasicStuff.trim_char_arry);
        Playingscript.Inst.DestroyBall_Delay(pointText, 0.2f);
    }

}
