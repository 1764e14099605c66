/*
 * Polls the attached particle system every delaytime seconds while enabled, and deactivates the
 * object, rather than destroying it, once no particles remain alive.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class AutoDestory : MonoBehaviour
{
    public float delaytime = 0.5f;

    private void OnEnable()
    {
        StartCoroutine("CheckIfAlive");
    }

    private IEnumerator CheckIfAlive()
    {
        while (true)
        {
            yield return new WaitForSeconds(delaytime);
            if (!GetComponent<ParticleSystem>().IsAlive(true))
            {
                gameObject.SetActive(false);
            }
        }
    }
}
