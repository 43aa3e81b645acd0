/*
 * Sets up one single-lane road segment: it alternates the road material, starts traffic from one
 * randomly chosen end with a vehicle mix and gaps scaled by difficulty, and places gold along the
 * road. FixedUpdate plays a horn at random intervals.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OneLaneRoadController : MonoBehaviour {
	public GameManager gm;
	internal TrafficGenerator t;
	internal GameObject seperator;
	public static int runCount = 0;
	public Material matRoad1;
	public Material matRoad2;
	/// <summary>
	/// Static, so all roads share one horn timer and at most one honks per interval.
	/// </summary>
	static float globalNextSoundTime = 0f;

	void Start () {	}

	public void Stop() {
		if (t != null) {
			t.Stop ();
		}

		if (seperator != null) {
			seperator.SetActive (false);
		}

		gameObject.SetActive(false);
	}

	public void FixedUpdate () {
		if (Time.time >= globalNextSoundTime && GetComponent<ItemManager>().soundAllowed) {
			if (!gm.machine.gameObject.activeSelf && !gm.gift.gameObject.activeSelf) {
				gm.PlaySound ("horn 1", 0f, 1f);
			}
			globalNextSoundTime = Time.time + gm.GetRandomFloat (3f, 9f);
		}
	}

	public void Reset() {
		seperator = null;
	}

	public void Run(float difficulty) {
		// runCount is static, so successive roads alternate materials across instances; even
		// counts get matRoad1.
		if (runCount++ % 2 == 0) {
			GetComponent<Renderer> ().material = matRoad1;
		} else {
			GetComponent<Renderer> ().material = matRoad2;
		}

		t = GetComponent<TrafficGenerator> ();

		TrafficGenerator.VEHICLES vehicles = TrafficGenerator.VEHICLES.NONE;
		List<GameObject> lst = new List<GameObject> ();
		if (gm.rand.Next (0, 2) == 0) {
			lst.Add (transform.Find ("spawnLeft1").gameObject);
		} else {
			lst.Add (transform.Find ("spawnRight1").gameObject);
		}
		t.Init (lst);

		vehicles |= TrafficGenerator.VEHICLES.CARS;
		if (difficulty > 0.01f) {
			vehicles |= TrafficGenerator.VEHICLES.MEDIUM_TRUCKS;
		}
		if (difficulty > 0.1f) {
			vehicles |= TrafficGenerator.VEHICLES.TRUCKS;
		}

		float min_gap = 0f;
		// Difficulty 0.5 gives a gap range of 0 to 5 and a last argument of max(2.5, 2) = 2.5.
		// Difficulty 0 allows only cars, with gaps up to 10.
		float max_gap = (1f - difficulty) * 10f;

		t.Run (vehicles, min_gap, max_gap, 2f, Mathf.Max(difficulty * 5f, 2f));

		List<int> lstPos = new List<int>();
		for (int  i = 10; i < 40; i++) {
			lstPos.Add (i);
		}
		gm.GenerateGold (gameObject, lstPos);
	}
}
