/*
 * Drives one train lane. Run sets up the TrafficGenerator on this object to send trains from one
 * randomly chosen end, and FixedUpdate watches that generator to drive the crossings and warning
 * sounds. The activity is CROSSING while any train is managed, INCOMMING within two seconds of the
 * next spawn, and EMPTY otherwise. Crossings and sounds change only when the activity changes, and
 * Start must have gathered the child Crossings before FixedUpdate acts.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrainTrack : MonoBehaviour
{
    enum TRAIN_ACTVITY { EMPTY, INCOMMING, CROSSING}     
    public GameManager gm;
    internal TrafficGenerator t;
    internal GameObject seperator;
    List<Crossing> crossings;

    static float globalNextSoundTime;
    TRAIN_ACTVITY lastActivity;

    // Start is called before the first frame update
    void Start()
    {
        lastActivity = TRAIN_ACTVITY.EMPTY;
        crossings = new List<Crossing>();
        foreach (Crossing c in GetComponentsInChildren<Crossing>())
        {
            crossings.Add(c);
        }

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void FixedUpdate()
    { 
        if (t != null && crossings != null && t.spawns.Count > 0)
        {

            TRAIN_ACTVITY currentActivity;
            if (t.GetComponent<ItemManager>().items.Count > 0)
            {
                currentActivity = TRAIN_ACTVITY.CROSSING;
            }
            else if (t.spawns[0].currentTime > t.spawns[0].nextSpawnTime-2)
            {
                currentActivity = TRAIN_ACTVITY.INCOMMING;
            }
            else
            {
                currentActivity = TRAIN_ACTVITY.EMPTY;
            }

            // Acting only on a change plays each sound once per transition instead of on every
            // step.
            if (lastActivity != currentActivity)
            {
                //Update sound volume
                GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("sfx volume");

                if (currentActivity == TRAIN_ACTVITY.INCOMMING)
                {
                    /* don't play sound while player carer is present */
                    if (!gm.machine.gameObject.activeSelf && !gm.gift.gameObject.activeSelf)
                    {
                        GetComponent<AudioSource>().Play();
                    }
                }
                else if (currentActivity == TRAIN_ACTVITY.CROSSING)
                {
                    /* don't play sound while player carer is present */
                    if (!gm.machine.gameObject.activeSelf && !gm.gift.gameObject.activeSelf)
                    {
                        // items[0] is the first managed train, and its own AudioSource plays the
                        // crossing sound.
                        GetComponent<ItemManager>().items[0].GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("sfx volume");
                        GetComponent<ItemManager>().items[0].GetComponent<AudioSource>().Play();
                    }
                }

                foreach (Crossing c in crossings)
                {
                    if (currentActivity == TRAIN_ACTVITY.CROSSING)
                    {
                        c.RunCrossing();
                    }
                    else if (currentActivity == TRAIN_ACTVITY.INCOMMING)
                    {
                        c.RunIncomming();
                    }
                    else
                    {
                        c.Stop();
                    }
                }

                lastActivity = currentActivity;
            }
        }
    }

    /// <summary>
    /// Removes the trains through the generator, hides seperator if one was assigned, then
    /// deactivates the track.
    /// </summary>
    public void Stop()
    {
        if (t != null)
        {
            t.Stop();
        }
        if (seperator != null)
        {
            seperator.SetActive(false);
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Only forgets the seperator reference; hiding it is left to Stop.
    /// </summary>
    public void Reset()
    {
        lastActivity = TRAIN_ACTVITY.EMPTY;
        seperator = null;
        if (crossings != null)
        {
            foreach (Crossing c in crossings)
            {
                c.Stop();
            }
        }
    }

    public void Run(float difficulty)
    {
        t = GetComponent<TrafficGenerator>();
        TrafficGenerator.VEHICLES vehicles = TrafficGenerator.VEHICLES.NONE;
        List<GameObject> spawns = new List<GameObject>();


        if (gm.rand.Next(0, 2) == 0)
        {
            spawns.Add(transform.Find("spawnLeft1").gameObject);
        }
        else
        {
            spawns.Add(transform.Find("spawnRight1").gameObject);
        }

        // Init must come first because t.Run prewarms by stepping through the spawn points.
        t.Init(spawns);


        vehicles |= TrafficGenerator.VEHICLES.TRAINS;
        const float minGap = 5;
        // The maximum gap shrinks with difficulty: 0 gives 30 seconds and 0.5 gives 15. Anything
        // above about 0.83 is held at the 5-second minimum.
        float maxGap = Mathf.Max(minGap, (1 - difficulty) * 30);

        // Equal minimum and maximum speeds make every train move at 40.
        t.Run(vehicles, minGap, maxGap, 40, 40);
    }
}
