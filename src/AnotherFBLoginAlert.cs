/*
 * Exposes the last-awakened instance statically; OnShow reveals it by restoring its rect scale to
 * one.
 */
using UnityEngine;

public class AnotherFBLoginAlert : MonoBehaviour {


    public static AnotherFBLoginAlert Inst;
    private RectTransform _trans;

    private void Awake()
    {
        Inst = this;
        _trans = GetComponent<RectTransform>();
    }

    internal void OnShow()
    {
        _trans.localScale = Vector3.one;
    }
}
