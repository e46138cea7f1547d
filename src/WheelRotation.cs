/*
 * Spins the object about its local x axis while rotation is enabled and the player is near,
 * advancing a 0–1 progress value every second frame and mapping it to 0–360 degrees, reversed when
 * changeDirection is set.
 */
using UnityEngine;

public class WheelRotation : MonoBehaviour {

    private float t;
    private float tSpeed = 0.07f;
    private bool rotate;
    private float speedFactor = 1f;
    private float updateCount = 0f;
    public bool changeDirection;

    void Update() {
		// updateCount alternates between 0 and 1, so the rotation step runs only on every second
		// frame.
		if (updateCount < 1) {
			updateCount++;
		} else {
			updateCount = 0f;
	        if (rotate == true) {

	            // Rotation runs when there is no player, or when the player is within 25 units in
	            // z and the object lies inside the outer lane edges plus a 3-unit margin.
	            if (GameController.instace.GetPlayerController( ) == null || (Mathf.Abs(GameController.instace.GetPlayerController().transform.position.z - transform.position.z) < 25 && transform.position.x  > GameController.instace.GetLeftLaneX( ) - GameController.instace.GetSizeLaneX( )/2f - 3 && transform.position.x  < GameController.instace.GetRightLaneX( ) + GameController.instace.GetSizeLaneX( )/2f + 3))  {
	                if (t < 1) {
	                    // The sign of speedFactor is dropped. With a factor of 1, 15 steps (30
	                    // frames) take t to 1.05, one full turn.
	                    t += tSpeed * Mathf.Abs(speedFactor);
	                }
	                else {
	                    t = 0f;
	                }

	                if (changeDirection == false) {
	                    transform.localEulerAngles = Vector3.Lerp(new Vector3(0f, 0f, 0f), new Vector3(360f, 0f, 0f), t);
	                }
	                else {
	                    transform.localEulerAngles = Vector3.Lerp(new Vector3(360f, 0f, 0f), new Vector3(0f, 0f, 0f), t);
	                }
	            }
	        }
		}
    }



    public void EnableRotation(float speed = 1f) {
        rotate = true;
        speedFactor = speed;
    }

    public void DisableRotation() {
        rotate = false;
    }

    public float GetSpeed() {
        return speedFactor;
    }
}
