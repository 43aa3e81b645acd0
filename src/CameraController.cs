/*
 * Moves the camera after the player while the player's mode is RUNNING or DRIFTING, and snaps it
 * to a fixed starting offset on Reset. The world-space z it may reach is held at or above a floor
 * that other code sets through SetMinimumPosition.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {

	public PlayerController player;
	internal Vector3 startingPositionDelta = new Vector3(44.76f, 80.5f, -91.19f);
	internal Vector3 movingPositionDelta = new Vector3(43.4f,79.5f,-92.5f);

	internal float minimumPosition = -10000;
	
	// Use this for initialization
	void Start () {
		

	}
	
	// Update is called once per frame
	public void LateUpdate () {
		
	}

	public void Update(){
	}
	
	public void FixedUpdate() {
	
		if(player.mode == PlayerController.PlayerMode.RUNNING || player.mode == PlayerController.PlayerMode.DRIFTING){
			Vector3 posTarget = player.transform.position + movingPositionDelta;
			Vector3 posDiff = posTarget - transform.position;
			// Eases rather than snaps. With a 0.02 s step the camera covers 0.02*12.3 = 0.246 of
			// the remaining gap to the target each step.
			posDiff *= Time.deltaTime*12.3f;
			
			posTarget = transform.position + posDiff;
			
			if(posTarget.z < this.minimumPosition){
				posTarget.z = this.minimumPosition;
			}
			transform.position = posTarget;
		}
	
	}
	
	public void Reset(){
		transform.position = player.transform.position + startingPositionDelta;
	}
	
	public void SetMinimumPosition(float minimumPosition){
		this.minimumPosition = minimumPosition;
	}
}
