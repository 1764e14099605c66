/*
 * Removes its object five seconds after it starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class DestroySelf : MonoBehaviour
{
    void Start()
    {
        Destroy(gameObject, 5f);
    }
}
