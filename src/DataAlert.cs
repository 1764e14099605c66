/*
 * Shows or hides the empty-list alert by scaling it to one or zero; list builders pass true when a
 * reply has no rows.
 */
using UnityEngine;
using UnityEngine.UI;

public class DataAlert : MonoBehaviour
{
    public static DataAlert Inst;


    [SerializeField]
    private Text AlertTxt;

    private RectTransform _trans;
    void Awake()
    {
        Inst = this;
        _trans = GetComponent<RectTransform>();
    }

    public void ShowAlert(bool val)
    {
        _trans.localScale = (val) ? Vector3.one : Vector3.zero;
    }
}
