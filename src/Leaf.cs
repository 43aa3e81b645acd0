/*
 * Animates a spinning leaf platform. Start gives it a random heading and a turn speed of 10 to 100
 * degrees per second, which FixedUpdate applies to the inner model. When the player collides with
 * it, Bounce dips the inner model 0.2 units in 0.05 s and springs it back over 0.5 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Leaf : MonoBehaviour
{
    private float turnSpeed;
    public GameObject inner;
    public GameManager gm;
    internal River owner;

    /// <summary>
    /// Set while Bounce runs and cleared at its end, so a collision during a bounce does not start
    /// a second one.
    /// </summary>
    private Coroutine bounceThread;

    // Use this for initialization
    void Start()
    {
        transform.Rotate(0, gm.GetRandomFloat(0, 360), 0);
        turnSpeed = gm.GetRandomFloat(10, 100);
    }

    // Update is called once per frame
    void Update()
    {
    }

    void FixedUpdate()
    {
        inner.transform.Rotate(0, turnSpeed * Time.deltaTime, 0);
    }

    public void Stop()
    {
        GetComponent<ReusuableItem>().ReleaseMe();
        // Clearing owner detaches the leaf from its River when it goes back to the pool.
        owner = null;
    }

    private IEnumerator Bounce()
    {
        float fallHeight = -0.2f;
        float duration = 0.05f;
        float startTime = Time.time;

        do
        {
            float progress = (Time.time - startTime) / duration;
            progress = Mathf.Min(progress, 1.0f);

            float val = EasingFunction.EaseOutCubic(0, fallHeight, progress);
            inner.transform.localPosition = new Vector3(0, val, 0);

            yield return 0;

        } while (Time.time - startTime < duration);

        duration = 0.5f;
        startTime = Time.time;

        do
        {
            float progress = (Time.time - startTime) / duration;
            progress = Mathf.Min(progress, 1.0f);

            float val = EasingFunction.EaseOutElastic(fallHeight, 0, progress);
            inner.transform.localPosition = new Vector3(0, val, 0);

            yield return 0;

        } while (Time.time - startTime < duration);

        bounceThread = null;
    }


    public void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject == gm.player.gameObject && bounceThread == null)
        {
            bounceThread = StartCoroutine(Bounce());
        }
    }
}
