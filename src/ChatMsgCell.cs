/*
 * A chat message row that destroys itself when Chat or AdminChat raises OnDestroyAll, first
 * unsubscribing from both.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatMsgCell : MonoBehaviour
{
    public Text MsgTxt;

    void Awake()
    {
        Chat.Inst.OnDestroyAll += HandleOnDestroyAll;
        AdminChat.Inst.OnDestroyAll += HandleOnDestroyAll;
    }   

    void HandleOnDestroyAll()
    {
        Chat.Inst.OnDestroyAll -= HandleOnDestroyAll;
        AdminChat.Inst.OnDestroyAll -= HandleOnDestroyAll;
        Destroy(gameObject);
    }

}
