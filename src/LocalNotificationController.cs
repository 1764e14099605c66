using UnityEngine;
using Facebook;



/// <summary>
/// Its only state is a private flag that starts false.
/// </summary>
public class LocalNotificationController : MonoBehaviour
{
    private bool tokenSent=false;

}// end    of    class  LocalNotificationController
