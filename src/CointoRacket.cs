/*
 * Lets the player trade coins for rackets on a slider screen, and shows the server's answer as a
 * short popup. Opening the screen resets the slider so that each whole step is one racket costing
 * GS.Inst.MagicRacketValue coins. Moving the slider recomputes the cost and the texts through
 * SetTexts, which also stores the cost in convert_coins. Pressing "yes" sends a CTR request for
 * that amount. SetMagicAlertPopupDetail shows the result popup, which hides itself after two
 * seconds.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// File contains methods for converting coins into rackets
/// </summary>
public class CointoRacket : MonoBehaviour
{
    public static CointoRacket Inst;

    [SerializeField]
    private RectTransform ConvertScreen;
    [SerializeField]
    private Slider CoinconvertSlider;
    [SerializeField]
    private Text convertMsg;
    [SerializeField]
    private Text remainMsg;

    public RectTransform MagicracketAlert;
    public Text Magicracketdetail;

    /// <summary>
    /// Coin amount the next confirmation sends; SetSliderMinMaxValue and every SetTexts call
    /// overwrite it.
    /// </summary>
    float convert_coins;

    void Awake()
    {
        Inst = this;
        // Both panels start hidden at scale zero and are later shown by tweening their scale.
        ConvertScreen.localScale = Vector3.zero;
        MagicracketAlert.localScale = Vector3.zero;

    }


    internal void ConvertScreenOpen(bool _isopen)
    {

        if (_isopen)
        {
            SetSliderMinMaxValue();
            // ignoretimescale keeps the tween running even when the game's time scale is zero.
            iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", 0.4f, "easetype", iTween.EaseType.easeOutExpo, "ignoretimescale", true));
        }
        else
        {
            iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeOutExpo, "ignoretimescale", true));
        }
    }



    internal void SetSliderMinMaxValue()
    {
        // The minimum and starting value are both one racket.
        CoinconvertSlider.value = CoinconvertSlider.minValue = 1;

        // The maximum is coins divided by price: 2,500 coins at 1,000 each gives 2.5. If the
        // player holds fewer coins than one racket costs, the maximum falls below the minimum of
        // 1.
        CoinconvertSlider.maxValue = float.Parse(GS.Inst.userInfo.Coins)/ GS.Inst.MagicRacketValue;
        convert_coins = GS.Inst.MagicRacketValue;
        SetTexts(convert_coins, CoinconvertSlider.minValue, float.Parse(GS.Inst.userInfo.Coins) - convert_coins);
    }

    public void OnConvertScreenBtnClick(string str)
    {
        switch (str)
        {
            case "yes":
                ConvertCointoMagicracket(convert_coins);
                break;
            default:
                break;
        }

        // The screen closes after every button, whether or not a request was sent.
        ConvertScreenOpen(false);
    }


    public void OnchanageSliderValuechange()
    {
        float val = CoinconvertSlider.value;
        // The slider value is truncated to whole rackets. With 2,500 coins at 1,000 each, a value
        // of 2.7 gives 2 rackets for 2,000 coins, leaving 500.
        int _gotMagic = (int)val;
        float coins = _gotMagic * GS.Inst.MagicRacketValue;

        float _remainCoins = float.Parse(GS.Inst.userInfo.Coins)- coins;
        SetTexts(coins, _gotMagic, _remainCoins);
    }


    private void SetTexts(float _useToCoins, float _gotMagic, float remainCoins)
    {
        convert_coins = _useToCoins;
        convertMsg.text = "Would you like to convert " + _useToCoins.ToString("#,##0") + "\n coins to " + _gotMagic + " racket?";
        remainMsg.text = "You have " + remainCoins.ToString("#,##0") + " coins as remain.";
    }




    internal void ConvertCointoMagicracket(float coins)
    {
        JSONObject data = new JSONObject();

        JSONObject request = new JSONObject();
        request.AddField("en", "CTR");
        // The amount is sent as the float's string form.
        data.AddField("coins", coins.ToString());

        request.AddField("data", data);
        SocketHandler.Inst.SendData(request);
    }


    internal void SetMagicAlertPopupDetail(bool _success)
    {
        if (_success)
        {
            Magicracketdetail.text = "Coins converting to racket successfully !!";
        }
        else
        {
            Magicracketdetail.text = "Opps !! you do not have enough coins to convert into racket !!";
        }
        ShowPopup(true);
    }


    void ShowPopup(bool isenable)
    {
        if (isenable)
        {
            iTween.ScaleTo(MagicracketAlert.gameObject, iTween.Hash("time", 0.3f, "scale", Vector3.one, "easetype", iTween.EaseType.easeOutBounce, "ignoretimescale", true));
            // Invoke finds Hidepopup by name after 2 seconds, so the string must match the method
            // name.
            Invoke("Hidepopup", 2);
        }
        else
        {
            iTween.ScaleTo(MagicracketAlert.gameObject, iTween.Hash("time", 0.5f, "scale", Vector3.zero, "easetype", iTween.EaseType.easeOutExpo, "ignoretimescale", true));
        }
    }


    private void Hidepopup()
    {
        ShowPopup(false);
    }

}
