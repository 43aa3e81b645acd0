/*
 * Runs the car picker. Run sorts the skins into one row (flagged-unlocked first, then the current
 * skin, then the rest) and places each skin in a pooled wrapper under carContainer, spaced
 * carSpacing apart. FixedUpdate turns horizontal drags into selection changes and slides and
 * scales the row toward the chosen car. The unlock state is read from PlayerPrefs keys built from
 * each skin's object name with "(Clone)" removed. Stop takes the wrappers and skins apart and
 * restores the home screen UI; BtnBackClick and BtnConfirmClick call it and then switch gm.mode to
 * HOME_SCREEN.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class CarSelection : MonoBehaviour {
	
	const float carSpacing = 3;
	
	public GameObject carContainer;
	public GameManager gm;
	
	public GameObject selectedCar;
	
	List<GameObject> displayedCars;
	
	public Image panPrizeOverlay;
	public Image imgCarConfirm;
	public Image imgBuy;
	
	public GameObject imgBackButton;
	
	public GameObject buttonContainer;
	
	public Text txtItemName;
	
	public GameObject imgLock;
	
	
	
	
	Vector3 mouseStart;
	
	// Use this for initialization
	void Start () {
	
	}
	
	public void Run(){
		this.gm.tut.gameObject.SetActive(false);
		imgBuy.gameObject.SetActive(false);
		this.imgBackButton.SetActive(true);
		this.buttonContainer.SetActive(false);
		this.gm.logo.gameObject.SetActive(false);
		this.imgCarConfirm.gameObject.SetActive(true);
		this.gm.txtCurrentScore.gameObject.SetActive(false);
		this.gm.txtBest.gameObject.SetActive(false);
		txtItemName.gameObject.SetActive(true);
		this.panPrizeOverlay.gameObject.SetActive(true);
		
		displayedCars = new List<GameObject>();
		
		// Despite its name, lockedSkins becomes the whole ordered list: every skin is moved out of
		// unlockedSkins. Flag 1 goes to the front, so unlocked skins end up reversed, and others
		// go to the back. For A(1), B(0), C(1), D(0) the list is C, A, B, D.
		List<CarSkin> lockedSkins = new List<CarSkin>();
		List<CarSkin> unlockedSkins = new List<CarSkin>(this.gm.skins.ToArray());
		for(int i=0;i<unlockedSkins.Count;i++){
			int status = PlayerPrefs.GetInt("CAR_SKIN_"+unlockedSkins[i].gameObject.name.Replace("(Clone)",string.Empty)+"_UNLOCKED",0);
			if(status == 1){
				lockedSkins.Insert(0, unlockedSkins[i]);
				unlockedSkins.RemoveAt(i);
				i--;
			}else{
				lockedSkins.Add(unlockedSkins[i]);
				unlockedSkins.RemoveAt(i);
				i--;
			}
		}
		
		CarSkin currentSkin = null;
		// The player's skin is taken out and put back just before the first skin whose flag is 0.
		// Continuing the example with current skin A: C, B, D becomes C, A, B, D.
		for(int i=0;i<lockedSkins.Count;i++){
			if(lockedSkins[i].PrettyName == this.gm.player.GetSkin().PrettyName){
				currentSkin = lockedSkins[i];
				lockedSkins.RemoveAt(i);
				break;
			}
		}
		for(int i=0;i< lockedSkins.Count;i++){
			int unlocked = PlayerPrefs.GetInt("CAR_SKIN_"+lockedSkins[i].gameObject.name.Replace("(Clone)",string.Empty)+"_UNLOCKED",0);
			if(unlocked == 0){
				lockedSkins.Insert(i,currentSkin);
				break;
			}
		}
		if(currentSkin != null && !lockedSkins.Contains(currentSkin)){
			lockedSkins.Add(currentSkin);
		}
		
		// Puts the row 60 units along the main camera's forward axis.
		transform.position = Camera.main.transform.transform.position + (Camera.main.transform.forward*60);
		// adjust for car offset from center
		transform.position += new Vector3(0.5f,0,0);
			

		for(int i=0;i<lockedSkins.Count;i++){
			GameObject skinReal = lockedSkins[i].gameObject;
			GameObject skinWrapper = gm.om.GetObjectByTag("car wrapper");
			skinReal.SetActive(true);
			skinWrapper.SetActive(true);
			skinReal.transform.parent = skinWrapper.transform;
			skinWrapper.transform.parent = this.carContainer.transform;
			// The wrapper order matches displayedCars, which FixedUpdate relies on when it turns
			// the selection into a target position.
			skinWrapper.transform.localPosition = new Vector3(i*carSpacing,0,0);
			skinWrapper.transform.localRotation = Quaternion.Euler(0,0,0);
			skinReal.transform.localPosition = new Vector3(0,0,0);
			if(lockedSkins[i] == currentSkin){
				selectedCar = skinWrapper;
				txtItemName.text = skinReal.GetComponent<CarSkin>().PrettyName;
				int prizeStatus = PlayerPrefs.GetInt("CAR_SKIN_"+selectedCar.transform.GetChild(0).gameObject.name.Replace("(Clone)",string.Empty)+"_UNLOCKED",0);
				if(prizeStatus == 1){
					imgLock.gameObject.SetActive(false);
				}else{
					imgLock.gameObject.SetActive(true);
				}
			}
			displayedCars.Add(skinWrapper);
		}
		
	
	}
	
	public void Reset(){
		
	}
	
	public void Stop(){
		// Each pass detaches child 0 from the container, so i-- keeps the index at 0 until
		// childCount reaches zero. The skin is also detached from its wrapper and deactivated.
		for(int i=0;i<this.carContainer.transform.childCount;i++){
			GameObject car = this.carContainer.transform.GetChild(i).gameObject;
			car.transform.localScale = new Vector3(1,1,1);
			car.transform.localPosition = new Vector3(0,0,0);
			car.transform.localRotation = Quaternion.Euler(0,0,0);
			car.transform.parent = null;
			car.transform.GetChild(0).gameObject.SetActive(false);
			car.transform.GetChild(0).transform.parent = null;
			car.SetActive(false);
			i--;
		}
		this.gm.om.SetObjectsInactive("note");
		this.imgBuy.gameObject.SetActive(false);
		this.imgBackButton.SetActive(false);
		this.buttonContainer.SetActive(true);
		this.gm.logo.gameObject.SetActive(true);
		this.selectedCar = null;
		imgCarConfirm.gameObject.SetActive(false);
		this.panPrizeOverlay.gameObject.SetActive(false);
		txtItemName.gameObject.SetActive(false);
		this.imgLock.gameObject.SetActive(false);
	}
	
	public void BtnBackClick(){
		Stop();
		gm.mode = GameManager.GAME_MODE.HOME_SCREEN;
		gameObject.SetActive(false);
	}
	
	public void BtnBuyClick(){
		if(selectedCar != null){
			this.gm.pm.BuyCar(selectedCar.transform.GetChild(0).gameObject.name.Replace("(Clone)", string.Empty));
		}
	}
	
	public void BtnConfirmClick(){
		// An active lock image means the selected skin is not unlocked, so confirming does
		// nothing. Otherwise the skin asset with the same PrettyName is applied to the player.
		if(!imgLock.gameObject.activeSelf){
			for(int i=0;i < gm.skinAssetsContainer.transform.childCount;i++){
				GameObject skin = gm.skinAssetsContainer.transform.GetChild(i).gameObject;
				if(skin.GetComponent<CarSkin>().PrettyName == selectedCar.GetComponentInChildren<CarSkin>().PrettyName){
					gm.player.SetSkin(skin);
					break;
				}
			}
			Stop();
			this.gm.mode = GameManager.GAME_MODE.HOME_SCREEN;
			gameObject.SetActive(false);
		}
	}
	
	public void UpdateSelectedCarLockStatus(){
		int prizeStatus = PlayerPrefs.GetInt("CAR_SKIN_"+selectedCar.transform.GetChild(0).gameObject.name.Replace("(Clone)",string.Empty)+"_UNLOCKED",0);
		if(prizeStatus == 1){
			imgLock.gameObject.SetActive(false);
			this.imgCarConfirm.gameObject.SetActive(true);
			this.imgBuy.gameObject.SetActive(false);
		}else{
			imgLock.gameObject.SetActive(true);
			this.imgCarConfirm.gameObject.SetActive(false);
			// On any other platform the buy button stays hidden for a locked car.
			if(Application.platform == RuntimePlatform.Android || Application.isEditor){
				this.imgBuy.gameObject.SetActive(true);
			}
		}
	}
	
	public void FixedUpdate(){
		if(this.selectedCar != null){
			// A queued continue acts like pressing confirm and is used up here.
			if(gm.continueQueued){
				BtnConfirmClick();
				gm.continueQueued = false;
			}
			if(Input.GetMouseButton(0)){
				// A zero mouseStart means no drag is in progress, so the first held frame records
				// the drag's origin in viewport space.
				if(mouseStart == Vector3.zero){
					mouseStart = Camera.main.ScreenToViewportPoint(Input.mousePosition);
				}
				Vector3 vpCoord = Camera.main.ScreenToViewportPoint(Input.mousePosition);
				Vector3 diff  = vpCoord - mouseStart;
				// A right drag of more than a tenth of the screen width selects the previous car,
				// and a left drag selects the next one. Resetting mouseStart means each further
				// 0.1 of drag moves by one more car.
				if(Mathf.Abs(diff.x) > 0.1f){
					int index = selectedCar.transform.GetSiblingIndex(); 
					if(diff.x>0){
						if(index-1 > -1){
							index--;
							selectedCar = selectedCar.transform.parent.GetChild(index).gameObject;
							txtItemName.text = selectedCar.transform.GetChild(0).GetComponent<CarSkin>().PrettyName;
							this.UpdateSelectedCarLockStatus();
						}
					}else{
						if(index+1 < selectedCar.transform.parent.childCount){
							index++;
							selectedCar = selectedCar.transform.parent.GetChild(index).gameObject;
							txtItemName.text = selectedCar.transform.GetChild(0).GetComponent<CarSkin>().PrettyName;
							this.UpdateSelectedCarLockStatus();
						}
					}
					
					mouseStart = vpCoord;
				}
			}else{
				mouseStart = Vector3.zero;
			}
			

			// The container moves a tenth of the way to -index*carSpacing each step. With the
			// selection at index 2 the target is -6, so from 0 it moves to -0.6.
			float targetPos = displayedCars.IndexOf(this.selectedCar)*-carSpacing;
			
			float posDiff = targetPos - this.carContainer.transform.localPosition.x;
			posDiff *= .1f;
			this.carContainer.transform.localPosition+= new Vector3(posDiff ,0,0);
			for(int i=0;i<carContainer.transform.childCount;i++){
				GameObject car = carContainer.transform.GetChild(i).gameObject;
				if(car == selectedCar){
					// make state bigger
					if(car.transform.localScale.x < 2){
						// The selected car grows at 3 units per second until its scale passes 2.
						// The others shrink until they drop to 0.8.
						car.transform.localScale+= new Vector3(3.0f*Time.deltaTime,3.0f*Time.deltaTime,3.0f*Time.deltaTime);
					}
				}else{
					// shrink
					if(car.transform.localScale.x > 0.8f){
						car.transform.localScale-= new Vector3(3.0f*Time.deltaTime,3.0f*Time.deltaTime,3.0f*Time.deltaTime);
					}
				}
				// The position is set again every step, so the rotation and the centering shift
				// below do not build up over time.
				car.transform.localPosition = new Vector3(i*carSpacing,0,0);
				car.transform.Rotate(0,60.0f*Time.deltaTime,0);
				
				GameObject skin = car.transform.GetChild(0).gameObject;
				
				// Offsets the wrapper by the gap between it and the skin's collider center, plus
				// 0.5 on x, so the visible car spins around its own middle.
				car.transform.position -= (skin.GetComponent<BoxCollider>().bounds.center - car.transform.position) + new Vector3(0.5f,0,0);
			}
		}
	}
}
