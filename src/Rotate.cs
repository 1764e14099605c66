using UnityEngine;

public class Rotate : MonoBehaviour {

	Vector3 angle;
	void Start () {
		angle = transform.eulerAngles;
	}
	
	// Update is called once per frame
	void Update () {
		// Turns 100 degrees per second about y, whatever the frame rate.
		angle.y += Time.deltaTime * 100f;
		transform.eulerAngles = angle;
	}
}
