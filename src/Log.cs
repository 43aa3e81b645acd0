/*
 * Moves a pooled log sideways and bounces it under the player. Run sets speed and direction,
 * FixedUpdate advances x each physics step and deactivates the log once it passes 25 units either
 * side of the origin, and Reset zeroes its motion for reuse. A collision with the player starts
 * Bounce only for objects whose name contains "Log".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Log : MonoBehaviour
{
    private float speed = 0;
    private float direction = 0;
    public GameManager gm;
    public float logLength;
    public GameObject inner;

    private Coroutine bounceThread;

    // Use this for initialization
    void Start()
    {

    }

    public void Stop()
    {
        GetComponent<ReusuableItem>().ReleaseMe();
    }

    public void Run(float speed, float direction)
    {
        this.speed = speed;
        this.direction = direction;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Reset()
    {
        speed = 0;
        direction = 0;
        // A log deactivated mid-bounce loses its coroutine, so reuse clears the marker.
        bounceThread = null;
    }

    public void FixedUpdate()
    {
        float delta = Time.deltaTime;
        // While gm.generatingMap is set, the fixed gm.simulatedDelta replaces the frame delta, so
        // each step run during map generation moves the log by a set amount.
        if (gm.generatingMap)
        {
            delta = gm.simulatedDelta;
        }

        // direction scales speed: with direction -1 and speed 3, the log moves 3 units per second
        // toward negative x.
        transform.position += new Vector3(direction * speed * delta, 0, 0);
        if (transform.position.x < -25f || transform.position.x > 25f)
        {
            this.gameObject.SetActive(false);
        }
    }

    private IEnumerator Bounce()
    {
        // The inner model rests at 0.357; the dip takes it to 0.157, and the elastic ease brings
        // it back to 0.357.
        float startHeight = 0.357f;
        float fallHeight = -0.2f;
        float duration = 0.05f;
        float startTime = Time.time;

        do
        {
            float progress = (Time.time - startTime) / duration;
            progress = Mathf.Min(progress, 1.0f);

            float val = EasingFunction.EaseOutCubic(startHeight, startHeight + fallHeight, progress);
            inner.transform.localPosition = new Vector3(0, val, 0);

            yield return 0;

        } while (Time.time - startTime < duration);

        duration = 0.5f;
        startTime = Time.time;

        do
        {
            float progress = (Time.time - startTime) / duration;
            progress = Mathf.Min(progress, 1.0f);

            float val = EasingFunction.EaseOutElastic(startHeight + fallHeight, startHeight, progress);
            inner.transform.localPosition = new Vector3(0, val, 0);

            yield return 0;

        } while (Time.time - startTime < duration);

        bounceThread = null;
    }

    public void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject == gm.player.gameObject && bounceThread == null && name.IndexOf("Log") != -1)
        {
            bounceThread = StartCoroutine(Bounce());
        }
    }

}
