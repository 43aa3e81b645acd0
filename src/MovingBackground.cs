using UnityEngine;

public class MovingBackground : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    int count = 0;

    void FixedUpdate()
    {
        // Moves half a unit left and up each physics step and snaps back every 80 steps, 40 units,
        // so the pattern must repeat at that offset.
        GetComponent<RectTransform>().anchoredPosition += new Vector2(-0.5f, 0.5f);
        count++;
        if (count % 80 == 0)
        {
            GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        }
    }

}
