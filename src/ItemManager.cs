/*
 * Keeps the list of pooled objects owned by this object. AddItem calls ReleaseMe and then SetOwner
 * before listing an item, RemoveItem drops it if present, and DisableAndRemoveAllItems deactivates
 * the listed items and empties the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemManager : MonoBehaviour
{

    public bool soundAllowed;

    public List<GameObject> items = new List<GameObject>();

    // Use this for initialization
    void Start()
    {

    }

    public void AddItem(GameObject item)
    {
        item.GetComponent<ReusuableItem>().ReleaseMe();
        item.GetComponent<ReusuableItem>().SetOwner(this.gameObject);
        items.Add(item);
    }

    public void RemoveItem(GameObject item)
    {
        int index = items.IndexOf(item);
        if (index != -1)
        {
            items.RemoveAt(index);
        }
    }

    public List<GameObject> GetAllItems()
    {
        return items;
    }

    public void DisableAndRemoveAllItems()
    {
        soundAllowed = false;
        // Each pass handles items[0] and nothing here removes it, so the loop moves on only as
        // entries leave the list through calls such as RemoveItem.
        while (items.Count > 0)
        {
            GameObject item = items[0];
            item.GetComponent<ReusuableItem>().ReleaseMe();
            item.SetActive(false);
        }
        items.Clear();
    }
}
