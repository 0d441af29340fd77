/*
 * Spins its object one degree per frame about Y, keeping a fixed 90° X tilt, until set idle, which
 * snaps it back to Y zero.
 */
using UnityEngine;

public class IdleRotator : MonoBehaviour
{
	private bool idle = true;
	private Vector3 rotation = new Vector3(90, 0, 0);

	public void SetIdle(bool state)
	{
		idle = state;
		if (idle)
		{
			rotation.y = 0;
			transform.localRotation = Quaternion.Euler(rotation);
		}
	}

	void Update ()
	{
		if (!idle)
		{
			rotation.y += 1;
			transform.localRotation = Quaternion.Euler(rotation);
			rotation.y %= 360;
		}
	}
}
