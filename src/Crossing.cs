/*
 * Flashes a crossing's two warning lights. RunIncomming alternates left and right, RunCrossing
 * blinks both together at twice the rate, and Stop turns them dark. Only the MeshRenderers of each
 * "on" object and its first child are toggled; the objects stay active.
 */
using UnityEngine;

public class Crossing : MonoBehaviour {

	public GameObject leftLightOn;
	public GameObject leftLightOff;
	public GameObject rightLightOn;
	public GameObject rightLightOff;
	
	/// <summary>
	/// Set only by the Run methods and Stop; FixedUpdate reads it each step to choose the pattern.
	/// </summary>
	FLASH_MODE mode;
	bool flashLights;
	
	enum FLASH_MODE{
		OFF,
		INCOMMING,
		CROSSING
	}
	
	// Use this for initialization
	void Start () {
		// All four objects are activated so the "off" lights show, while the "on" renderers start
		// hidden.
		leftLightOn.SetActive(true);
		leftLightOff.SetActive(true);
		rightLightOn.SetActive(true);
		rightLightOff.SetActive(true);
		
		leftLightOn.GetComponent<MeshRenderer>().enabled = false;
		leftLightOn.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().enabled = false;
		rightLightOn.GetComponent<MeshRenderer>().enabled = false;
		rightLightOn.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().enabled = false;
	}
	
	public void RunIncomming (){
		mode = FLASH_MODE.INCOMMING;
	}
	
	public void RunCrossing (){
		mode = FLASH_MODE.CROSSING;
	}
	
	public void Stop(){
		mode = FLASH_MODE.OFF;
		this.leftLightOn.GetComponent<MeshRenderer>().enabled = false;
		this.leftLightOn.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().enabled = false;
		this.rightLightOn.GetComponent<MeshRenderer>().enabled = false;
		this.rightLightOn.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().enabled = false;
	}
	
	void FixedUpdate(){
		
		if(mode == FLASH_MODE.INCOMMING){
			// Time.time*10 changes parity every 0.1 s. At 1.23 s, 12 is even and the left light
			// shows; at 1.31 s, 13 is odd and the right light shows.
			if((int)(Time.time*10)%2==0){
				this.leftLightOn.GetComponent<MeshRenderer>().enabled = true;
				this.leftLightOn.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().enabled = true;
				this.rightLightOn.GetComponent<MeshRenderer>().enabled = false;
				this.rightLightOn.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().enabled = false;
			}else{
				this.leftLightOn.GetComponent<MeshRenderer>().enabled = false;
				this.leftLightOn.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().enabled = false;
				this.rightLightOn.GetComponent<MeshRenderer>().enabled = true;
				this.rightLightOn.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().enabled = true;
			}
		}else if(mode == FLASH_MODE.CROSSING){
			// Doubling to 20 gives 0.05 s phases. At 1.23 s, 24 is even and both lights are on.
			if((int)(Time.time*20)%2==0){
				this.leftLightOn.GetComponent<MeshRenderer>().enabled = true;
				this.leftLightOn.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().enabled = true;
				this.rightLightOn.GetComponent<MeshRenderer>().enabled = true;
				this.rightLightOn.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().enabled = true;
			}else{
				this.leftLightOn.GetComponent<MeshRenderer>().enabled = false;
				this.leftLightOn.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().enabled = false;
				this.rightLightOn.GetComponent<MeshRenderer>().enabled = false;
				this.rightLightOn.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().enabled = false;
			}
		}
	}
}
