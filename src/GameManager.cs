/*
 * Runs a Unity game in which lanes are spawned ahead of the player's car along the z axis and
 * scored as the player passes them. Start fills fixed-size object pools, restores the saved car
 * skin and sound level, then plays an intro that calls ResetMap and shows the home screen. Each
 * physics step, FixedUpdate switches to RUNNING once the player leaves WAITING, calls
 * GenerateNextLane to keep lanes about 7.5 units ahead, counts passed lanes and drops lanes far
 * behind. The nested ObjectManager hands out recycled instances by string tag, so lanes and props
 * are reused rather than destroyed. Settings, best score, gold and chosen skin persist in
 * PlayerPrefs, and ResetMap relies on Start having created the pools and the lanes list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Purchasing;   // Unity IAP
using UnityEngine.Advertisements;
using ExtensionMethods;

public class GameManager : MonoBehaviour {
    public PurchaseManager pm;
    /// <summary>
    /// Zeroed in HomeScreenTask and raised by 0.001 for each generated lane, then passed to the
    /// lane's Run; after 100 lanes it is 0.1, though rivers, medians and tracks get at least 0.5.
    /// </summary>
    internal float difficulty;
    public PlayerController player;
    public Notice notice;
    public GameObject logo;
    public Image imgOverlay;
    public Image imgSound;
    public Image imgPhone;
    public CarSelection carSelection;

    /// <summary>
    /// When true and the continue image is showing, FixedUpdate alternates its sprite every 0.2
    /// seconds.
    /// </summary>
    internal bool flashContinue = false;

    public AudioSource music;

    public Sprite continueSprite;
    public Sprite continueFlashingSprite;

    public Sprite soundOff;
    public Sprite sound1;
    public Sprite sound2;
    public Sprite sound3;

    public Tutorial tut;

    public GameObject movingTruckPrefab;
    public GameObject wagonPrefab;
    public GameObject compactPrefab;
    public GameObject testObject;
    public GameObject tree1Prefab;
    public GameObject tree2Prefab;
    public GameObject tree3Prefab;
    public GameObject tree4Prefab;
    public GameObject rockPrefab;
    public GameObject conePrefab;
    public GameObject log1Prefab;
    public GameObject log2Prefab;
    public GameObject log3Prefab;
    public GameObject leafPrefab;
    public GameObject semiTruckPrefab;
    public GameObject trainPrefab;
    public GameObject trainTrackPrefab;
    public GameObject grassMedianPrefab;
    public GameObject goldPrefab;
    public GameObject smokePrefab;
    public GameObject riverPrefab;
    public GameObject oneLaneRoadPrefab;
    public GameObject laneSperatorPrefab;
    public GameObject notePrefab;

    public GameObject buttonContainer;

    public GameObject confettiPrefab;
    public GameObject confettiContainer;
    public GameObject carWrapper;
    public GameObject waterSplashPrefab;

    public GameObject skinAssetsContainer;

    public SpawnZone spawnZone;

    internal float simulatedTime = 0;
    internal float simulatedDelta = 0;

    internal bool generatingMap = false;

    public CameraController cam;

    public GameObject panelMobileAd;

    public ObjectManager om = new ObjectManager();

    /// <summary>
    /// Seeded from the tick count, so each launch gives a different lane sequence.
    /// </summary>
    public System.Random rand = new System.Random(System.Environment.TickCount);

    /// <summary>
    /// Most recent lane from GenerateNextLane; ResetMap nulls it, which makes the next lane skip
    /// the separator and take forcedOpenIndex 25, and FixedUpdate only tops up lanes while it is
    /// set.
    /// </summary>
    GameObject lastLane;

    /// <summary>
    /// Live lanes in spawn order, so index 0 has the lowest z; FixedUpdate removes from the front
    /// and uses it for the fell-behind check.
    /// </summary>
    internal List<GameObject> lanes;

    public PrizeMachine machine;

    internal List<CarSkin> skins;

    internal float difficultyAdjustment = 1;

    internal float defaultGameSpeed = 1;

    /// <summary>
    /// z where the next lane's back edge starts; a lane is centred at this plus half its
    /// localScale.x, then this advances by the full scale, so from 0.5 a lane of scale 1 is centred
    /// at 1.0 and the next starts at 1.5.
    /// </summary>
    float currentLaneProgress = 0.5f;

    //when home screen loads, logo starts 10 units and slides into origin
    float logoStartX = 0;
    /// <summary>
    /// Given fixed render queues in Awake.
    /// </summary>
    public Material matRoadBarrier;
    public Material fastRacerGlass;
    public Material spriteMaterial;
    public Material fontMaterial;
    public Material logoOverlayMaterial;

    //target life duration is subject to change, I might get more clever about taking accerlation into account
    internal float targetLifeDuration = 30; //seconds

    //this is the number of lives to look back at in order to decide if a change is in order
    internal int lifeDurationQueue = 10;
    internal List<float> lifeDurations = new List<float>();
    public AudioSource riverSound;
    /// <summary>
    /// HomeScreenTask moves mode from LOADING_HOME_SCREEN to HOME_SCREEN, FixedUpdate moves it to
    /// RUNNING once the player leaves WAITING, and BtnSelectCarClick sets CAR_SELECTION.
    /// </summary>
    internal enum GAME_MODE { WAITING, LOADING_HOME_SCREEN, HOME_SCREEN, RUNNING, MACHINE_SCREEN, CAR_SELECTION };

    /// <summary>
    /// Taken from realtimeSinceStartup, so changes to Time.timeScale do not affect it.
    /// </summary>
    internal float roundStartTime;
    int laneCount;
    public SpawnZoneOne spawnOne;
    /// <summary>
    /// Lanes passed in this round; ResetMap zeroes it and FixedUpdate raises it by at most one per
    /// step.
    /// </summary>
    internal int currentLaneScore = 0;
    public Canvas canMain;
    internal GAME_MODE mode = GAME_MODE.WAITING;
    public GameObject imgContinue;
    /// <summary>
    /// Set by BtnContinueClick and cleared by WaitForContinue once it has seen it.
    /// </summary>
    internal bool continueQueued = false;
    public Gift gift;
    public GameObject panCompanyOverlay;
    public TextMeshProUGUI txtGoldAmount;
    public TextMeshProUGUI txtBest;
    public TextMeshProUGUI txtCurrentScore;

    public GameObject movingBackground;

    public GameObject joystick;
    /// <summary>
    /// Runs before Start. Unity draws lower render queues first, so barrier, glass and sprites
    /// (2900) come before the moving background (2901, set in Start), then text (2902), with the
    /// logo overlay (3100) drawn last.
    /// </summary>
    void Awake()
    {

        Debug.Log("In AWAKE");
        if (Application.platform == RuntimePlatform.Android)
        {
            // On Android only, switches to full screen at half the current width and height.
            Screen.SetResolution(Screen.currentResolution.width / 2, Screen.currentResolution.height / 2, true);
        }
        matRoadBarrier.renderQueue = 2900;
        fastRacerGlass.renderQueue = 2900;
        spriteMaterial.renderQueue = 2900;
        fontMaterial.renderQueue = 2902;
        logoOverlayMaterial.renderQueue = 3100;
        panCompanyOverlay.gameObject.SetActive(true);
        txtGoldAmount.gameObject.SetActive(false);
    }

    int playCount;

    void Start ()
    {
        // Sets the moving background's queue between the sprite queue and the font queue set in
        // Awake.
        movingBackground.GetComponent<Image>().material.renderQueue = 2901;
        bool foundSkin = false;

        // -1 marks a key that was never saved, so first launches get sound level 2 and a play
        // count of 0.
        if (PlayerPrefs.GetInt("sound level", -1) == -1)
            PlayerPrefs.SetInt("sound level", 2);

        if (PlayerPrefs.GetInt("total play count", -1) == -1)
            PlayerPrefs.SetInt("total play count", 0);

        UpdateSoundLevel();

        // Marks SmartCar unlocked on every launch, which matches its use as the fallback skin
        // below.
        PlayerPrefs.SetInt("CAR_SKIN_SmartCar_UNLOCKED", 1);

        notice.gameObject.SetActive(false);

        // Hides the parent of the skin templates so the originals never render; only the clones
        // made below are kept in skins.
        skinAssetsContainer.transform.parent.gameObject.SetActive(false);


        player.goldAmount = PlayerPrefs.GetInt("gold amount", 0);

        skins = new List<CarSkin>();
        // Each template is cloned and hidden; Unity appends "(Clone)" to the clone's name, so it
        // is stripped before comparing with the saved name, and SetSkin receives the original
        // template found by that name.
        for (var i = 0; i < skinAssetsContainer.transform.childCount; ++i)
        {
            skins.Add(Instantiate<GameObject>(skinAssetsContainer.transform.GetChild(i).gameObject).GetComponent<CarSkin>());
            skins[i].gameObject.SetActive(false);
            if (PlayerPrefs.GetString("last car skin") == skins[i].name.Replace("(Clone)", ""))
            {
                player.SetSkin(skinAssetsContainer.transform.Find(skins[i].name.Replace("(Clone)", "")).gameObject);
                foundSkin = true;
            }
        }

        // No saved skin name matched any template, so the default car is used.
        if (!foundSkin)
        {
            player.SetSkin(skinAssetsContainer.transform.Find("SmartCar").gameObject);
        }

        carSelection.imgBackButton.SetActive(false);

        machine.gameObject.SetActive(false);
        buttonContainer.SetActive(false);

        logo.SetActive(false);
        lanes = new List<GameObject>();

        currentLaneProgress = 0.5f;

        // Each tag may be created once only, since Create calls Dictionary.Add, which throws on a
        // repeated key; pool sizes stay fixed after this.
        om.Create("moving truck", movingTruckPrefab, 30);
        om.Create("wagon", wagonPrefab, 30);
        om.Create("semi truck", semiTruckPrefab, 30);
        om.Create("compact", compactPrefab, 30);

        om.Create("smoke", smokePrefab, 200);
        om.Create("water splash", waterSplashPrefab, 20);

        om.Create("log1", log1Prefab, 30);
        om.Create("log2", log2Prefab, 30);
        om.Create("log3", log3Prefab, 30);
        om.Create("leaf", leafPrefab, 60);
        om.Create("note", notePrefab, 30);
        om.Create("tree1", tree1Prefab, 60);
        om.Create("tree2", tree2Prefab, 60);
        om.Create("tree3", tree3Prefab, 60);
        om.Create("tree4", tree4Prefab, 60);
        om.Create("rock", rockPrefab, 30);
        om.Create("cone", conePrefab, 60);
        om.Create("one lane road", oneLaneRoadPrefab, 20);
        om.Create("gold", goldPrefab, 30);
        om.Create("grass median", grassMedianPrefab, 30);
        om.Create("lane seperator", laneSperatorPrefab, 30);
        om.Create("river", riverPrefab, 30);
        om.Create("train", trainPrefab, 30);
        om.Create("train track", trainTrackPrefab, 30);
        om.Create("confetti", confettiPrefab, 30);
        om.Create("car wrapper", carWrapper, 30);

        // Each call advances the pool index, so the loop visits every confetti instance.
        for(int i = 0; i < om.GetObjectCount("confetti"); i++)
        {
            om.GetObjectByTag("confetti").transform.parent = confettiContainer.transform;
        }

        // These source objects are deactivated only after the pools were cloned from them, and
        // Create has already deactivated every clone.
        grassMedianPrefab.SetActive(false);
        trainTrackPrefab.SetActive(false);
        riverPrefab.gameObject.SetActive(false);
        leafPrefab.SetActive(false);
        oneLaneRoadPrefab.SetActive(false);
        laneSperatorPrefab.SetActive(false);
        spawnZone.gameObject.SetActive(false);
        

        StartCoroutine(Intro());
    }

    /// <summary>
    /// In the editor it waits 0.1 seconds; on devices it plays the "intro" clip at half volume and
    /// waits 4 seconds, then starts the music, resets the map and opens the home screen.
    /// </summary>
    IEnumerator Intro()
    {
        if(Application.isEditor)
        { 
            yield return new WaitForSeconds(0.1f);
        }
        else
        {
            PlaySound("intro", 0, 0.5f);
            yield return new WaitForSeconds(4);
        }
        
        music.Play();
        ResetMap();
        ShowHomeScreen();
        yield return new WaitForSeconds(2);
        yield return 0;
    }


    public void ShowHomeScreen()
    {
        StartCoroutine(HomeScreenTask());
    }

    public void ShowEndScreen()
    {
    }

    /// <summary>
    /// Resets the sprite to the plain one so a flashing state from an earlier call does not stay on
    /// screen.
    /// </summary>
    public void ShowContinueButton(bool flash=false)
    {
        imgContinue.GetComponent<Image>().sprite = continueSprite;
        flashContinue = flash;
        imgContinue.SetActive(true);
    }
    public void HideContinueButton()
    {
        imgContinue.SetActive(false);
    }

    /// <summary>
    /// Yields every frame until a click sets continueQueued, then clears it so the next wait needs
    /// a new click; a click made before the wait began is still seen.
    /// </summary>
    public IEnumerator WaitForContinue()
    {
        while(continueQueued == false)
        {
            yield return 0;
        }

        continueQueued = false;
    }

    /// <summary>
    /// Plays the first AudioSource on this object whose clip name matches; volume is the saved sfx
    /// volume times fVolume, so sound level 2 (0.66) with fVolume 0.5 gives 0.33.
    /// </summary>
    public void PlaySound(string name, float delay, float fVolume=1)
    {
        foreach (AudioSource aus in this.GetComponents<AudioSource>())
        {
            if (aus.clip.name == name)
            {
                aus.volume = PlayerPrefs.GetFloat("sfx volume") * fVolume;
                aus.PlayDelayed(delay);
                return;
            }
        }

        Debug.Log("NO SOUND FOUND BY THAT NAME: " + name);
    }

    //event handler, linked in inspector
    public void BtnSelectCarClick()
    {
        // The mode is set before Run so FixedUpdate already sees CAR_SELECTION while the selection
        // screen runs.
        mode = GAME_MODE.CAR_SELECTION;
        carSelection.gameObject.SetActive(true);
        carSelection.Run();
    }

    public void BtnContinueClick()
    {
        continueQueued = true;
    }
    //event handler, linked in inspector
    public void BtnSoundClick()
    {
        // Cycles the level 3, 2, 1, 0 and back to 3: from 0 the decrement gives -1, which wraps to
        // 3.
        int soundLevel = PlayerPrefs.GetInt("sound level");

        soundLevel--;

        if (soundLevel == -1)
        {
            soundLevel = 3;
        }

        PlayerPrefs.SetInt("sound level", soundLevel);

        UpdateSoundLevel();

    }


    //event handler, linked in inspector
    public void BtnGoogleClick()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.DalvaRia.DriftyDrive");
    }

    //event handler, linked in inspector
    public void BtnPhoneClick()
    {
        panelMobileAd.SetActive(true);
    }

    //event handler, linked in inspector
    public void BtnPhoneCloseClick()
    {
        panelMobileAd.SetActive(false);
    }

    /// <summary>
    /// Level 3, 2 and 1 map to volume 1, 0.66 and 0.33, and any other value counts as off; music
    /// plays at half that volume, and both values are stored for PlaySound and the river sound in
    /// FixedUpdate.
    /// </summary>
    public void UpdateSoundLevel()
    {
        var soundLevel = PlayerPrefs.GetInt("sound level");
        float val;
        if (soundLevel == 3)
        {
            imgSound.sprite = sound3;
            val = 1;
        }
        else if (soundLevel == 2)
        {
            imgSound.sprite = sound2;
            val = 0.66f;
        }
        else if (soundLevel == 1)
        {
            imgSound.sprite = sound1;
            val = 0.33f;
        }
        else
        {
            imgSound.sprite = soundOff;
            val = 0;
        }

        music.volume = val / 2;

        PlayerPrefs.SetFloat("sfx volume", val);
        PlayerPrefs.SetFloat("music volume", val / 2);
    }

    /// <summary>
    /// GetComponentsInChildren returns the item's own transform plus active descendants, so the
    /// average includes the root.
    /// </summary>
    public void CenterObject(GameObject item)
    {
        Vector3 center;
        center = new Vector3();
        Transform[] allChildren = item.GetComponentsInChildren<Transform>();

        foreach (Transform child in allChildren)
        {

            center += child.transform.position;

        }

        center /= item.GetComponentsInChildren<Transform>().Length;

        // Shifts the item by its pivot minus the average, which carries the average onto the old
        // pivot; with the pivot at 0 and the average at x 2, the item moves to x -2.
        item.transform.position = item.transform.position + (item.transform.position - center);
    }

    /// <summary>
    /// Waits 0.2 seconds, then raises overlay alpha from 0 toward 1 over 0.9 seconds with an
    /// ease-out curve; alpha is set only inside the loop, so it ends at the last frame's value.
    /// </summary>
    IEnumerator FadeInOverlay()
    {
        yield return new WaitForSeconds(0.2f);
        var duration = 0.9f;
        var progress = 0.0f;
        var startTime = Time.time;
        imgOverlay.gameObject.SetActive(true);
        while (Time.time - startTime < duration)
        {
            progress = (Time.time - startTime) / duration;
            float val = EasingFunction.EaseOutExpo(0, 1, progress);
            imgOverlay.color = new Color(imgOverlay.color.r, imgOverlay.color.g, imgOverlay.color.b, val);
            yield return 0;
        }


        yield return 0;
    }
    /// <summary>
    /// Lowers overlay alpha from 1 toward 0 over one second, then deactivates the overlay, so the
    /// final alpha never shows.
    /// </summary>
    IEnumerator FadeOutOverlay()
    {
        var duration = 1.0f;
        var progress = 0.0f;
        var startTime = Time.time;
        while (Time.time - startTime < duration)
        {
            progress = (Time.time - startTime) / duration;
            float val = EasingFunction.EaseOutExpo(1, 0, progress);
            imgOverlay.color = new Color(imgOverlay.color.r, imgOverlay.color.g, imgOverlay.color.b, val);
            yield return 0;
        }

        imgOverlay.gameObject.SetActive(false);


        yield return 0;
    }


    /// <summary>
    /// Places the logo 40 units in front of the camera and one unit left, then over one second
    /// slides it in from 10 units further left while turning it from 90 to 0 degrees. The overlay
    /// fade-in runs alongside without being awaited, and the map is rebuilt while the overlay is
    /// up.
    /// </summary>
    IEnumerator HomeScreenTask()
    {

        logo.SetActive(true);
        logo.transform.position = new Vector3(0, 1.63f, 0);
        logo.transform.position = Camera.main.transform.position + Camera.main.transform.forward * 40 + new Vector3(-1, 0, 0);
        logoStartX = logo.transform.position.x;
        mode = GAME_MODE.LOADING_HOME_SCREEN;
        StartCoroutine(FadeInOverlay());

        difficulty = 0;


        var duration = 1.0f;
        var progress = 0.0f;
        var startTime = Time.time;
        logo.SetActive(true);
        while (Time.time - startTime < duration)
        {
            progress = (Time.time - startTime) / duration;
            float val = EasingFunction.EaseOutExpo(logoStartX - 10, logoStartX, progress);
            logo.transform.position = new Vector3(val, logo.transform.position.y, logo.transform.position.z);

            val = EasingFunction.EaseOutExpo(90, 0, progress);
            logo.transform.rotation = Quaternion.Euler(0, val, 0);
            yield return 0;
        }
        yield return new WaitForSeconds(0.1f);

        ResetMap();

        logo.transform.position = new Vector3(0, 1.63f, 0);
        logo.transform.position = Camera.main.transform.position + Camera.main.transform.forward * 40 + new Vector3(-1, 0, 0);
        notice.txtNextGiftTime.gameObject.SetActive(false);
        panCompanyOverlay.gameObject.SetActive(false);
        txtGoldAmount.gameObject.SetActive(true);
        // HOME_SCREEN is set before the fade out, so FixedUpdate can start a round while the
        // overlay is still fading.
        mode = GAME_MODE.HOME_SCREEN;
        yield return StartCoroutine(FadeOutOverlay());
        StartCoroutine(SlideUpButtons());
    }
    /// <summary>
    /// Moves the logo 10 units along x over 0.3 seconds and passes a callback that deactivates it.
    /// </summary>
    IEnumerator SlideOutLogo()
    {
        yield return logo.transform.AnimatePosition(new Vector3(logo.transform.position.x + 10, 0, 0), 0.3f, EasingFunction.Ease.EaseOutExpo, ExtensionMethods.MyExtensions.VectorTarget.X, new ExtensionMethods.MyExtensions.SuccessCallback((t) => { t.gameObject.SetActive(false);  }));
    }

    /// <summary>
    /// Does nothing if a round is already running; otherwise raises the buttons' anchored y from
    /// -210.92 toward 0 over half a second.
    /// </summary>
    IEnumerator SlideUpButtons()
    {
        if(mode != GAME_MODE.RUNNING)
        {
            var duration = 0.5f;
            var progress = 0.0f;
            var startTime = Time.time;
            buttonContainer.SetActive(true);

            while (Time.time - startTime < duration)
            {
                progress = (Time.time - startTime) / duration;
                float val = EasingFunction.EaseOutExpo(-210.92f, 0, progress);
                buttonContainer.GetComponent<RectTransform>().anchoredPosition = new Vector2(buttonContainer.GetComponent<RectTransform>().anchoredPosition.x, val);
                yield return 0;
            }
        }
    }

    /// <summary>
    /// Scaling fixedDeltaTime with timeScale keeps 50 physics steps per real second, so at speed
    /// 0.5 the step is 0.01 scaled seconds, which is still 0.02 real seconds.
    /// </summary>
    public void SetGameSpeed(float speed)
    {
        Time.timeScale = speed;
        Time.fixedDeltaTime = Time.timeScale * 0.02f;
    }

    /// <summary>
    /// Each open slot gets gold with a 1 in 300 chance, since Next(0,300) returns 0 to 299. The x
    /// offset is -24.5 plus the slot, so slot 25 lands at 0.5, and gold sits 0.1 higher on grass.
    /// </summary>
    internal void GenerateGold(GameObject lane, List<int> openSlots)
    {
        float yoffset = 0.5f;
        if (lane.GetComponent<GrassMedian>() != null) //pickup is higher if it will appear on grass
            yoffset += 0.1f;
        for(int i = 0; i < openSlots.Count; i++)
        {
            if (rand.Next(0,300) == 0)
            {
                GameObject gold = om.GetObjectByTag("gold");
                
                gold.GetComponent<Gold>().Reset();
                gold.GetComponent<Gold>().Stop();

                gold.transform.position = lane.transform.position + new Vector3(-24.5f + (openSlots[i]), yoffset, 0);
                gold.SetActive(true);

                // Registers the gold with the lane's ItemManager.
                lane.GetComponent<ItemManager>().AddItem(gold);
            }
        }
        
    }

    /// <summary>
    /// Picks a weighted random lane type: 16 of the 18 entries are roads, plus one train track and
    /// one river. A grass median is added once the intro is done, giving a road 16 chances in 19.
    /// </summary>
    internal void GenerateNextLane ()
    {
        List<string> possibleLanes = new List<string>();
        possibleLanes.Add("train track");
        possibleLanes.Add("one lane road");
        possibleLanes.Add("one lane road");
        possibleLanes.Add("one lane road");
        possibleLanes.Add("one lane road");
        possibleLanes.Add("one lane road");
        possibleLanes.Add("one lane road");
        possibleLanes.Add("one lane road");
        possibleLanes.Add("one lane road");
        possibleLanes.Add("one lane road");
        possibleLanes.Add("one lane road");
        possibleLanes.Add("one lane road");
        possibleLanes.Add("one lane road");
        possibleLanes.Add("one lane road");
        possibleLanes.Add("one lane road");
        possibleLanes.Add("one lane road");
        possibleLanes.Add("one lane road");
        possibleLanes.Add("river");
        if(PlayerPrefs.GetInt("done intro", 0) == 1)
            possibleLanes.Add("grass median");

        // Raised before the lane runs, so each lane gets a slightly higher value than the one
        // before.
        difficulty += 0.001f;

        string tag = possibleLanes[rand.Next(possibleLanes.Count)];
        GameObject lane = om.GetObjectByTag(tag);
        
        //first element being processed is always a laneSeperator or first lane.  We keep track of z position to set this up
        lane.transform.position = new Vector3(0, 0, currentLaneProgress + lane.transform.localScale.x / 2);

        // Branches on the Unity tag of the pooled object, not on the pool key used to fetch it.
        if(lane.CompareTag("Road"))
        {
            lane.GetComponent<OneLaneRoadController>().Reset();
            // Only back-to-back roads get a separator, placed at the shared edge, which is
            // currentLaneProgress before it is advanced.
            if(lastLane != null && lastLane.CompareTag("Road"))
            {
                GameObject seperator = om.GetObjectByTag("lane seperator");
                seperator.transform.position = new Vector3(0, lane.transform.position.y + 0.51f, currentLaneProgress);
                seperator.SetActive(true);
                lane.GetComponent<OneLaneRoadController>().seperator = seperator;
            }
            lane.GetComponent<OneLaneRoadController>().Run(difficulty);
        }
        else if(lane.CompareTag("River"))
        {
            lane.GetComponent<River>().Reset();
            // The inherited index is assigned after Reset and before Run; a road or track in
            // between breaks the chain because neither case matches.
            if(lastLane != null)
            {
                //if its a grass median or a river we need to inherit the forcedOpenIndex
                if(lastLane.CompareTag("Median"))
                    lane.GetComponent<River>().forcedOpenIndex = lastLane.GetComponent<GrassMedian>().forcedOpenIndex;
                else if(lastLane.CompareTag("River"))
                    lane.GetComponent<River>().forcedOpenIndex = lastLane.GetComponent<River>().forcedOpenIndex;
            }
            
            lane.GetComponent<River>().Run(Mathf.Max(0.5f, difficulty));
        }
        else if(lane.CompareTag("Median"))
        {
            lane.GetComponent<GrassMedian>().Reset();
            if (lastLane != null)
            {
                //if its a grass median or a river we need to inherit the forcedOpenIndex
                if (lastLane.CompareTag("Median"))
                    lane.GetComponent<GrassMedian>().forcedOpenIndex = lastLane.GetComponent<GrassMedian>().forcedOpenIndex;
                else if (lastLane.CompareTag("River"))
                    lane.GetComponent<GrassMedian>().forcedOpenIndex = lastLane.GetComponent<River>().forcedOpenIndex;
            }
            lane.GetComponent<GrassMedian>().Run(Mathf.Max(0.5f, difficulty));
        }
        else if(lane.CompareTag("TrainTrack"))
        {
            lane.GetComponent<TrainTrack>().Reset();
            lane.GetComponent<TrainTrack>().Run(Mathf.Max(0.5f, difficulty));
        }
        

        // On the first lane after a reset, a median or river gets slot 25, assigned after Run so
        // that later reads, such as the next river or median inheriting it, see that value.
        if (lastLane == null)
        {
            if(lane.CompareTag("Median"))
            {
                lane.GetComponent<GrassMedian>().forcedOpenIndex = 25;
            }
            else if(lane.CompareTag("River"))
            {
                lane.GetComponent<River>().forcedOpenIndex = 25;
            }
            
        }

        lane.SetActive(true);

        lanes.Add(lane);

        // Advances by the lane's x scale because the lane's length runs along z.
        currentLaneProgress += lane.transform.localScale.x;


        lastLane = lane;

        laneCount++;
    }

    /// <summary>
    /// Unity runs this each physics step, and ResetMap also calls it once directly.
    /// </summary>
    void FixedUpdate()
    {
        bool riverOn = false;
        float maxRiverVolume = 0.1f;
        if(panelMobileAd.activeSelf)
        {
            // Turns the ad panel by 0 to 4 degrees as the mouse moves across the viewport.
            panelMobileAd.transform.localRotation = Quaternion.Euler(0, Camera.main.ScreenToViewportPoint(Input.mousePosition).x * 4, 0);
        }

        // Lanes up to 8 units ahead enable sound if they are rivers, other lanes only within 4
        // units; lanes at or behind the player are muted, and lanes farther ahead keep their flag.
        for (int i = 0; i < lanes.Count; i++)
        {
            if (lanes[i].transform.position.z > player.transform.position.z)
            {
                if (lanes[i].transform.position.z < player.transform.position.z + 8)
                {
                    if(lanes[i].CompareTag("River"))
                    {
                        lanes[i].GetComponent<ItemManager>().soundAllowed = true;
                        riverOn = true;
                    }
                    else if (lanes[i].transform.position.z < player.transform.position.z + 4)
                    {
                        lanes[i].GetComponent<ItemManager>().soundAllowed = true;
                    }
                }
            }
            else
            {
                lanes[i].GetComponent<ItemManager>().soundAllowed = false;
            }
        }

        // River sound fades in at 0.1 per real second up to 0.1 times the sfx volume (0.066 at
        // level 2) and fades out at a third of that rate; it is cut to zero while the machine or
        // gift is shown.
        if(!machine.gameObject.activeSelf && !gift.gameObject.activeSelf)
        {
            if(riverOn)
            {
                if(riverSound.volume < maxRiverVolume * PlayerPrefs.GetFloat("sfx volume"))
                    riverSound.volume += Time.unscaledDeltaTime * maxRiverVolume;
            }
            else if(!riverOn && riverSound.volume > 0)
            {
                riverSound.volume -= Time.unscaledDeltaTime * (maxRiverVolume / 3);
            }
        }
        else
        {
            riverSound.volume = 0;
        }

        if (imgContinue.activeSelf && flashContinue == true)
        {
            // Floor of time times 5 changes every 0.2 seconds, so its parity swaps the two
            // sprites.
            var tick = Mathf.FloorToInt(Time.time * 5);
            if (tick % 2 == 0)
            {
                imgContinue.GetComponent<Image>().sprite = continueFlashingSprite;
            }
            else
            {
                imgContinue.GetComponent<Image>().sprite = continueSprite;
            }
        }
        //check if we should transition to GAME_MODE.RUNNING
        if (player.mode != PlayerController.PlayerMode.WAITING && mode == GAME_MODE.HOME_SCREEN)
        {
            StartCoroutine(SlideOutLogo());
            buttonContainer.SetActive(false);
            txtBest.gameObject.SetActive(true);
            txtCurrentScore.gameObject.SetActive(true);
            tut.gameObject.SetActive(false);
            roundStartTime = Time.realtimeSinceStartup;
            mode = GAME_MODE.RUNNING;
        }

        
        // Checked every step while the player is dead, but written only when the score beats the
        // stored best.
        if (player.mode == PlayerController.PlayerMode.DEAD)
        {
            if (currentLaneScore > PlayerPrefs.GetInt("best score", 0))
            {
                PlayerPrefs.SetInt("best score", currentLaneScore);
                txtBest.text = "BEST " + currentLaneScore;
            }
        }

        if(lastLane != null)
        {
            // Adds lanes until the newest is at least 7.5 units from the player in z; it is
            // skipped until ResetMap has set lastLane.
            while (Mathf.Abs(lastLane.transform.position.z - player.transform.position.z) < 7.5)
            {
                GenerateNextLane();
            }
        }

        // Death, scoring and despawning all apply only once the player is past z 0.
        if(player.transform.position.z > 0)
        {
            //falling behind the oldest lane kills the player
            if (lanes.Count > 0)
            {
                // The DEAD check makes sure the death is triggered once, not on every later step.
                if(player.transform.position.z < lanes[0].transform.position.z && player.mode != PlayerController.PlayerMode.DEAD)
                {
                    player.DoDeath(PlayerController.DEATH_TYPE.EXPLOSION);
                }
            }

            //find the lane youre on to determine when a lane is passed
            for(int i = 0; i < lanes.Count; i++)
            {
                // Only the first lane found behind the player that lies beyond lastPassedLane
                // scores, and the break limits scoring to one lane per step even if several were
                // crossed.
                if(lanes[i].transform.position.z < player.transform.position.z)
                {
                    if(lanes[i].transform.position.z > lastPassedLane.transform.position.z)
                    {
                        currentLaneScore++;
                        lastPassedLane = lanes[i];
                        txtCurrentScore.text = currentLaneScore.ToString();
                        break;
                    }
                }
            }

            // Removes lanes from the front while they are more than 9 units behind; i-- cancels
            // the increment so the loop keeps testing index 0 and stops at the first lane still in
            // range.
            for(int i = 0; i < lanes.Count; i++)
            {
                if (lanes[0].transform.position.z < player.transform.position.z - 9)
                {
                    // Stop is broadcast, but the object stays in its pool and can be handed out
                    // again.
                    lanes[0].BroadcastMessage("Stop", SendMessageOptions.DontRequireReceiver);
                    i--;
                    lanes.RemoveAt(0);
                    // Raises the camera's minimum z after each removal.
                    cam.SetMinimumPosition(player.transform.position.z + cam.movingPositionDelta.z - 3);
                }
                else
                {
                    break;
                }
            }
        }
    }
    float lastFPSTime;
    GameObject lastPassedLane;
    
    /// <summary>
    /// Order matters here: old lanes are stopped before the spawn zone is added, and the spawn zone
    /// becomes both lanes[0] and lastPassedLane so it never scores.
    /// </summary>
    void ResetMap()
    {
        laneCount = 0;
        playCount = PlayerPrefs.GetInt("total play count", -1);
        // Counts every reset; since Start stores 0 when the key is missing, the first reset
        // records 1.
        PlayerPrefs.SetInt("total play count", ++playCount);

        joystick.gameObject.SetActive(false);
        txtBest.gameObject.SetActive(false);
        txtCurrentScore.gameObject.SetActive(false);
        om.SetObjectsInactive("note");
        om.SetObjectsInactive("water splash");
        om.SetObjectsInactive("cone");
        HideContinueButton();
        //despawn all lanes
        while (lanes.Count > 0)
        {
            GameObject lane = lanes[0];

            // Stop is broadcast to each lane before it is dropped from the list; the pooled
            // objects are not deactivated here.
            lane.BroadcastMessage("Stop", SendMessageOptions.DontRequireReceiver);

            lanes.Remove(lane);
        }

        lastLane = null;
        currentLaneProgress = 0.5f;

        spawnOne.gameObject.SetActive(false);
        player.Reset();

        // The first-time spawn area is used until the intro is marked done.
        if (PlayerPrefs.GetInt("done intro", 0) == 0)
        {
            lanes.Add(spawnOne.gameObject);
            spawnOne.gameObject.SetActive(true);
            spawnOne.Run();
            lastPassedLane = spawnOne.gameObject;
        }
        else
        {
            lanes.Add(spawnZone.gameObject);
            spawnZone.gameObject.SetActive(true);
            spawnZone.Run();
            lastPassedLane = spawnZone.gameObject;
        }

        //pregenerate routes left and right
        for (int i = 0; i < 4; i++)
        {
            GenerateNextLane();
        }
        // One direct step adds lanes up to 7.5 units ahead and sets sound flags; the score is
        // reset after it, so any point counted here is cleared.
        FixedUpdate();
        
        currentLaneScore = 0;
        txtCurrentScore.text = "0";
        txtBest.text = "BEST " + PlayerPrefs.GetInt("best score", 0);
        Camera.main.GetComponent<CameraController>().Reset();
        Camera.main.GetComponent<CameraController>().SetMinimumPosition(Camera.main.transform.position.z);

        if(Application.platform == RuntimePlatform.Android)
        {
            joystick.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Keeps one fixed-size list of instances per string tag, plus a running index per tag that
    /// decides which instance is handed out next.
    /// </summary>
    public class ObjectManager
    {
        private Dictionary<string, List<GameObject>> ents;
        private Dictionary<string, int> index;

        public ObjectManager()
        {
            ents = new Dictionary<string, List<GameObject>>();
            index = new Dictionary<string, int>();
        }

        /// <summary>
        /// Returns 0 for an unknown tag, while the other methods look the tag up directly.
        /// </summary>
        public int GetObjectCount(string tag)
        {
            if (ents.ContainsKey(tag) == false)
                return 0;

            return ents[tag].Count;
        }

        /// <summary>
        /// Clones the source object the given number of times and deactivates each clone; the pool
        /// never grows after this.
        /// </summary>
        public void Create(string tag, GameObject o, int amount)
        {
            ents.Add(tag, new List<GameObject>());
            index.Add(tag, 0);
            for (int i = 0; i < amount; i++)
            {
                GameObject instance = UnityEngine.GameObject.Instantiate(o);
                instance.SetActive(false);
                ents[tag].Add(instance);
            }
        }

        public GameObject GetObjectByTag(string tag)
        {
            // Cycles through the pool in creation order, reusing an object without checking
            // whether it is still active. For example, with 30 instances the returned indices run
            // 0 to 29 and then wrap to 0. The index is an int that keeps growing and is never
            // reset.
            return ents[tag][index[tag]++ % ents[tag].Count];
        }


        /// <summary>
        /// Deactivates every instance of the tag without moving its index, so handing out continues
        /// where it left off.
        /// </summary>
        public void SetObjectsInactive(string tag)
        {
            for (int i = 0; i < ents[tag].Count; i++)
            {
                ents[tag][i].SetActive(false);
            }
        }
    }

    

    /// <summary>
    /// NextDouble is in [0, 1), so the result lies in [minimum, maximum); with 2 and 5 a draw of
    /// 0.5 gives 3.5.
    /// </summary>
    public float GetRandomFloat(float minimum, float maximum)
    {
        return (float)(rand.NextDouble() * (maximum - minimum) + minimum);
    }
}
