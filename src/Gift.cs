/*
 * Plays a gift-opening sequence that awards gold. Run rolls the amount, hides the score texts and
 * starts the Task coroutine, which drives the whole animation and ends by deactivating this
 * object. Task places the gift in front of the camera and, unless autoOpen is set, waits for a
 * continue tap before a shrink and shake. It then credits gold to gm.player and bursts 25 pooled
 * gold pieces outward, with PlayGoldSounds and FlashScreen running as side coroutines. Task shares
 * gm.continueQueued with GameManager and consumes each queued tap by setting it back to false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class Gift : MonoBehaviour
{
    /// <summary>
    /// Current uniform scale of the gift; Run and Task both start it at 1.1, and the shrink loop
    /// lowers it.
    /// </summary>
    private float size;
    /// <summary>
    /// Amplitude of the shake wobble; it grows while the shake runs, so the wobble widens over
    /// time.
    /// </summary>
    private float shakeScale;
    private float currentTime;

    public GameManager gm;

    public GameObject giftInner;
    public GameObject panPrizeOverlay;
    public GameObject goldGiftContainer;

    public GameObject txtGoldAmount;
    public Image flash;

    private int goldGiftAmount;

    /// <summary>
    /// When true, Task skips the wait for continue, the shrink and the shake, and goes straight to
    /// the gold payout.
    /// </summary>
    private bool autoOpen;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Run(bool autoOpen = false)
    {
        size = 1.1f;
        shakeScale = 0.01f;
        this.autoOpen = autoOpen;

        // Random gold in the 50 to 100 range from the shared GameManager generator; the first-gift
        // check below may replace it.
        goldGiftAmount = gm.rand.Next(50, 100);

        //Check to see we should give them a much larger gold amount to start
        if (PlayerPrefs.GetInt("first gift", 0) == 0)
        {
            // The flag is written right away, so only the first Run that finds it unset gets the
            // flat 100 and later gifts keep the random roll.
            goldGiftAmount = 100;
            PlayerPrefs.SetInt("first gift", 1);
        }

        //hide the new game button, score and best text
        gm.ShowContinueButton(true);
        gm.txtCurrentScore.gameObject.SetActive(false);
        gm.txtBest.gameObject.SetActive(false);

        transform.localScale = new Vector3(size, size, size);
        StartCoroutine(Task());
    }

    private IEnumerator Task()
    {
        float duration = 0.5f;

        size = 1.1f;
        shakeScale = 0.01f;

        // Places the gift 61.5 units along the camera's forward axis so it sits in view wherever
        // the camera has moved.
        transform.position = Camera.main.transform.position + Camera.main.transform.forward * 61.5f;
        panPrizeOverlay.gameObject.SetActive(true);
        transform.localScale = new Vector3(size, size, size);
        giftInner.SetActive(true);
        // Music stays at zero until the end of Task, which calls gm.UpdateSoundLevel.
        gm.music.volume = 0;

        float startTime;

        if (!autoOpen)
        {
            //Wait for them to hit the continue button
            gm.ShowContinueButton(true);
            // Polls once per frame until GameManager sets continueQueued; clearing it straight
            // after keeps this tap from also satisfying the later wait loop.
            while (!gm.continueQueued)
            {
                yield return 0;
            }
            gm.continueQueued = false;
            gm.HideContinueButton();

            //play opening sound
            gm.PlaySound("gift2", 0f, 1f);
            yield return new WaitForSeconds(0.7f);

            //Wait for the pan prize to shrink
            while (size > 0.8f)
            {
                // Shrinks at 1.2 units per second, so going from 1.1 to 0.8 takes about a quarter
                // second; size can end slightly below 0.8, and the shake uses that value as its
                // base.
                size -= Time.deltaTime * 1.2f;
                transform.localScale = new Vector3(size, size, size);
                yield return 0;
            }

            //Wait for the shake to play out
            startTime = Time.time;
            float shakeDuration = 1f;

            float y = transform.position.y;
            while (Time.time - startTime < shakeDuration)
            {
                float fScale = size;
                // The wobble is a fast sine added to the shrunk size, its amplitude starting at
                // 0.01 and growing by 0.04 per second, so it reaches about 0.05 by the end of the
                // 1 s shake.
                shakeScale += Time.deltaTime * 0.04f;
                fScale += Mathf.Sin(Time.time * 60f) * shakeScale;
                transform.localScale = new Vector3(fScale, fScale, fScale);

                // Only the middle half of the shake lifts the gift, with height sin((t - 0.25) *
                // 2π) for t in seconds: at t = 0.25 it is 0, at t = 0.5 it peaks 1 unit above y,
                // and at t = 0.75 it is sin(π) = 0 again, so the gift hops and lands at its start
                // height.
                if (Time.time - startTime >= shakeDuration * 0.25f && Time.time - startTime <= shakeDuration * 0.75f)
                {
                    float height = Time.time - startTime;
                    height /= shakeDuration;
                    height -= 0.25f;
                    height *= 2;
                    height *= Mathf.PI;
                    height = Mathf.Sin(height);
                    transform.position = new Vector3(transform.position.x, y + height, transform.position.z);
                }
                yield return 0;
            }
        }


        // Gold is credited before any of the burst animation plays, so the payout does not wait on
        // the later continue tap.
        gm.player.SetGoldAmount(gm.player.goldAmount + goldGiftAmount);
        giftInner.SetActive(false);
        txtGoldAmount.GetComponent<TextMeshProUGUI>().text = "" + goldGiftAmount;
        goldGiftContainer.SetActive(true);
        gm.ShowContinueButton(true);
        StartCoroutine(FlashScreen());

        //Spawn in all the gold and animate them bursting out
        List<AnimGold> golds = new List<AnimGold>();
        float range = 5f;
        // Each of the 25 pooled pieces starts at the gift's position with a random orientation and
        // gets a target up to 5 units away in x and z at the same height.
        for (int i = 0; i < 25; i++)
        {
            AnimGold ag = new AnimGold();
            ag.gold = gm.om.GetObjectByTag("gold");
            // Reset re-enables renderers and the collider and unparents the piece, undoing the
            // hiding left by an earlier KillSelf.
            ag.gold.GetComponent<Gold>().Reset();

            ag.endPosition = new Vector3(transform.position.x + gm.GetRandomFloat(-range, range), transform.position.y, transform.position.z + gm.GetRandomFloat(-range, range));
            ag.rotationSpeed = 1;
            ag.directionSpeed = 0.05f;
            ag.gold.transform.Rotate(new Vector3(gm.GetRandomFloat(0, 360), gm.GetRandomFloat(0, 360), gm.GetRandomFloat(0, 360)));
            ag.startRotation = ag.gold.transform.rotation;

            ag.gold.transform.position = transform.position;
            ag.startPosition = ag.gold.transform.position;
            ag.gold.SetActive(true);
            golds.Add(ag);
        }

        duration = 1f;
        startTime = Time.time;

        // PlayGoldSounds calls DoPickup on each piece, which starts its own 1 s lift, so both
        // KillSelf and the loop below write the piece's position each frame.
        StartCoroutine(PlayGoldSounds(golds));
        StartCoroutine(FlashScreen());

        do
        {
            for (int i = 0; i < golds.Count; i++)
            {
                AnimGold ag = golds[i];

                // progress is clamped at 1 so the last frame lands exactly on endPosition even
                // when the final frame overshoots the 1 s duration.
                float progress = (Time.time - startTime) / duration;
                progress = Mathf.Min(1.0f, progress);

                Vector3 v = new Vector3();
                v.x = EasingFunction.EaseOutExpo(ag.startPosition.x, ag.endPosition.x, progress);
                v.y = EasingFunction.EaseOutExpo(ag.startPosition.y, ag.endPosition.y, progress);
                v.z = EasingFunction.EaseOutExpo(ag.startPosition.z, ag.endPosition.z, progress);
                ag.gold.transform.position = v;
                ag.gold.transform.Rotate(0, 0, 200f * Time.deltaTime);
            }

            yield return 0;
        }
        while (Time.time - startTime < duration);

        //Wait for the player to tap continue
        gm.ShowContinueButton(false);
        // Pieces keep spinning at 200 degrees per second while waiting; continueQueued is only
        // cleared after the gold has been hidden below.
        while (!gm.continueQueued)
        {
            //rotate the gold to let the player know to hit continue
            for (int i = 0; i < golds.Count; i++)
            {
                AnimGold ag = golds[i];
                ag.gold.transform.Rotate(0, 0, 200f * Time.deltaTime);
            }

            yield return 0;
        }

        //Hide the gold
        for (int i = 0; i < golds.Count; i++)
        {
            // Rotation is zeroed before deactivating so a pooled piece does not carry the spin
            // accumulated here into its next use.
            golds[i].gold.transform.rotation = Quaternion.Euler(0, 0, 0);
            golds[i].gold.SetActive(false);
        }

        flash.gameObject.SetActive(false);
        panPrizeOverlay.SetActive(false);
        goldGiftContainer.SetActive(false);

        gm.continueQueued = false;
        gm.ShowContinueButton(false);

        gm.txtCurrentScore.gameObject.SetActive(true);
        gm.txtBest.gameObject.SetActive(true);

        gm.UpdateSoundLevel();
        // Task finishes by deactivating its own object, which ends the sequence.
        this.gameObject.SetActive(false);
        yield return 0;
    }

    /// <summary>
    /// Staggers pickups 0.1 s apart, so the last of the 25 pieces starts its lift and sound 2.4 s
    /// after the first.
    /// </summary>
    private IEnumerator PlayGoldSounds(List<AnimGold> golds)
    {
        for (int i = 0; i < golds.Count; i++)
        {
            golds[i].gold.GetComponent<Gold>().DoPickup();
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Per-piece burst state; Task reads only gold, startPosition and endPosition from it.
    /// </summary>
    class AnimGold
    {
        public Vector3 endPosition;
        public Vector3 startPosition;
        public float directionSpeed;
        public Quaternion startRotation;
        public float rotationSpeed;
        public GameObject gold;
    }

    /// <summary>
    /// Shows a white overlay that fades out in about 0.2 s, since alpha falls by 5 per second, then
    /// holds 0.2 s before the coroutine finishes.
    /// </summary>
    private IEnumerator FlashScreen()
    {
        flash.gameObject.SetActive(true);
        flash.color = new Color(1, 1, 1, 1);

        for (int i = 0; i < 1; i++)
        {
            float alpha = 1;
            while (true)
            {
                alpha -= Time.deltaTime * 5;
                if (alpha < 0)
                {
                    alpha = 0;
                }

                // Alpha is rounded up to tenths so the fade moves in steps: 0.63 becomes ceil(6.3)
                // * 0.1 = 0.7, and the shown alpha reaches 0 only once alpha itself is clamped to
                // 0, which is also the exit condition.
                flash.color = new Color(1, 1, 1, Mathf.Ceil(alpha * 10) * 0.1f);
                if (alpha == 0)
                {
                    break;
                }
                else
                {
                    yield return 0;
                }
            }

            yield return new WaitForSeconds(0.2f);
        }
    }

    public void FixedUpdate()
    {
    }
}
