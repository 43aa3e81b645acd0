/*
 * Plays the prize machine reward sequence as one coroutine started by Run. It shows the overlay
 * and play button and waits for BtnPlayMachineClick. It then charges 100 gold, spins the knob,
 * shakes the prizes and pops the winning prize toward the camera. After that it flashes the
 * screen, rains confetti, unlocks a random locked car skin and spins it in front of the camera
 * until the game manager queues a continue. CleanUp stops the confetti through the shared ending
 * flag and stored coroutine handle, and the object then deactivates itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using ExtensionMethods;

public class PrizeMachine : MonoBehaviour {
    public GameManager gm;

    private Coroutine confettiThread;
    /// <summary>
    /// When true, RainConfetti stops spawning new pieces; it is cleared before confetti starts and
    /// set by CleanUp.
    /// </summary>
    private bool ending;

    bool clickedPlay;


    public GameObject txtNewMessage;
    public GameObject txtItemName;
    public GameObject imgContinue;
    public GameObject finger;
    public GameObject panPrizeOverlay;
    public GameObject imgPlayMachine;
    public GameObject winningPrize;
    public GameObject knob;
    public GameObject prizeMachineInner;
    public Image flash;

    // Use this for initialization
    void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {
        
	}

    /// <summary>
    /// Hides every piece of the machine UI and drops any pending play click; finger is optional and
    /// only touched when assigned.
    /// </summary>
    public void Reset() {
        txtItemName.SetActive(false);
        txtNewMessage.SetActive(false);
        panPrizeOverlay.SetActive(false);
        winningPrize.SetActive(false);
        imgPlayMachine.SetActive(false);
        prizeMachineInner.SetActive(false);
        clickedPlay = false;

        if (finger != null)
            finger.SetActive(false);
        imgPlayMachine.SetActive(false);
    }

    public void Run() {
        StartCoroutine(Task());
    }

    /// <summary>
    /// Fades the overlay's Image alpha from 0 toward 1 over one second with EaseOutExpo, keeping
    /// its RGB and updating once per frame.
    /// </summary>
    IEnumerator FadeInOverlay(GameObject overlay) {
        float duration = 1f;
        float progress = 0f;
        float startTime = Time.time;
        while ((Time.time - startTime) < duration) {
            progress = (Time.time - startTime) / duration;
            float val = EasingFunction.EaseOutExpo(0f, 1f, progress);
            overlay.GetComponent<Image>().color = new Color(overlay.GetComponent<Image>().color.r, overlay.GetComponent<Image>().color.g, overlay.GetComponent<Image>().color.b, val);
            yield return 0;
        }

        yield return 0;
    }

    public void BtnPlayMachineClick() {
        clickedPlay = true;
    }

    /// <summary>
    /// Collects skins whose CAR_SKIN_&lt;name&gt;_UNLOCKED preference is 0 or missing, with any
    /// "(Clone)" suffix stripped, so Cop(Clone) reads CAR_SKIN_Cop_UNLOCKED. It shuffles them by
    /// repeated random removal and returns the first, or null when none is locked.
    /// </summary>
    public GameObject GetAvailablePrize() {

        GameObject prize = null;
        // get a list of locked prizes
        List<GameObject> locked = new List<GameObject>();
        List<GameObject> shuffled = new List<GameObject>();

        for (int i = 0; i < gm.skins.Count; i++) {
            if (PlayerPrefs.GetInt("CAR_SKIN_" + gm.skins[i].name.Replace("(Clone)", string.Empty) + "_UNLOCKED", 0) == 0) {
                locked.Add(gm.skins[i].gameObject);
            }
        }

        // randomly shuffle it
        while (locked.Count > 0) {
            int index = gm.rand.Next(0, locked.Count);
            shuffled.Add(locked[index]);
            locked.RemoveAt(index);
        }

        if (shuffled.Count > 0) {
            prize = shuffled[0];
        }

        return prize;
    }

    IEnumerator Task() {
        // Base local positions of the prize container's children, captured on the first shake pass
        // so later frames jitter around fixed points instead of drifting.
        List<Vector3> originalPosition = new List<Vector3>();

        gm.music.volume = 0f;

        gm.txtCurrentScore.gameObject.SetActive(false);
		gm.txtBest.gameObject.SetActive (false);
        gm.HideContinueButton();
        panPrizeOverlay.SetActive(true);
        winningPrize.SetActive(true);
        // Fixed start pose for the winning prize; the x of 0.602 is also the start value of the
        // push-out ease below.
        winningPrize.transform.localPosition = new Vector3(0.602f, -4.9f, -0.131f);
        winningPrize.transform.localScale = new Vector3(1.700001f, 1.48f, 2f);
        panPrizeOverlay.GetComponent<Image>().color = new Color(panPrizeOverlay.GetComponent<Image>().color.r, panPrizeOverlay.GetComponent<Image>().color.g, panPrizeOverlay.GetComponent<Image>().color.b, 1f);
        imgPlayMachine.SetActive(true);
        transform.position = Camera.main.transform.position + Camera.main.transform.forward * 60f;
        prizeMachineInner.SetActive(true);

        // Polls once per frame until BtnPlayMachineClick sets the flag, then clears it so the next
        // run waits for a fresh click.
        while (clickedPlay == false) {
            yield return 0;
        }
        clickedPlay = false;

		gm.PlaySound ("prize 1", 0f, 1f);

        imgPlayMachine.SetActive(false);
        gm.player.SetGoldAmount(gm.player.goldAmount - 100);

        float startTime = Time.time;

        yield return new WaitForSeconds(2f);

        knob.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

        // Three chained 179-degree X turns of one second each, with every callback snapping the
        // knob back to zero first. Nothing waits on this, so the knob turns while the shake runs.
        knob.transform.AnimateLocalRotation(new Vector3(179f, 0f, 0f), 1f, EasingFunction.Ease.Linear, ExtensionMethods.MyExtensions.VectorTarget.X, (Transform t) => {
            knob.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

            knob.transform.AnimateLocalRotation(new Vector3(179f, 0f, 0f), 1f, EasingFunction.Ease.Linear, ExtensionMethods.MyExtensions.VectorTarget.X, (Transform t2) => {
                knob.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

                knob.transform.AnimateLocalRotation(new Vector3(179f, 0f, 0f), 1f, EasingFunction.Ease.Linear, ExtensionMethods.MyExtensions.VectorTarget.X, null);
            });
        });

        // create a shake
        startTime = Time.time;
        // Amplitude falls linearly from 0.3 to 0 over 3.4 s: at 1.7 s progress is 0.5, so each
        // axis gets a random offset between -0.15 and 0.15.
        float duration = 3.4f;
        float progress = 0f;

        do {
            for (int i = 0; i < transform.Find("PrizeMachineInner/PrizeContainer").childCount; i++) {
                progress = (Time.time - startTime) / duration;
                progress = Mathf.Min(progress, 1f);

                float amount = (1f - progress);
                amount *= 0.3f;

                GameObject prize = transform.Find("PrizeMachineInner/PrizeContainer").GetChild(i).gameObject;
                if (originalPosition.Count < transform.Find("PrizeMachineInner/PrizeContainer").childCount) {
                    originalPosition.Add(prize.transform.localPosition);
                }

                float randX = gm.GetRandomFloat(-amount, amount);
                float randY = gm.GetRandomFloat(-amount, amount);
                float randZ = gm.GetRandomFloat(-amount, amount);

                prize.transform.localPosition = new Vector3(originalPosition[i].x + randX, originalPosition[i].y + randY, originalPosition[i].z + randZ);
            }

            yield return 0;
        } while ((Time.time - startTime) < duration);

        // push it out
        startTime = Time.time;
        duration = 1f;

        do {
            progress = (Time.time - startTime) / duration;
            progress = Mathf.Min(progress, 1f);

            float val = EasingFunction.EaseOutBounce(0.602f, 2.783f, progress);
            winningPrize.transform.localPosition = new Vector3(val, winningPrize.transform.localPosition.y, winningPrize.transform.localPosition.z);
            yield return 0;
        } while ((Time.time - startTime) < duration);

        yield return new WaitForSeconds(0.5f);

        // Target is 70% of the way from the prize to a point offset from the camera, so a start of
        // (0,0,0) and a camera point of (10,0,0) give (7,0,0). Position and uniform scale from 1
        // to 15 ease together over 0.6 s.
        Vector3 vStart = winningPrize.transform.position;
        Vector3 vEnd = Camera.main.transform.position + new Vector3(-0.4f, 1f, 0f);
        Vector3 vDelta = vEnd - vStart;
        vDelta *= 0.7f;
        vEnd = vStart + vDelta;
        startTime = Time.time;
        duration = 0.6f;

        do {
            progress = (Time.time - startTime) / duration;
            progress = Mathf.Min(progress, 1f);

            float valX = EasingFunction.EaseOutExpo(vStart.x, vEnd.x, progress);
            float valY = EasingFunction.EaseOutExpo(vStart.y, vEnd.y, progress);
            float valZ = EasingFunction.EaseOutExpo(vStart.z, vEnd.z, progress);
            winningPrize.transform.position = new Vector3(valX, valY, valZ);

            // scale the object
            float scale = EasingFunction.EaseOutExpo(1f, 15f, progress);
            winningPrize.transform.localScale = new Vector3(scale, scale, scale);
            yield return 0;
        } while ((Time.time - startTime) < duration);

        yield return new WaitForSeconds(0.5f);

        transform.Find("PrizeMachineInner").gameObject.SetActive(false);

        StartCoroutine(FlashScreen());

        // ending must be false before RainConfetti starts or nothing spawns; the handle is kept so
        // CleanUp can stop it.
        ending = false;
        confettiThread = StartCoroutine(RainConfetti());
        winningPrize.SetActive(false);
        gm.PlaySound("open prize", 0f, 1f);
        txtNewMessage.SetActive(true);
        txtItemName.SetActive(true);
        gm.ShowContinueButton(true);

        GameObject car = GetAvailablePrize();
        txtItemName.GetComponent<Text>().text = car.GetComponent<CarSkin>().PrettyName;

        // active the car skin
        PlayerPrefs.SetInt("CAR_SKIN_" + car.gameObject.name.Replace("(Clone)", string.Empty) + "_UNLOCKED", 1);
        car.SetActive(true);

        // Equips the first asset in skinAssetsContainer whose PrettyName matches the won car.
        for (int i = 0; i < gm.skinAssetsContainer.transform.childCount; i++) {
            GameObject skin = gm.skinAssetsContainer.transform.GetChild(i).gameObject;
            if (skin.GetComponent<CarSkin>().PrettyName == car.GetComponent<CarSkin>().PrettyName) {
                gm.player.SetSkin(skin);
                break;
            }
        }

        // Turned around and doubled for display; both changes are undone after the loop.
        car.transform.Rotate(0f, 180f, 0f);
        car.transform.localScale *= 2f;

        // turnSpeed is degrees per frame and decays by 5 per second while above 1, so 10 reaches
        // about 1 after roughly 1.8 s. The car is kept 65 units ahead of the camera and centered
        // every frame. A queued continue is consumed, confetti is cleaned up and the loop exits.
        float turnSpeed = 10f;
        while (true) {
            
            if (turnSpeed > 1f) {
                turnSpeed -= 1f * (Time.deltaTime * 5f);
            }
            car.transform.Rotate(0f, -turnSpeed, 0f);
            car.transform.position = Camera.main.transform.position + Camera.main.transform.forward * 65f;
            gm.CenterObject(car);
            if (gm.continueQueued == true) {
                gm.continueQueued = false;

                startTime = Time.time;
                yield return StartCoroutine(CleanUp());
                break;
            }
            yield return 0;
        }

        // Teardown restores the car's scale, rotation and position, hides it, restores sound and
        // score UI, and deactivates the machine.
        txtItemName.gameObject.SetActive(false);
        txtNewMessage.gameObject.SetActive(false);
        panPrizeOverlay.gameObject.SetActive(false);
        car.transform.localScale /= 2f;
        car.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        car.transform.position = Vector3.zero;
        car.SetActive(false);
        gm.UpdateSoundLevel();

        gm.txtBest.gameObject.SetActive(true);
        gm.player.currentScore.gameObject.SetActive(true);
        
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets ending so no new confetti spawns, asks the object manager to deactivate confetti, and
    /// stops the RainConfetti coroutine; it completes without waiting.
    /// </summary>
    IEnumerator CleanUp() {
        ending = true;
        gm.om.SetObjectsInactive("confetti");
        StopCoroutine(confettiThread);

        yield break;
    }

    /// <summary>
    /// startTime begins at 0, so the first piece spawns once Time.time exceeds one second.
    /// </summary>
    IEnumerator RainConfetti() {
        float startTime = 0f;
        while (true) {
            if ((Time.time - startTime) > 1f && ending == false) {
                GameObject con = gm.om.GetObjectByTag("confetti");
                con.transform.position = gm.confettiPrefab.transform.position;
                con.transform.localScale = new Vector3(1f, 1f, 1f);
                con.transform.localRotation = gm.confettiPrefab.transform.localRotation;
                // Spawns at a random x between -400 and 400 and a fixed y of 245 in anchored UI
                // space, with a random fully saturated, full-brightness hue.
                con.GetComponent<RectTransform>().anchoredPosition = new Vector2(gm.GetRandomFloat(-400, (400)), 245f);

                con.GetComponent<RawImage>().color = Random.ColorHSV(0f, 1f, 1f, 1f, 1f, 1f);

                con.SetActive(true);
                // Backdates startTime by 0.5 to 0.9 s, so the next spawn comes 0.1 to 0.5 s later;
                // a draw of 0.7 gives a 0.3 s gap.
                startTime = Time.time - gm.GetRandomFloat(0.5f, 0.9f);
            }

            // For each pooled confetti count, fetches an object by tag and, if it is active, moves
            // it down 25 units and turns it -10 degrees; steps run about every 1/60 s.
            for (int i = 0; i < gm.om.GetObjectCount("confetti"); i++) {
                GameObject con = gm.om.GetObjectByTag("confetti");
                if (con.activeSelf == true) {
                    con.GetComponent<RectTransform>().anchoredPosition += new Vector2(gm.GetRandomFloat(0, 0), -gm.GetRandomFloat(25f, 25f));
                    con.GetComponent<RectTransform>().Rotate(0f, 0f, -10f);
                }
            }

            yield return new WaitForSeconds(1f / 60f);
        }
    }

    /// <summary>
    /// Shows a white flash at full alpha and fades it at 5 per second, about 0.2 s. Alpha is
    /// rounded up to tenths, so 0.43 shows as 0.5. After reaching 0 it waits 0.2 s more, then
    /// hides.
    /// </summary>
    IEnumerator FlashScreen() {
        flash.gameObject.SetActive(true);

        flash.color = new Color(1f, 1f, 1f, 1f);

        for (int i = 0; i < 1; i++) {

            float alpha = 1f;
            while (true) {
                alpha -= Time.deltaTime * 5f;

                if (alpha < 0f) {
                    alpha = 0f;
                }

                flash.color = new Color(1f, 1f, 1f, Mathf.Ceil(alpha * 10f) * 0.1f);

                if (alpha == 0f) {
                    break;
                } else {
                    yield return 0;
                }
            }
            yield return new WaitForSeconds(0.2f);
        }

        flash.gameObject.SetActive(false);
    }
}
