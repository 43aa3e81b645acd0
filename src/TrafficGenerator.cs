/*
 * Spawns vehicles or logs along lanes. Init wraps each spawn object in a SpawnPoint with its own
 * clock, and Run stores the limits and prewarms the lane. FixedUpdate then launches an object at
 * each spawn point whose clock has reached its next spawn time. The vehicles flags choose which
 * tags are drawn, and every spawned object goes into ItemManager so Stop can remove them. Init
 * must come before Reset, Run or a RUNNING FixedUpdate, since all of them walk the spawns list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/*
 * This script needs the spawns list to be initialized by calling Init
 */

public class TrafficGenerator : MonoBehaviour
{
    public enum RoadMode
    {
        WAITING,
        RUNNING
    }

    internal RoadMode mode;
    public GameManager gm;

    int maxLogSize;
    float minRate;
    float maxRate;
    float minSpeed;
    float maxSpeed;

    float lastVehicleSpawnTime;
    float nextVehicleSpawnTime;

    /// <summary>
    /// Each value is a separate bit, so lanes combine them with |. For example, CARS | TRUCKS is 3
    /// and yields the tags wagon, compact and semi truck.
    /// </summary>
    [FlagsAttribute]
    public enum VEHICLES:int
    {
        NONE = 0,
        CARS = 1,
        MEDIUM_TRUCKS = 16,
        TRUCKS = 2,
        LOGS = 4,
        TRAINS = 8
    }

    internal VEHICLES vehicles;

    /*
     * SpawnPoint Class 
     * Used only in this script
     */

    internal class SpawnPoint
    {
        public GameObject spawn;
        /// <summary>
        /// A speed of -1 means none has been picked yet. FixedUpdate draws one at the next spawn
        /// and keeps it, so every vehicle from a point moves at the same speed.
        /// </summary>
        public float speed;
        /// <summary>
        /// nextSpawnTime and currentTime start at 0, so a spawn point launches on its first running
        /// step.
        /// </summary>
        public float nextSpawnTime;
        public float currentTime;

        public SpawnPoint(GameObject spawn, float speed)
        {
            this.spawn = spawn;
            this.speed = speed;
            this.nextSpawnTime = 0;
        }
    }

    /*
     * TrafficGenerator Class
     */

    internal List<SpawnPoint> spawns;
    float currentDeltaTime;

