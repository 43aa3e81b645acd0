using UnityEngine;

public class IceCreamTruck : MonoBehaviour
{

    public GameManager gm;
    public GameObject speakerPhone;

    float nextNoteTime = 0;
    Vector3 lastLocation = new Vector3();

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    void FixedUpdate()
    {
        // Notes appear at most every 0.1 seconds, and only after the truck has moved over a unit
        // since the last one.
        if (Time.time > nextNoteTime)
        {
            //Only play music when in game (parent is player x)
            if ((transform.position - lastLocation).magnitude > 1 && transform.parent != null && transform.parent.gameObject == gm.player.skinContainer)
            {
                if (gm.player.driftSpeed > 0)
                {
                    GameObject go = gm.om.GetObjectByTag("note");
                    go.transform.position = speakerPhone.transform.position;
                    go.SetActive(true);
                    go.GetComponent<Note>().Run();
                }

                lastLocation = transform.position;
                nextNoteTime = Time.time + 0.1f;
            }
        }
    }
}
