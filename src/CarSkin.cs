using UnityEngine;

/// <summary>
/// PrettyName is the display name, and it is also the key used to match skins.
/// </summary>
public class CarSkin : MonoBehaviour {

	public string PrettyName;

	// Use this for initialization
	void Start () {
		
	}
}
