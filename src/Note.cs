/*
 * Bobs a note sprite in a random colour: Run resets its phase and picks a fully saturated hue, and
 * FixedUpdate moves it up and down 0.2 units using unscaled time.
 */
using UnityEngine;

public class Note : MonoBehaviour
{

    private float progress;
    public GameManager gm;
    public SpriteRenderer inner;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Run()
    {
        progress = 0;
        inner.color = Color.HSVToRGB(gm.GetRandomFloat(0, 1), 1f, 1f);
    }

    public void FixedUpdate()
    {
        progress += Time.unscaledDeltaTime * 5;
        inner.transform.localPosition = new Vector3(0, Mathf.Sin(progress) * 0.2f, 0);
    }

}
