/*
 * Drives a player car in Unity. Update reads the pointer and moves mode from WAITING or RUNNING
 * into DRIFTING while the button is held, slowing the game, then back to RUNNING on release.
 * FixedUpdate turns the car toward desiredAngle, which it derives from the pointer, and pushes it
 * along driftAngle only while it overlaps floor-like triggers. Collision and trigger handlers keep
 * that floor count, collect gold, knock cones and start the DeathTask coroutine on a car hit or on
 * entering a river. Skins are swapped by moving one child between skinContainer and the game
 * manager's asset container, and the gold count and last skin are stored in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PlayerController : MonoBehaviour {
	internal enum PlayerMode {
		RUNNING,
		DRIFTING,
		WAITING,
		DEAD,
		DYING
	}

	internal PlayerMode mode = PlayerMode.WAITING;
	internal int goldAmount = 0;
	/// <summary>
	/// Starts unequal to goldAmount's initial 0, so the first FixedUpdate writes the gold text and
	/// triggers the spin.
	/// </summary>
	internal int lastGoldAmount = -1;
	/// <summary>
	/// Degrees per second of unscaled time for the gold icon. It jumps to 2000 when the count
	/// changes and decays back to 30.
	/// </summary>
	internal float goldSpinSpeed = 30f;
	/// <summary>
	/// Y of the rigidbody centre of mass applied in SetSkin. A negative value lowers it below the
	/// body origin.
	/// </summary>
	internal float centerOfMassOffset = -0.3f;

	public RectTransform imgLine;
	public TextMeshProUGUI currentScore;
	public GameObject txtGoldAmount;
	public GameObject goldIcon;
    public RectTransform imgMouseStart;
	public RectTransform imgMouseEnd;
	public GameManager gm;
	public SmokeGenerator smokeGeneratorPrefab;
	public Canvas canOverlay;
	public Image imgCars;
	public Image imgOptions;
	public GameObject arrow;
	public GameObject explosionMark;
    float maxSpeed;
	/// <summary>
	/// Yaw in degrees that FixedUpdate rotates the body toward.
	/// </summary>
	float desiredAngle;
	/// <summary>
	/// Yaw along which thrust is pushed. It is frozen to the current heading when a press starts
	/// and takes desiredAngle on release, so the car keeps its old course while aiming.
	/// </summary>
	float driftAngle;
	/// <summary>
	/// Impulse per physics step while grounded. It stays 0 until the first release sets 2, and
	/// Update checks it to decide whether to play "rev".
	/// </summary>
	internal float driftSpeed;
	public GameObject ears;
	public enum DEATH_TYPE {
		EXPLOSION,
		DROWNING
	}
	public GameObject skinContainer;
	Vector3 mouseStart;
	/// <summary>
	/// Number of floor-like trigger volumes currently overlapped. OnTriggerEnter and OnTriggerExit
	/// keep it, and thrust is applied only while it is above zero.
	/// </summary>
	int touchingFloorCount = 0;

	public RectTransform imgCircleButton;
	public RectTransform imgCircleZone;
	public GameObject joystickCenter;
	public GameObject joystickStick;
	public GameObject joystickBoxes;
	
	void Start() {
		Reset();
	}

	/// <summary>
	/// Restores physics, visuals and steering to the waiting state. Velocity and position are left
	/// as they are.
	/// </summary>
	public void Reset() {
		GetComponent<Rigidbody>().isKinematic = false;
		skinContainer.gameObject.SetActive(true);
		arrow.SetActive(false);
		explosionMark.SetActive(false);
		driftAngle = 0f;
		driftSpeed = 0f;
		desiredAngle = 0f;
		maxSpeed = 5f;
		transform.rotation = Quaternion.Euler(0f, 0f, 0f);
		mode = PlayerMode.WAITING;
	}

	/// <summary>
	/// Callers check mode for DEAD and DYING before calling, so one crash does not start a second
	/// coroutine.
	/// </summary>
	public void DoDeath(DEATH_TYPE deathType = DEATH_TYPE.EXPLOSION) {
		PlayerPrefs.SetInt("done intro", 1);
		StartCoroutine(DeathTask(deathType));
	}

	/// <summary>
	/// Explosion sets DEAD, which stops steering and thrust in FixedUpdate; drowning stays DYING so
	/// physics keeps pulling the car under, and sets DEAD once the sunk car is frozen.
	/// </summary>
	IEnumerator DeathTask(DEATH_TYPE deathType) {
		// All the effect parameters below are interpolated by progress, which runs from 0 to 1
		// over duration seconds.
		Color startColor = new Color(1f, 0.8f, 0f);
		Color endColor = new Color(0.42352942f, 0.16470589f, 0f);
		float growSpeed = 20f;
		float duration = 1f;
		float startAmount = 10f;
		float endAmount = 1f;
		float startSize = 0.6f;
		float endSize = 0.1f;
		float startPositionOffset = 0.4f;
		float endPositionOffset = 1.5f;
		// Restores normal speed, because a drift may have left the game slowed to 0.07.
		gm.SetGameSpeed(gm.defaultGameSpeed);
		// DYING makes the collision and river handlers ignore further hits while the coroutine
		// runs.
		mode = PlayerMode.DYING;

		imgMouseEnd.gameObject.SetActive(false);
        imgMouseStart.gameObject.SetActive(false);
		imgLine.gameObject.SetActive(false);
		
		if (deathType == DEATH_TYPE.EXPLOSION) {
			float startTime = Time.time;
			gm.PlaySound("death", 0f, 1f);
			mode = PlayerMode.DEAD;
			arrow.SetActive(false);
			GetComponent<Rigidbody>().isKinematic = true;
			skinContainer.gameObject.SetActive(false);
			explosionMark.SetActive(true);
			explosionMark.transform.position = transform.position + new Vector3(0f, -0f, 0f);
			// Each frame spawns pooled smoke puffs while the loop runs a < tempAmount. At progress
			// 0 that is 10 puffs of size 0.6 within ±0.4. At progress 0.5, tempAmount is 5.5 so 6
			// puffs are spawned, with size 0.35 and range ±0.95.
			do {
				float progress = (Time.time - startTime) / duration;
				// The last frame can pass duration, so progress is capped at 1 to keep the
				// interpolation inside its end values.
				progress = Mathf.Min(progress, 1f);
				float tempAmount = startAmount + (endAmount - startAmount) * progress;
				for (int a = 0; a < tempAmount; a++) {
					Color tempColor = new Color(startColor.r + (endColor.r - startColor.r) * progress, startColor.g + (endColor.g - startColor.g) * progress, startColor.b + (endColor.b - startColor.b) * progress);
					float tempPositionRange = startPositionOffset + (endPositionOffset - startPositionOffset) * progress;
					float tempSize = startSize + (endSize - startSize) * progress;
					Vector3 vOffset = new Vector3(gm.GetRandomFloat(-tempPositionRange, tempPositionRange), 0.5f + gm.GetRandomFloat(-tempPositionRange, tempPositionRange), gm.GetRandomFloat(-tempPositionRange, tempPositionRange));
					GameObject tempSmoke = gm.om.GetObjectByTag("smoke");
					tempSmoke.SetActive(true);
					tempSmoke.GetComponent<Smoke>().Reset();
					tempSmoke.GetComponent<MeshRenderer>().material.color = tempColor;
					tempSmoke.GetComponent<Smoke>().Run(transform.position + vOffset, 0f, gm.GetRandomFloat(tempSize, tempSize), growSpeed, 0.02f);
				}
				// Yields for one frame, so the puffs spread across frames.
				yield return 0;
			} while (Time.time - startTime < duration);
			yield return new WaitForSeconds(0.5f);
			gm.notice.gameObject.SetActive(true);
			gm.notice.Run();
			
		} else if (deathType == DEATH_TYPE.DROWNING) {
			gm.PlaySound("splash", 0f, 1f);
			// Adds 100 units of downward force once per frame until the car is below y = -3. The
			// coroutine keeps waiting for as long as it stays above that.
			while (transform.position.y > -3f) {
				GetComponent<Rigidbody>().AddForce(0f, -100f, 0f, ForceMode.Force);
				yield return 0f;
			}
			GetComponent<Rigidbody>().isKinematic = true;
			mode = PlayerMode.DEAD;
			gm.notice.gameObject.SetActive(true);
			gm.notice.Run();
		}		
	}

	/// <summary>
	/// Returns the CarSkin on the first child of skinContainer, or null when the container is
	/// empty.
	/// </summary>
	public CarSkin GetSkin() {
		CarSkin carSkin = null;
		if (skinContainer.transform.childCount > 0) {
			carSkin = skinContainer.transform.GetChild(0).gameObject.GetComponent<CarSkin>();
		}
		return carSkin;

	}

	/// <summary>
	/// Parks the current skin in the asset container, then looks up the new one there by child
	/// name. A name not found there makes Find return null, and the .gameObject access then throws.
	/// </summary>
	public void SetSkin(string skin) {
		if (skinContainer.transform.childCount > 0) {
			skinContainer.transform.GetChild(0).gameObject.SetActive(false);
			skinContainer.transform.GetChild(0).parent = gm.skinAssetsContainer.transform;
		}
		
		SetSkin(gm.skinAssetsContainer.transform.Find(skin).gameObject);
	}

	public void SetSkin(GameObject skin) {
		if (skinContainer.transform.childCount > 0) {
			skinContainer.transform.GetChild(0).gameObject.SetActive(false);
			skinContainer.transform.GetChild(0).parent = gm.skinAssetsContainer.transform;
		}

		// Strips "(Clone)" so that an instantiated copy saves the asset's own name.
		PlayerPrefs.SetString("last car skin", skin.name.Replace("(Clone)", string.Empty));

		skin.gameObject.SetActive(true);
		// The body is made kinematic, stopped and moved to the origin with no rotation, so the
		// skin is fitted in a known frame. The original pose and kinematic flag are restored at
		// the end.
		bool originalKinematic = GetComponent<Rigidbody>().isKinematic;
		GetComponent<Rigidbody>().isKinematic = true;
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		Vector3 originalPosition = transform.position;
		Quaternion originalRotation = transform.rotation;
		transform.position = new Vector3(0f, 0f, 0f);
		transform.rotation = Quaternion.Euler(0f, 0f, 0f);
		skin.transform.position = new Vector3(0f, 0f, 0f);
		skin.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
		skin.transform.parent = skinContainer.transform;
		// Finds the skin collider's centre in world space, scaled by the x scale only. The next
		// line moves the skin so that centre sits at the origin, then raises it by half the
		// collider height. For example, with center (0,0.5,0), size.y 1 and scale 2, newPosition
		// is (0,1,0) and the skin ends at (0,0,0).
		Vector3 newPosition = skin.gameObject.GetComponent<BoxCollider>().center * skin.transform.localScale.x + skin.transform.position;
		skin.transform.position = transform.position - newPosition + new Vector3(0f, skin.GetComponent<BoxCollider>().size.y * skin.transform.localScale.x / 2f, 0f);
		transform.position = transform.position + new Vector3(0f, 1f, 0f);
		// The body sits at the origin here, so this turns the skin half a turn about the car's own
		// vertical axis.
		skin.transform.RotateAround(Vector3.zero, Vector3.up, 180f);

		GetComponent<Rigidbody>().isKinematic = originalKinematic;
		// Reapplied after every skin change, because the skin's collider changes how the rigidbody
		// is set up.
		GetComponent<Rigidbody>().centerOfMass = new Vector3(0f, centerOfMassOffset, 0f);
		transform.position = originalPosition;
		transform.rotation = originalRotation;
	}

	public void SetGoldAmount(int amount) {
		goldAmount = amount;
		PlayerPrefs.SetInt("gold amount", goldAmount);
	}

	void Update() {
		
		// doPress becomes false when the ad panel is showing, or when a home-screen press lands on
		// the cars, sound or phone image. Such presses then never start a drift.
		bool doPress = true;
		
		Vector2 screenPointStart = new Vector2();
		
		// Input is processed only on the home screen or while running.
		if (gm.mode == GameManager.GAME_MODE.HOME_SCREEN || gm.mode == GameManager.GAME_MODE.RUNNING) {
			
			if (gm.panelMobileAd.activeSelf) {
				doPress = false;
			}
			
			if (gm.mode == GameManager.GAME_MODE.HOME_SCREEN && Input.GetMouseButton(0)) {
				GraphicRaycaster raycaster = canOverlay.GetComponent<GraphicRaycaster>();
				PointerEventData pointerData;
				EventSystem eventSystem = canOverlay.GetComponent<EventSystem>();
				pointerData = new PointerEventData(eventSystem);
				pointerData.position = Input.mousePosition;
				List<RaycastResult> results = new List<RaycastResult>();
				raycaster.Raycast(pointerData, results);

				foreach (RaycastResult result in results) {
					if (result.gameObject == imgCars.gameObject || result.gameObject == gm.imgSound.gameObject || result.gameObject == gm.imgPhone.gameObject) {
						doPress = false;
						break;
					}
				}

			}

			if (doPress) {
				if (Input.GetMouseButton(0)) {
					// A press begins a drift. "rev" only plays once driftSpeed is non-zero, that
					// is, after the first release.
					if (mode == PlayerMode.RUNNING || mode == PlayerMode.WAITING) {
						mode = PlayerMode.DRIFTING;
						gm.PlaySound("thump", 0f, 0.5f);
						if (driftSpeed > 0f) {
							gm.PlaySound("rev", 0f, 0.5f);
						}
						driftAngle = transform.rotation.eulerAngles.y;
						
						RectTransformUtility.ScreenPointToLocalPointInRectangle(gm.canMain.GetComponent<RectTransform>(), new Vector2(Input.mousePosition.x, Input.mousePosition.y), Camera.main, out screenPointStart);
						// Drag origin in viewport units from 0 to 1. The joystick visuals and
						// Android steering measure from it.
						mouseStart = Camera.main.ScreenToViewportPoint(Input.mousePosition);
						// Slows the game while the player aims.
						gm.SetGameSpeed(0.07f);

						arrow.SetActive(true);
					} else if (mode == PlayerMode.DRIFTING) {
						screenPointStart = new Vector2();
						Vector2 joyStickPoint = new Vector2();
						RectTransformUtility.ScreenPointToLocalPointInRectangle(gm.canMain.GetComponent<RectTransform>(), new Vector2(Input.mousePosition.x, Input.mousePosition.y), Camera.main, out screenPointStart);
						RectTransformUtility.ScreenPointToLocalPointInRectangle(gm.canMain.GetComponent<RectTransform>(), RectTransformUtility.WorldToScreenPoint(Camera.main, transform.position), Camera.main, out joyStickPoint);

						
						Vector2 mouseFinish = Camera.main.ScreenToViewportPoint(Input.mousePosition);

						
						
						
						// vDiff is the start point minus the current point, capped at length 0.5.
						// For example, a drag of (0.6,0.8) gives (-0.6,-0.8), whose length 1 is
						// cut to (-0.3,-0.4).
						Vector2 vDiff = new Vector2(mouseStart.x - mouseFinish.x, mouseStart.y - mouseFinish.y);

						vDiff = vDiff.normalized * Mathf.Min(vDiff.magnitude, 0.5f);

						// The stick tilts up to 30 degrees per axis, from 0.5 × 60. Each box moves
						// by vDiff times 0.2 times its sibling index, so the child at index 3
						// moves 0.6 × vDiff.
						joystickStick.transform.rotation = Quaternion.Euler(new Vector3(-vDiff.y, 0f, vDiff.x) * 60f);
						foreach (Transform child in joystickBoxes.transform) {
                            child.localPosition = new Vector3(-vDiff.x * (child.GetSiblingIndex() * 0.2f), child.localPosition.y, -vDiff.y * (child.GetSiblingIndex() * 0.2f));
						}
						vDiff = joyStickPoint - imgMouseEnd.anchoredPosition;
					}
				} else if (mode == PlayerMode.DRIFTING) {
					mode = PlayerMode.RUNNING;
					joystickStick.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
					foreach (Transform child in joystickBoxes.transform) {
						child.localPosition = new Vector3(0f, child.localPosition.y, 0f);
					}
					arrow.SetActive(false);
					
					// Rewinds the game manager's fifth AudioSource. The drift branch further down
					// keeps it cycling between 0.1 and 0.3 seconds at low volume.
					gm.GetComponents<AudioSource>()[4].time = 0.1f;
					if (driftSpeed == 0f) {
						gm.PlaySound("rev", 0f, 0.5f);
					}
					driftSpeed = 2f;
					driftAngle = desiredAngle;
					gm.SetGameSpeed(gm.defaultGameSpeed);
				}
			}

			if (mode == PlayerMode.DRIFTING && driftSpeed > 0f) {
				gm.GetComponents<AudioSource>()[4].volume = PlayerPrefs.GetFloat("sfx volume") * 0.1f;
				if (gm.GetComponents<AudioSource>()[4].time > 0.3f) {
					gm.GetComponents<AudioSource>()[4].time = 0.1f;
				}
			} else {
				gm.GetComponents<AudioSource>()[4].volume = PlayerPrefs.GetFloat("sfx volume") * 0.6f;
			}

		}
		
		
	}

	void FixedUpdate() {
		// Resets the ears' world rotation every step, so they do not turn with the car.
		ears.transform.rotation = Quaternion.Euler(0f, 0f, 0f);

		if (goldAmount != lastGoldAmount) {
			goldSpinSpeed = 2000f;
			txtGoldAmount.GetComponent<TextMeshProUGUI>().text = goldAmount.ToString();
			lastGoldAmount = goldAmount;
		}

		// Decays as 2000 × 0.95ⁿ and reaches the 30 floor after about 82 fixed steps.
		if (goldSpinSpeed > 30f) {
			goldSpinSpeed *= 0.95f;
			if (goldSpinSpeed < 30f) {
				goldSpinSpeed = 30f;
			}
		}

		// Uses unscaled time so the slow motion does not slow the spin.
		goldIcon.transform.localRotation = Quaternion.Euler(goldIcon.transform.localRotation.eulerAngles.x, goldIcon.transform.localRotation.eulerAngles.y + Time.unscaledDeltaTime * goldSpinSpeed, goldIcon.transform.localRotation.eulerAngles.z);
		
		if (Application.platform == RuntimePlatform.Android) {
			if (mode == PlayerMode.DRIFTING) {
				// On Android the heading comes from the drag between mouseStart and the touch.
				// Drags shorter than 0.025 viewport units keep the previous heading, so a tap does
				// not steer.
				Vector2 mouseFinish = Camera.main.ScreenToViewportPoint(Input.mousePosition);
				// With camera yaw 0, a purely downward drag gives atan2 = 90, so desiredAngle =
				// -(90 + 90) = -180.
				float angle = AngleBetweenTwoPoints(mouseStart, mouseFinish);

				Vector2 drag = new Vector2(mouseFinish.x - mouseStart.x, mouseFinish.y - mouseStart.y);
				float magnitude = Mathf.Sqrt((drag.x * drag.x) + (drag.y * drag.y));

				if (magnitude > 0.025f) {
					angle += 90f;
					angle -= Camera.main.transform.rotation.eulerAngles.y;
					desiredAngle = -angle;
				}
			}
		} else {
			if (mode == PlayerMode.DRIFTING) {
				// On other platforms the heading comes from the car's viewport point toward the
				// mouse. With a mouse to the right of the car and camera yaw 0, the angle is 180
				// and desiredAngle is -270, the same as 90.
				Vector2 screenPoint = Camera.main.WorldToViewportPoint(transform.position);
				Vector2 mouse = Camera.main.ScreenToViewportPoint(Input.mousePosition);
				float angle = AngleBetweenTwoPoints(screenPoint, mouse);

				angle += 90f;
				angle -= Camera.main.transform.rotation.eulerAngles.y;
				desiredAngle = -angle;
			}
		}
		
		if (mode != PlayerMode.DEAD) {
			// DeltaAngle returns current minus desired in [-180,180]. Subtracting it scaled by
			// deltaTime × 50 closes that fraction of the gap each step: a 0.02 s step gives 1, so
			// the heading reaches desiredAngle at once, and a 0.01 s step closes half.
			float offsetAngle = Mathf.DeltaAngle(desiredAngle, transform.rotation.eulerAngles.y);
			offsetAngle = offsetAngle * Time.deltaTime * 50f;

			transform.rotation = Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y - offsetAngle, transform.rotation.eulerAngles.z));

			
            if (touchingFloorCount > 0) {
                // Sin and cos of the yaw give the ground direction, so a driftAngle of 90 pushes
                // along +x with impulse driftSpeed.
                Vector3 tempMovement = new Vector3(Mathf.Sin(driftAngle * Mathf.Deg2Rad), 0f, Mathf.Cos(driftAngle * Mathf.Deg2Rad));
                GetComponent<Rigidbody>().AddForce(tempMovement.x * driftSpeed, 0f, tempMovement.z * driftSpeed, ForceMode.Impulse);				
            }
            // The cap applies to the whole velocity, falling speed included.
            if (GetComponent<Rigidbody>().velocity.magnitude > maxSpeed) {
                GetComponent<Rigidbody>().velocity = GetComponent<Rigidbody>().velocity.normalized * maxSpeed;
            }			
		}
	}

	void OnCollisionEnter(Collision collision) {
		if (collision.collider.gameObject.CompareTag("Cone")) {
			// Gives the cone an instant velocity change of 15 along the direction from the cone to
			// the car.
			collision.collider.gameObject.GetComponent<Rigidbody>().AddForce((transform.position - collision.collider.gameObject.transform.position).normalized * 15f, ForceMode.VelocityChange);
		} else if (collision.collider.gameObject.CompareTag("Car")) {
			if (mode != PlayerMode.DEAD && mode != PlayerMode.DYING) {
				DoDeath(DEATH_TYPE.EXPLOSION);
			}
		} else if (collision.collider.gameObject.CompareTag("Log")) {
			if (collision.collider.gameObject.name.IndexOf("Leaf") != -1) {
				gm.PlaySound("leaf", 0f, 1f);
			} else {
				gm.PlaySound("wood" + gm.rand.Next(1, 4), 0f, 0.5f);
			}
		}
	}

    void OnTriggerEnter(Collider other) {
		// Every tag listed here must match the list in OnTriggerExit exactly, or
		// touchingFloorCount drifts away from the true overlap count.
		if (other.gameObject.CompareTag("Floor") || other.gameObject.CompareTag("Log") || other.gameObject.CompareTag("Road") || other.gameObject.CompareTag("Median") || other.gameObject.CompareTag("TrainTrack")) {
			touchingFloorCount++;
		} else if (other.gameObject.CompareTag("Gold")) {
			SetGoldAmount(goldAmount + 1);
			PlayerPrefs.SetInt("gold amount", goldAmount);
			other.gameObject.GetComponent<Gold>().DoPickup();
        } else if (other.gameObject.CompareTag("River")) {
            // Splashes start at the car's x, but at the river's height plus 0.1 and at the river's
            // z.
            Vector3 vPosition = new Vector3(transform.position.x, other.gameObject.transform.position.y + 0.1f, other.gameObject.transform.position.z);
			if (mode != PlayerMode.DEAD && mode != PlayerMode.DYING) {
				// Only the first river entry while alive spawns 20 pooled splashes with random
				// launch velocity and spin.
				for (int a = 0; a < 20; a++) {
					GameObject waterSplash = gm.om.GetObjectByTag("water splash");
					waterSplash.SetActive(true);
					waterSplash.GetComponent<Rigidbody>().velocity = Vector3.zero;
					waterSplash.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
					waterSplash.transform.position = vPosition;
					float range = 5.1f;
					float range2 = 10.1f;
					waterSplash.GetComponent<Rigidbody>().AddForce(gm.GetRandomFloat(-range, range), gm.GetRandomFloat(2f, range2), gm.GetRandomFloat(-range, range), ForceMode.VelocityChange);
					waterSplash.GetComponent<Rigidbody>().AddTorque(gm.GetRandomFloat(-range, range), gm.GetRandomFloat(-range, range), gm.GetRandomFloat(-range, range), ForceMode.VelocityChange);
				}
				DoDeath(DEATH_TYPE.DROWNING);
			}
			
		}
	}

	void OnTriggerExit(Collider other) {
		if (other.gameObject.CompareTag("Floor") || other.gameObject.CompareTag("Log") || other.gameObject.CompareTag("Road") || other.gameObject.CompareTag("Median") || other.gameObject.CompareTag("TrainTrack")) {
			touchingFloorCount--;
		}
	}

	/// <summary>
	/// Returns the angle in degrees of the vector from b to a, measured from +x, in the range -180
	/// to 180.
	/// </summary>
	float AngleBetweenTwoPoints(Vector3 a, Vector3 b) {
		return Mathf.Atan2(a.y - b.y, a.x - b.x) * Mathf.Rad2Deg;
	}

}
