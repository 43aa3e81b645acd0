/*
 * Remembers which pool owns this object; ReleaseMe returns it to that owner's ItemManager once,
 * then forgets the owner.
 */
using UnityEngine;

public class ReusuableItem : MonoBehaviour {
	public GameObject owner = null;

	// Use this for initialization
	void Start () {
	
	}

	public void SetOwner(GameObject owner) {
		this.owner = owner;
	}

	public void ReleaseMe() {
		if (owner != null) {
			owner.GetComponent<ItemManager> ().RemoveItem (gameObject);
			owner = null;
		}
	}
}
