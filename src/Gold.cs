/*
 * Controls a pooled gold piece. DoPickup disables its collider and starts KillSelf, which plays
 * the pickup sound, lifts and spins the piece for one second, then hides its renderers and
 * deactivates it. Reset undoes that hiding so the piece can be reused, and Stop hands it back
 * through ReusuableItem.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Gold : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void DoPickup()
    {
        GetComponent<BoxCollider>().enabled = false;
        StartCoroutine(KillSelf());
    }

    public void PlaySound()
    {
        // Volume is read from the saved "sfx volume" preference each time the sound plays.
        GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("sfx volume");
        GetComponent<AudioSource>().Play();
    }

    private IEnumerator KillSelf()
    {
        PlaySound();

        float startTime = Time.time;
        float duration = 1;

        // Rises from 0.1 to 1.5 units above its pickup height while spinning five full turns (1800
        // degrees) about the y axis, both eased over the same 1 s.
        float startHeight = transform.position.y + 0.1f;
        float endHeight = transform.position.y + 1.5f;

        float endRotation = 360 * 5;

        do
        {
            float progress = Time.time - startTime;
            progress /= duration;
            progress = Mathf.Min(1, progress);

            float val = EasingFunction.EaseOutExpo(startHeight, endHeight, progress);
            transform.position = new Vector3(transform.position.x, val, transform.position.z);

            val = EasingFunction.EaseOutExpo(0, endRotation, progress);
            transform.rotation = Quaternion.Euler(-90, val, 0);

            yield return 0;

        } while (Time.time - startTime < duration);

        //hide the gold
        MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer rend in renderers)
        {
            rend.enabled = false;
        }

        this.gameObject.SetActive(false);
    }

    public void Reset()
    {
        MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer rend in renderers)
        {
            rend.enabled = true;
        }

        // Moves the piece to the origin and unparents it, so callers must place it afterwards, as
        // Gift does.
        transform.position = new Vector3(0, 0, 0);
        transform.rotation = Quaternion.Euler(0, 0, 0);

        this.GetComponent<BoxCollider>().enabled = true;
        this.transform.parent = null;
    }

    public void Stop()
    {
        GetComponent<ReusuableItem>().ReleaseMe();
    }
}
