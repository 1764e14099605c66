/*
 * Each LateUpdate repositions a pivot (target) from a reference object, then orbits and trails it
 * with the camera, easing yaw, height and distance.
 */
using UnityEngine;

public class SmoothFollow : MonoBehaviour {
	public float distance  = 10.0f;
	public float height = 5.0f;
	public float heightDamping = 2.0f;
	public float rotationDamping = 3.0f;
	public float baseline = CourtBoundary.z_UserBaseline;

	[SerializeField]
	private Transform target;

	[SerializeField]
	private Transform Referencetarget;
	private float delta_time;
	private float target_x,target_z,tmp;
	private float ang;
	private Vector3 temp;

	// Use this for initialization
	void Start () {
		delta_time=Time.deltaTime;
	}

	// Update is called once per frame
	void LateUpdate () {
		if (!target){
			return;
		}
		delta_time=Time.deltaTime;
		target_x = Referencetarget.position.x;
		target_z = Referencetarget.position.z;

		temp = target.position;
		temp.z = 0;

		// A reference x of 0 leaves the pivot's x unchanged; otherwise the pivot takes a quarter
		// of it, so 8 gives 2.
		if (target_x != 0) {
			temp.x = target_x/4;
		}

		// z becomes half the distance from baseline, or 0 when the reference z is 0.
		if (target_z != 0) {
			tmp = Mathf.Abs(baseline - target_z)/ 2;;
			temp.z += tmp;
		}
		// Vector2.Angle uses only x and y. The sign of the cross product's z picks the side,
		// giving ang / smoothangle or 360 minus that.
		ang = Vector2.Angle (Referencetarget.position, target.position);

		Vector3 p = Vector3.Cross(Referencetarget.position,target.position);
		if (p.z > 0){
			ang/=Constant.smoothangle;
		}else{
			ang = 360 - ang/Constant.smoothangle;
		}

		
		float wantedRotationAngle = ang;
		float wantedHeight = target.position.y + height;
		
		float currentRotationAngle = transform.eulerAngles.y;
		float currentHeight = transform.position.y;
		
		currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, rotationDamping*delta_time);
		currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping*delta_time);
		Quaternion currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);

		// Lerp(d, d + v, t) adds v·t, so while cameraslow is set, distance and height grow every
		// frame. Otherwise they move 20–50% (height 20–40%) of the way toward 12.3 and 6.6. Height
		// only takes effect next frame, since wantedHeight was already computed.
		if (Constant.cameraslow) {
			distance = Mathf.Lerp (distance, distance+Constant.camera_slow_value, Random.Range (0.1f, 0.2f));
			height = Mathf.Lerp (height, height+Constant.camera_slow_value, Random.Range (0.1f, 0.2f));
		} else {
			distance = Mathf.Lerp (distance, 12.3f, Random.Range (0.2f, 0.5f));
			height = Mathf.Lerp (height, 6.6f, Random.Range (0.2f, 0.4f));
		}
		
		target.position = temp;
		transform.position = target.position;
		transform.position -= currentRotation * Vector3.forward * distance;
		transform.position = new Vector3 (transform.position.x, currentHeight, transform.position.z);

		transform.LookAt (target);
	}

}
