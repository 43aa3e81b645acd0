/*
 * Emits smoke puffs beneath a moving player. On each fixed step, while a PlayerController in the
 * parents is not WAITING, it launches a puff once the jittered interval has passed.
 */
using UnityEngine;

public class SmokeGenerator : MonoBehaviour
{

    public enum SmokeMode
    {
        RUNNING,
        WAITING
    }

    float rateFuzz;
    float lastSmokeTime;
    public GameManager gm;
    public float rate = 0.03f;
    internal SmokeMode mode = SmokeMode.WAITING;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void FixedUpdate()
    {
        if (gameObject.GetComponentInParent<PlayerController>() != null && gameObject.GetComponentInParent<PlayerController>().mode != PlayerController.PlayerMode.WAITING)
        {
            // rateFuzz lies within ±rate/2, so with the default rate of 0.03 the gap between
            // attempts is 0.015 to 0.045 seconds.
            if (Time.time - lastSmokeTime > rate + rateFuzz)
            {
                /* add the smoke object */
                GameObject nSmoke = gm.om.GetObjectByTag("smoke");
                Smoke smoke = nSmoke.GetComponent<Smoke>();
                smoke.Reset();

                // A puff that is still animating is left alone, but the timer below is reset
                // anyway, so that attempt is skipped.
                if (smoke.mode == Smoke.SmokeMode.WAITING)
                {
                    float offset = 0.1f;
                    nSmoke.SetActive(true);
                    Vector3 pos = new Vector3(gm.GetRandomFloat(-offset, offset), 0.05f, gm.GetRandomFloat(-offset, offset));
                    smoke.Reset();
                    // Puffs start up to 0.1 off in x and z and 0.05 above this object, and grow to
                    // a random size between 0.1 and 0.3.
                    smoke.Run(transform.position + pos, 0, gm.GetRandomFloat(0.1f, 0.3f), gm.GetRandomFloat(3, 3));
                }

                rateFuzz = gm.GetRandomFloat(-rate/2, rate/2);
                lastSmokeTime = Time.time;
            }
        }
    }
}