    public void Init(List<GameObject> spawns)
    {
        this.spawns = new List<SpawnPoint>();
        foreach(GameObject obj in spawns)
        {
            this.spawns.Add(new SpawnPoint(obj, -1));
        }
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    /// <summary>
    /// Clears each speed back to -1 so the next run draws new speeds; the spawn clocks keep their
    /// values.
    /// </summary>
    public void Reset()
    {
        mode = RoadMode.WAITING;

        foreach (SpawnPoint spawn in spawns)
        {
            spawn.speed = -1;
        }
    }

    /// <summary>
    /// maxLogSize sets how many log tags, log1 up to logN, enter the draw when LOGS is set.
    /// </summary>
    public void RunLog(VEHICLES vehicles, float minRate, float maxRate, float minSpeed, float maxSpeed, int maxLogSize)
    {
        this.maxLogSize = maxLogSize;
        Run(vehicles, minRate, maxRate, minSpeed, maxSpeed);
    }

    public void Run(VEHICLES vehicles, float minRate, float maxRate, float minSpeed, float maxSpeed)
    {
        nextVehicleSpawnTime = 0;
        lastVehicleSpawnTime = 0;
        this.minRate = minRate;
        this.maxRate = maxRate;
        this.minSpeed = minSpeed;
        this.maxSpeed = maxSpeed;

        this.vehicles = vehicles;
        this.mode = RoadMode.RUNNING;
        // While generatingMap is set, FixedUpdate advances each spawn clock by simulatedDelta
        // instead of the frame time, so each pass below counts as one second.
        gm.generatingMap = true;
        gm.simulatedDelta = 1;
        const float startTime = 20; //cars start 20 seconds ago to make sure each spawn point has a vehicle
        // Twenty one-second passes, each followed by a FixedUpdate broadcast to every managed
        // item, leave the lane as if traffic had been running for twenty seconds.
        for (int i = 0; i < startTime; i++)
        {
            FixedUpdate();
            // The items are copied first, so the loop is not affected if a broadcast changes the
            // manager's collection.
            List<GameObject> items = new List<GameObject>(GetComponent<ItemManager>().GetAllItems());

            //Manually update the items now so there isn't a delay between the fake delta and actual delta
            foreach (GameObject obj in items)
            {
                obj.BroadcastMessage("FixedUpdate", SendMessageOptions.DontRequireReceiver);
            }
        }
        gm.generatingMap = false;
    }

    public void Stop()
    {
        GetComponent<ItemManager>().DisableAndRemoveAllItems();
        mode = RoadMode.WAITING;
    }

    public void FixedUpdate()
    {
        // Tags are rebuilt on every step from the flags. While RUNNING they must produce at least
        // one tag, since one is picked by index.
        List<String> vehicleTags = new List<String>();
        if ((this.vehicles & VEHICLES.CARS) == VEHICLES.CARS)
        {
            vehicleTags.Add("wagon");
            vehicleTags.Add("compact");
        }

        if ((this.vehicles & VEHICLES.MEDIUM_TRUCKS) == VEHICLES.MEDIUM_TRUCKS)
        {
            vehicleTags.Add("moving truck");
        }

        if ((this.vehicles & VEHICLES.TRUCKS) == VEHICLES.TRUCKS)
        {
            vehicleTags.Add("semi truck");
        }

        if ((this.vehicles & VEHICLES.TRAINS) == VEHICLES.TRAINS)
        {
            vehicleTags.Add("train");
        }

        if ((this.vehicles & VEHICLES.LOGS) == VEHICLES.LOGS)
        {
            
            for(int i = 1; i < maxLogSize+1; i++)
            {
                vehicleTags.Add("log"+i);
            }
        }

        if (mode == RoadMode.RUNNING)
        {
            foreach (SpawnPoint sp in spawns)
            {

                /*
                 * Checks if on fixed game time to spawn a vehicle.
                 */

                if (sp.currentTime >= sp.nextSpawnTime)
                {
                    Vector3 dir;

                    // Each tag is equally likely, so with CARS and TRUCKS a car is drawn two times
                    // in three.
                    GameObject vehicle = gm.om.GetObjectByTag(vehicleTags[gm.rand.Next(vehicleTags.Count)]);
                    float vehicleLength;
                    /* SPAWN THE CURRENT VEHICLE */

                    if (vehicle.GetComponent<Car>() != null)
                    {
                        vehicle.GetComponent<Car>().Stop();
                        vehicle.GetComponent<Car>().Reset();
                        vehicleLength = vehicle.GetComponent<Car>().carLength;
                    }
                    else
                    {
                        vehicle.GetComponent<Log>().Reset();
                        vehicleLength = vehicle.GetComponent<Log>().logLength;
                    }

                    vehicle.transform.position = sp.spawn.transform.position;

                    if (sp.speed == -1)
                    {
                        sp.speed = gm.GetRandomFloat(minSpeed, maxSpeed);
                    }

                    /*
                     * The direction is taken from the spawn's name (spawnLeft, spawnRight, etc..)
                     */

                    if (sp.spawn.name.IndexOf("left", System.StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        dir = new Vector3(1, 0, 0);
                        vehicle.transform.rotation = Quaternion.Euler(0, -90, 0);
                    }
                    else
                    {
                        dir = new Vector3(-1, 0, 0);
                        vehicle.transform.rotation = Quaternion.Euler(0, 90, 0);
                    }

                    if (vehicle.GetComponent<Car>() != null)
                    {
                        vehicle.GetComponent<Car>().Run(sp.speed, dir.x);
                    }
                    else
                    {
                        vehicle.GetComponent<Log>().Run(sp.speed, dir.x);
                    }

                    vehicle.SetActive(true);


                    GetComponent<ItemManager>().AddItem(vehicle);

                    // vehicleLength / speed is the time the vehicle takes to travel its own
                    // length, so the random gap starts once its tail clears the spawn. For
                    // example, length 4 at speed 2 with a gap of 1–3 puts the next spawn 3 to 5
                    // seconds later.
                    sp.nextSpawnTime = sp.currentTime + (vehicleLength / sp.speed) + gm.GetRandomFloat(minRate, maxRate);
                }

                /*
                 * Obj's time should be counted different when generating the map because its skipping 20 seconds
                 */

                if (gm.generatingMap)
                {
                    sp.currentTime += gm.simulatedDelta;
                }
                else
                {
                    // Inside FixedUpdate, Time.deltaTime returns the fixed step.
                    sp.currentTime += Time.deltaTime;
                }
            }
        }
    }
}
