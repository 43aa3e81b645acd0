/*
 * Lays out one river row per Run. A coin flip chooses either leaves on shuffled slots, with gold
 * generated on those slots, or a log TrafficGenerator whose spawn side alternates between runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class River : MonoBehaviour {

	internal int forcedOpenIndex;

	public GameManager gm;

	TrafficGenerator t;

	public class Slot {
		public int index;
		public bool open;

		public Slot(int index, bool open) {
			this.index = index;	
			this.open = open;
		}
	}

	enum RIVER_TYPE {
		LOGS = 0,
		LEAFS = 1
	};
	static RIVER_TYPE lastRiverType;

	void Start () {
	
	}

	void Update () {
	}

	public void Reset() {	
		forcedOpenIndex = -1;
	}

	public void Stop() {
		if (t != null) {
			t.Stop ();
		}

		gameObject.SetActive (false);
	}

	/// <summary>
	/// Static, so the log spawn side alternates across all River instances, not per river.
	/// </summary>
	static float lastDirection = 1f;
	public void Run(float difficulty) {

		if (gm.rand.Next(0, 2) == 0) {
			List<Slot> temp = new List<Slot> ();
			List<Slot> shuffled = new List<Slot> ();
			for (int i = 10; i < 40; i++) {
				temp.Add (new Slot (i, false));
			}

			// shuffle
			while (temp.Count > 0) {
				int index = gm.rand.Next (0, temp.Count);
				shuffled.Add (temp [index]);
				temp.RemoveAt (index);
			}

			// force the first variation so there is always one open slot
			if (forcedOpenIndex == -1) {
				forcedOpenIndex = shuffled [0].index;
			}

			List<int> goldIndexes = new List<int> ();
			// At least one leaf: with difficulty 0.5, (int)(30 * 0.5) gives 15 leaves, plus the
			// forced slot if it falls outside them. The x offset is index - 24.5, so slots 10 to
			// 39 span -14.5 to 14.5.
			int open = Mathf.Max (1, (int)(shuffled.Count * (1f - difficulty)));
			for (int i = 0; i < shuffled.Count; i++) {
				if (i < open || shuffled[i].index == forcedOpenIndex) {
					GameObject leaf = gm.om.GetObjectByTag ("leaf");
					leaf.GetComponent<Leaf> ().Stop ();
					leaf.GetComponent<Leaf> ().owner = this;
					leaf.transform.position = transform.position + new Vector3 (-24.5f + shuffled [i].index, 0.5f, 0f);
					leaf.SetActive (true);
					GetComponent<ItemManager> ().AddItem (leaf);

					goldIndexes.Add (shuffled [i].index);
				}
			}

			gm.GenerateGold (gameObject, goldIndexes);
		} else {
			t = GetComponent<TrafficGenerator> ();

			// add spawners
			t.Init(new List<GameObject> () {
				lastDirection == 1f ? transform.Find ("spawnLeft1").gameObject : transform.Find ("spawnRight1").gameObject
			});

			lastDirection *= -1f;

			t.RunLog (
				TrafficGenerator.VEHICLES.LOGS,
				0f,
				difficulty * 5f,
				1f,
				difficulty * 10f,
				3
			);
		}
	}
}
