using UnityEngine;

/// <summary>
/// Traffic car that slides along x and returns itself to its pool once it leaves the road.
/// </summary>
public class Car : MonoBehaviour {

	float speed;
	float direction;
	public float carLength;
	
	public GameManager gm;
	
	internal TrafficGenerator trafficOwner;
	
	AudioSource sound;
	float lastGlobalTimeScale =-1;
	
	
	// Use this for initialization
	void Start () {
		sound = GetComponent<AudioSource>();
	}
	
	public void Run(float speed, float direction){
		this.speed = speed;
		this.direction = direction;
	}
	
	public void Reset(){
		this.trafficOwner = null;
		this.direction = 0;
		this.speed = 0;
	}
	
	public void Stop(){
		GetComponent<ReusuableItem>().ReleaseMe();
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		
	
	}
	
	public void FixedUpdate () {
		float deltaTime = Time.deltaTime;
		if(gm.generatingMap){
			// While the map is being generated, a fixed simulated step replaces frame time.
			deltaTime = gm.simulatedDelta;
		}
		transform.position+= new Vector3(direction*speed*deltaTime,0,0);
		// Despawns once fully past the x = ±25 road edge plus its own length.
		if(transform.position.x < -25-this.carLength || transform.position.x > 25+this.carLength){
			Stop();
		}
		// Each car keeps the last time scale it applied, so every car follows a change in pitch.
		if(sound != null && lastGlobalTimeScale != Time.timeScale){
			sound.pitch = Time.timeScale;
			lastGlobalTimeScale = Time.timeScale;
		}
	}
}
