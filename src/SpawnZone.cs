/*
 * Builds a fixed layout of obstacles on a 50 by 17 grid around this object and moves the player to
 * a set start. Each tile picks one of five tags at random. Every placed item is registered with
 * ItemManager, so Stop can remove them all before deactivating the zone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpawnZone : MonoBehaviour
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
        List<String> items = new List<String>();
        items.Add("rock");
        items.Add("tree1");
        items.Add("tree2");
        items.Add("tree3");
        items.Add("tree4");

        gm.player.transform.position = new Vector3(0, 0.1f, -5);

        for (int z = 0; z < 17; z++)
        {
            for (int x = 0; x < 50; x++)
            {
                bool gridPlacement = false;

                /* always on outter corners */
                if (x <= 20 || x >= 30)
                {
                    if (z == 0)
                    {
                        gridPlacement = true;
                    }
                }
                else
                {
                    if (z == 10)
                    {
                        gridPlacement = true;
                    }
                }

                /* on inner corners */
                if (((x >= 19 && x <= 20) || (x <= 31 && x >= 30)))
                {
                    if (z < 10)
                    {
                        gridPlacement = true;
                    }
                }

                if (gridPlacement)
                {
                    GameObject item = gm.om.GetObjectByTag(items[gm.rand.Next(0, items.Count)]);
                    // The -24.5 offset centres the 50 columns on the zone, with column 0 at -24.5
                    // and column 49 at 24.5. Rows run toward negative z.
                    item.transform.position = gameObject.transform.position + new Vector3(-24.5f + x, 0.5f, -z);
                    // Rotate turns relative to the item's current rotation, in whole quarter
                    // turns.
                    item.transform.Rotate(0.0f, gm.rand.Next(0, 4) * 90.0f, 0.0f);
                    item.SetActive(true);
                    GetComponent<ItemManager>().AddItem(item);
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
