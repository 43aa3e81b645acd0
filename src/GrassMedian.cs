/*
 * Fills a grass strip of 50 one-unit columns with trees, rocks, cones and gold spots. Run shuffles
 * the 30 middle columns, closes a share of them set by difficulty, then walks every column: outer
 * columns get trees, open middle columns get cones or a gold index, and closed ones get a tree or
 * a rock. Trees and rocks are registered with this object's ItemManager so Stop can release them,
 * and the gold indexes go to gm.GenerateGold.
 */
using System.Collections.Generic;
using UnityEngine;

public class GrassMedian : MonoBehaviour
{

    /// <summary>
    /// A middle column, identified by its index from 10 to 39, and whether the player can pass
    /// through it.
    /// </summary>
    private class Slot
    {
        public int index;
        public bool open;

        public Slot(int index, bool open)
        {
            this.index = index;
            this.open = open;
        }

    }

    public GameManager gm;

    public Material grassTexture1;
    public Material grassTexture2;
    public GameObject grass;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Column that must stay open; Reset sets it to -1 so the next Run takes the first shuffled
    /// slot.
    /// </summary>
    internal int forcedOpenIndex;

    public void Reset()
    {
        forcedOpenIndex = -1;
    }

    public void Stop()
    {
        GetComponent<ItemManager>().DisableAndRemoveAllItems();
        this.gameObject.SetActive(false);
    }

    internal static int runCount = 0;

    public void Run(float difficulty)
    {

        // runCount is static, so the two grass materials alternate across all strips rather than
        // per instance, and the first strip to run gets grassTexture1.
        if ((runCount++) % 2 == 0)
        {
            grass.GetComponent<Renderer>().material = grassTexture1;
        }
        else
        {
            grass.GetComponent<Renderer>().material = grassTexture2;
        }

        List<Slot> closedSlots;
        List<Slot> shuffledSlots;
        int lastIndex = -1;

        shuffledSlots = new List<Slot>();

        //make a shuffled list of slots
        closedSlots = new List<Slot>();
        for (int i = 10; i < 40; i++)
        {
            closedSlots.Add(new Slot(i, true));
        }
        // Draws slots at random without replacement, giving a shuffled order of columns 10 to 39.
        do
        {
            int ind = gm.rand.Next(closedSlots.Count);
            shuffledSlots.Add(closedSlots[ind]);
            closedSlots.RemoveAt(ind);

        } while (closedSlots.Count > 0);

        if (forcedOpenIndex == -1)
        {
            forcedOpenIndex = shuffledSlots[0].index;
        }

        //close some of the slots randomly based on difficulty
        for (int i = 1; i < Mathf.Floor(shuffledSlots.Count * difficulty); i++)
        {
            // Shuffle position 0 is never closed, and neither is the forced column; with
            // difficulty 0.5 the loop runs i = 1 to 14 and closes up to 14 of the 30 columns,
            // while difficulty 1 closes up to 29.
            if (forcedOpenIndex != shuffledSlots[i].index)
            {
                shuffledSlots[i].open = false;
            }
        }

        //make some trees, rocks and traffic cones
        List<int> goldIndexes = new List<int>();
        for (int i = 0; i < 50; i++)
        {
            GameObject go = null;

            //left/right quarter - sometimes place a tree. (this needs to remain 4 just after open closed slots because it's less random otherwise, or there are too many cones to the sides)
            if (i < 6 || i > 43)
            {
                // Columns 0–5 and 44–49 get a tree on a coin flip, and columns 6–9 and 40–43
                // always get one.
                if (gm.rand.Next(0, 2) == 0)
                {
                    go = gm.om.GetObjectByTag("tree" + gm.rand.Next(1, 5));
                }
            }
            else if (i < 10 || i > 39)
            {
                //sides always yes to trees
                go = gm.om.GetObjectByTag("tree" + gm.rand.Next(1, 5));
            }
            else
            {
                //now check the shuffled list for open/closed
                for (int j = 0; j < shuffledSlots.Count; j++)
                {
                    // Each middle column matches exactly one slot, since the shuffle holds each
                    // index from 10 to 39 once.
                    if (shuffledSlots[j].index == i)
                    {
                        if (shuffledSlots[j].open)
                        {
                            if (gm.rand.Next(0, 2) == 0)
                            {
                                //make traffic cones
                                for (int k = 0; k < 3; k++)
                                {
                                    // Three cones sit side by side 0.33 apart around the column
                                    // centre, raised an extra 0.6; they are not added to
                                    // ItemManager, and a pooled cone that is already active is
                                    // left where it is.
                                    go = gm.om.GetObjectByTag("cone");

                                    if (!go.activeSelf)
                                    {
                                        go.GetComponent<Cone>().Reset();
                                        go.transform.position =
                                        new Vector3(transform.position.x + i - 25 + 0.5f - 0.33f + k * 0.33f, transform.position.y + transform.localScale.y / 2 + 0.6f, transform.position.z);
                                        go.SetActive(true);
                                    }

                                    go = null;
                                }
                            }
                            else
                            {
                                // Open columns without cones are passed to GenerateGold as places
                                // where gold can go.
                                goldIndexes.Add(shuffledSlots[j].index);
                            }
                        }
                        else
                        {
                            if (gm.rand.Next(0, 2) == 0)
                            {
                                //spawn in a tree
                                go = gm.om.GetObjectByTag("tree" + gm.rand.Next(1, 5));
                            }
                            else
                            {
                                go = gm.om.GetObjectByTag("rock");
                            }

                            //pick a rotation different from the last one
                            int rotationIndex;
                            // Rerolls until the quarter turn differs from the last closed
                            // column's, so consecutive obstacles face different ways; lastIndex is
                            // local, so this holds only within one Run.
                            do
                            {
                                rotationIndex = gm.rand.Next(0, 4);
                            } while (rotationIndex == lastIndex);
                            lastIndex = rotationIndex;
                            go.transform.Rotate(0, 90 * rotationIndex, 0);
                        }
                    }
                }
            }

            if (go != null)
            {
                // Column i sits at x offset i - 25 + 0.5, so column 0 is at -24.5 and column 49 at
                // +24.5, centring the 50 columns on the strip, and y is the strip's top surface.
                go.transform.position =
                    new Vector3(transform.position.x + i - 25 + 0.5f, transform.position.y + transform.localScale.y / 2, transform.position.z);
                go.SetActive(true);
                GetComponent<ItemManager>().AddItem(go);
            }
        }

        gm.GenerateGold(this.gameObject, goldIndexes);
    }

}
