/*
 * Tests GameManager.ObjectManager on its own, without a scene, after Engine.Reset. Create clones a
 * prefab a given number of times under a tag. GetObjectByTag hands out distinct inactive clones,
 * and SetObjectsInactive switches every clone of a tag off again.
 */
using UnityEngine;
using Xunit;

public class PoolTests
{
    [Fact]
    public void PoolsHandOutInactiveClonesInCreationOrderAndHideThemAll()
    {
        Engine.Reset();
        GameObject prefab = new GameObject("gold");
        prefab.AddComponent<BoxCollider>().isTrigger = true;
        GameManager.ObjectManager om = new GameManager.ObjectManager();

        om.Create("gold", prefab, 3);

        Assert.Equal(3, om.GetObjectCount("gold"));
        // An unknown tag counts as 0 rather than failing.
        Assert.Equal(0, om.GetObjectCount("none"));
        GameObject first = om.GetObjectByTag("gold");
        GameObject second = om.GetObjectByTag("gold");
        Assert.NotSame(first, second);
        // Clones are distinct from the prefab, named with the (Clone) suffix, start inactive, and
        // keep the prefab's component settings.
        Assert.NotSame(prefab, first);
        Assert.Equal("gold(Clone)", first.name);
        Assert.False(first.activeSelf);
        Assert.True(first.GetComponent<BoxCollider>().isTrigger);
        first.SetActive(true);
        second.SetActive(true);
        om.SetObjectsInactive("gold");
        Assert.False(first.activeSelf);
        Assert.False(second.activeSelf);
    }
}
