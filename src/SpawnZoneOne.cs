/*
 * Fills a hand-built layout whose markers are children tagged TreePlaceholder or named
 * PlayerSpawn. Run turns each visible marker into either a randomly chosen obstacle or the
 * player's position, hiding the marker as it goes. A visible renderer is what marks a spot still
 * waiting to be filled. ItemManager keeps the placed items so Stop can clear them and deactivate
 * the zone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpawnZoneOne : MonoBehaviour
{
    public GameManager gm;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Run()
    {
        transform.position = new Vector3(0, 0, 0);
        
        List<String> items = new List<String>();

        items.Add("rock");
        items.Add("tree1");
        items.Add("tree2");
        items.Add("tree3");
        items.Add("tree4");

        //first max out the grid
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject child = transform.GetChild(i).gameObject;
            if (!child.GetComponent<MeshRenderer>().enabled)
            {
                if(child.CompareTag("TreePlaceholder"))
                {
                    child.GetComponent<MeshRenderer>().enabled = true;
                }
                else if (child.name == "PlayerSpawn")
                {
                    child.GetComponent<MeshRenderer>().enabled = true;
                }
            }
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject child = transform.GetChild(i).gameObject;
            
            if (child.GetComponent<MeshRenderer>().enabled)
            {
                if(child.CompareTag("TreePlaceholder"))
                {
                    GameObject item;

                    /* place down a regular item */
                    do
                    {
                        item = gm.om.GetObjectByTag(items[gm.rand.Next(0, items.Count)]);
                    } while (item.activeSelf);

                    item.transform.position = child.transform.position;
                    item.transform.Rotate(0.0f, gm.rand.Next(0, 4) * 90.0f, 0.0f);
                    item.SetActive(true);

                    gameObject.GetComponent<ItemManager>().AddItem(item);
                    child.GetComponent<MeshRenderer>().enabled = false;
                    // Setting i to -1 restarts the scan from child 0 after each placement. The
                    // loop ends once a full pass finds no visible marker, since every hit hides
                    // one.
                    i = -1;
                }
                else if (child.name == "PlayerSpawn")
                {
                    gm.player.transform.position = child.transform.position + new Vector3(0, 0.1f, 0);
                    child.GetComponent<MeshRenderer>().enabled = false;
                    i = -1;
                }
            }
        }
    }

    public void Stop()
    {
        GetComponent<ItemManager>().DisableAndRemoveAllItems();
        gameObject.SetActive(false);
    }
}
