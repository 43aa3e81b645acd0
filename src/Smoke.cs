/*
 * Animates one smoke puff. Run places it and restarts AnimateSize. That coroutine grows the
 * uniform scale from zero to maxSize, holds it for delay seconds, then shrinks it back. Finally it
 * hides the renderer and returns mode to WAITING, so callers can read mode to tell a free puff
 * from a busy one. Reset shows the renderer again before reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Smoke : MonoBehaviour
{
    public enum SmokeMode
    {
        WAITING,
        ACTIVE
    }

    GameManager gm;
    float delay;
    float minSize;
    float maxSize;
    float growSpeed;
    public SmokeMode mode;
    // Start is called before the first frame update
    void Start()
    {

    }

    public void Run(Vector3 vPosition, float minSize, float maxSize, float growSpeed, float delay = 1)
    {
        this.delay = delay;
        transform.position = vPosition;
        this.minSize = minSize;
        this.maxSize = maxSize;
        this.growSpeed = growSpeed;
        mode = SmokeMode.ACTIVE;
        // Stopping earlier coroutines first keeps a reused puff from running two animations that
        // fight over its scale.
        StopAllCoroutines();
        StartCoroutine(AnimateSize());
    }

    IEnumerator AnimateSize()
    {
        transform.localScale = new Vector3(0, 0, 0);
        // Each frame adds maxSize * growSpeed * deltaTime, so growth takes about 1/growSpeed
        // seconds whatever the size. For example, maxSize 0.2 and growSpeed 3 at 50 frames per
        // second gives a delta of 0.012, reached in 17 frames.
        while (transform.localScale.x < maxSize)
        {
            float delta = maxSize * growSpeed * Time.deltaTime;
            transform.localScale += new Vector3(delta, delta, delta);
            yield return 0;
        }

        yield return new WaitForSeconds(delay);

        // The loop ends while the next step would reach zero or below, so the scale never turns
        // negative before the renderer is hidden.
        while (transform.localScale.x - maxSize * growSpeed * Time.deltaTime > 0)
        {
            float delta = maxSize * growSpeed * Time.deltaTime;
            transform.localScale -= new Vector3(delta, delta, delta);
            yield return 0;
        }
        gameObject.GetComponent<MeshRenderer>().enabled = false;
        mode = SmokeMode.WAITING;
    }

    public void Reset()
    {
        gameObject.GetComponent<MeshRenderer>().enabled = true;
        gameObject.GetComponent<MeshRenderer>().material.color = new Color(1, 0.9215687f, 0.7490196f);
    }

    // Update is called once per frame
    void Update()
    {

    }

    void FixedUpdate()
    {

    }

}
