/*
 * Bet-amount cell that stays subscribed to SelectCoin.OnDestroyAll for its lifetime and, when
 * pressed, forwards its coin value to SelectCoin.NewPlayStart.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectCoinCell : MonoBehaviour
{
    public Image CoinIcon;
    public Text Value;
    public Image Selected_obj, Selected_glow;
    public Button Select_play;
    internal int Index;
    internal float coin_val;

    void Awake()
    {

        // SelectCoin.Inst must already exist when a cell is created; GenerateList creates cells
        // only after SelectCoin's Awake has set it.
        SelectCoin.Inst.OnDestroyAll += HandleOnDestroyAll;
    }

    void HandleOnDestroyAll()
    {
        GameObject.Destroy(gameObject);
    }

    void OnDestroy()
    {
        // Unsubscribing keeps the event from holding on to destroyed cells.
        SelectCoin.Inst.OnDestroyAll -= HandleOnDestroyAll;
    }

    #region Button Actions

    public void BtnAction(string BtnID)
    {

        // Shared guard across all cells; the server reply re-arms it.
        if (!SelectCoin.Inst.isCanClick) return;

        SelectCoin.Inst.isCanClick = false;

        SoundManager.Inst.PlaySFX(0);

        switch (BtnID)
        {
            case "0":
                OnSelect_Play();

                break;
        }

    }
    #endregion


    #region Play Game With Selection

    void OnSelect_Play()
    {
		SelectCoin.Inst.NewPlayStart(coin_val);

    }
    #endregion

    void Reset()
    {
        SelectCoin.Inst.isCanClick = true;
    }

}
