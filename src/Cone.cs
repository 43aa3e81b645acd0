/*
 * Plays the attached sound at the saved sfx volume when the player hits the cone. It deactivates
 * itself once it falls below y = -1. Reset stops its physics and returns it to the origin.
 */
using UnityEngine;

public class Cone : MonoBehaviour {

	public GameManager gm;

	AudioSource sound;

	// Use this for initialization
	void Start () {
		sound = GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	
	public void OnCollisionEnter(Collision collision) {
		if(collision.gameObject == gm.player.gameObject){
			sound.volume = PlayerPrefs.GetFloat("sfx volume");
			sound.Play();
	    }
	}
	
	public void Reset(){
		Rigidbody body = GetComponent<Rigidbody>();
		body.velocity = Vector3.zero;
		body.angularVelocity = Vector3.zero;
		body.Sleep();
		transform.position = new Vector3(0,0,0);
		transform.localRotation = Quaternion.Euler(0,0,0);
	}
	
	public void FixedUpdate () {
		if(transform.position.y < -1){
			gameObject.SetActive(false);
		}
	}
}
