/*
 * Shows the end-of-match screen for split mode. Awake hides the panel by scaling it to zero.
 * DeclareSplitGameResult scales it up and fills it from a status JSON: the result type, each
 * side's name and inning stats (read through BasicStuff.ParseInningData), the winner count and
 * each side's profile image. A fresh GameStatus is built on every call, so nothing carries over
 * from an earlier result.
 */
using UnityEngine;
using UnityEngine.UI;
public class SplitGameResult : MonoBehaviour
{
    public static SplitGameResult Inst;

    // UI for result content
    //--> Summary
    public Text WinTitle;
    public Text Windetail;
    [SerializeField] Text setPoint;

    [SerializeField] InningUI UserUI;
    [SerializeField] InningUI OPPUI;
    //--> General
    RectTransform rect;
    GameStatus LiveGameStatus;
    string Result;

    private void Awake()
    {
        Inst = this;
        rect = GetComponent<RectTransform>();
        rect.localScale = Vector3.zero;
    }

    /// <summary>
    /// The panel becomes visible before its text is filled, so any parse failure leaves it shown
    /// with stale or empty text.
    /// </summary>
    internal void DeclareSplitGameResult(JSONObject status)
    {
        rect.localScale = Vector3.one;
        OnSetFinalStatus(status);
    }

    private void OnSetFinalStatus(JSONObject status)
    {
        LiveGameStatus = new GameStatus();
        LiveGameStatus.Reset();
        Result = status.GetField("type").ToString().Trim(BasicStuff.trim_char_arry);

        JSONObject userInfo = status.GetField("userInfo");
        UserUI.Name.text = userInfo.GetField("un").ToString().Trim(BasicStuff.trim_char_arry);
        LiveGameStatus.playerIning = BasicStuff.ParseInningData(userInfo);

        JSONObject compInfo = status.GetField("compInfo");
        OPPUI.Name.text = compInfo.GetField("un").ToString().Trim(BasicStuff.trim_char_arry);
        LiveGameStatus.oppIning = BasicStuff.ParseInningData(compInfo);

        SetWinUI();

        UserUI.loader.LoadIMG(userInfo.GetField("pp").ToString().Trim(BasicStuff.trim_char_arry),false);
        OPPUI.loader.LoadIMG(compInfo.GetField("pp").ToString().Trim(BasicStuff.trim_char_arry),false);
    }

    private void SetWinUI()
    {
        SetInningUI(UserUI, LiveGameStatus.playerIning, true);
        SetInningUI(OPPUI, LiveGameStatus.oppIning, false);

        // The set line shows the two Winner counts side by side, for example 4 and 2 give "4  -
        // 2".
        setPoint.text = LiveGameStatus.playerIning.Winner + "  -  " + LiveGameStatus.oppIning.Winner;

        // A type other than win, lose or tie leaves both title texts as they were.
        switch (Result)
        {
            case "win":
                WinTitle.text = "YOU WON";
                Windetail.text = "Congratulation! You won this match !";
                break;
            case "lose":
                WinTitle.text = OPPUI.Name.text + " WON";
                Windetail.text = "Oops! You need to practice more";
                break;
            case "tie":
                WinTitle.text = "IT'S TIE";
                Windetail.text = "Oops! You need to practice more";
                break;
        }
    }

    /// <summary>
    /// The user's panel puts the label before the number and the opponent's puts it after, so the
    /// two columns mirror each other. For example, 3 aces show as "ACES  3" and "3  ACES".
    /// </summary>
    private void SetInningUI(InningUI ui, IningStatus status, bool isUser)
    {
        ui.Aces.text = (isUser) ? "ACES  " + status.Aces : status.Aces + "  ACES";
        ui.Doublefault.text = (isUser) ? "DOUBLE FAULTS  " + status.Doublefault : status.Doublefault + "  DOUBLE FAULTS";
        ui.Netapproaches.text = (isUser) ? "NET APPROACHES  " + status.Netapproaches : status.Netapproaches + "  NET APPROACHES";
        ui.Totalpoint.text = (isUser) ? "TOTAL POINTS  " + status.Totalpoint : status.Totalpoint + "  TOTAL POINTS";
        ui.Winner.text = (isUser) ? "WINNERS  " + status.Winner : status.Winner + "  WINNERS";
    }

    public void OnHomeBtnClick()
    {
        GS.Inst.LoadNextScene("Menu");
    }
}
