/*
 * Runs the notice panel shown between rounds, which offers a timed free gift, a rewarded video and
 * a prize machine. Run resets the panels, reads cooldown timestamps stored in PlayerPrefs as tick
 * strings, and animates in each panel whose condition holds, or stops and returns home if none
 * does. Each button hides the notice, activates the gift or machine object and polls until it
 * deactivates, then calls Run again so the notice is rebuilt after every reward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class Notice : MonoBehaviour {
	public Sprite giftSpriteFlashing;
	public Sprite giftSprite;
	public Sprite prizeSpriteFlashing;
	public Sprite prizeSprite;
	public GameObject panGiftNotice;
	public GameObject panPrizeNotice;
	public GameObject panEarnNotice;
	public GameObject inner;
	public GameManager gm;
	public Image giftButton;
	public Image prizeButton;
	public Text txtNextGiftTime;

	void Awake () {
		txtNextGiftTime.gameObject.SetActive (false);
	}

	void Start() {
		
	}

	/// <summary>
	/// Only a finished video starts the earn cooldown and grants a gift; a skipped or failed video
	/// just rebuilds the notice through Run.
	/// </summary>
	void HandleShowResult (ShowResult result) {
		switch (result) {
		case ShowResult.Finished:
			inner.gameObject.SetActive (false);
			PlayerPrefs.SetString ("next earn time", (DateTime.Now + new TimeSpan (0, 1, 0)).Ticks.ToString ());
			gm.gift.gameObject.SetActive (true);
			gm.gift.Run (true);
			StartCoroutine (WaitForGiftToFinish ());
			break;
		case ShowResult.Skipped:
			inner.gameObject.SetActive (false);
			Run ();
			break;
		case ShowResult.Failed:
			inner.gameObject.SetActive (false);
			Run ();
			break;
		}
	}

	public void BtnEarnClick() {
		if (Advertisement.IsReady ("rewardedVideo")) {
			txtNextGiftTime.gameObject.SetActive (false);
			var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show ("rewardedVideo", options);
		}
	}

	public void BtnGiftClick(){
		txtNextGiftTime.gameObject.SetActive (false);
		inner.gameObject.SetActive (false);
		gm.gift.gameObject.SetActive (true);
		gm.gift.Run (false);
		panGiftNotice.SetActive (false);
		StartCoroutine (WaitForGiftToFinish ());

		// The count is read before it is incremented. On Android, claims with counts 0 to 3 wait 1
		// minute, count 4 waits 10 minutes, and 5 or more wait 60 minutes, so the fifth claim is
		// the first 10-minute wait. Every other platform waits 1 minute.
		int cnt = PlayerPrefs.GetInt ("gift count", 0);
		PlayerPrefs.SetString ("next gift time", (DateTime.Now + new TimeSpan (0, 60, 0)).Ticks.ToString ());
		if (Application.platform == RuntimePlatform.Android) {
			if (cnt < 4) {
				PlayerPrefs.SetString ("next gift time", (DateTime.Now + new TimeSpan (0, 1, 0)).Ticks.ToString ());
			} else if (cnt < 5) {
				PlayerPrefs.SetString ("next gift time", (DateTime.Now + new TimeSpan (0, 10, 0)).Ticks.ToString ());
			} else {
				PlayerPrefs.SetString ("next gift time", (DateTime.Now + new TimeSpan (0, 60, 0)).Ticks.ToString ());
			}
		} else {
			PlayerPrefs.SetString ("next gift time", (DateTime.Now + new TimeSpan (0, 1, 0)).Ticks.ToString ());
		}
		cnt++;
		PlayerPrefs.SetInt ("gift count", cnt);
	}

	public void BtnPrizeClick(){
		txtNextGiftTime.gameObject.SetActive (false);
		inner.gameObject.SetActive (false);
		gm.machine.gameObject.SetActive (true);
		gm.machine.Run ();
		StartCoroutine (WaitForPrizeToFinish ());
	}

	IEnumerator WaitForGiftToFinish(){
		while (gm.gift.gameObject.activeSelf) {
			yield return 0;
		}
		Run ();
	}

	IEnumerator WaitForPrizeToFinish(){
		while (gm.machine.gameObject.activeSelf) {
			yield return 0;
		}
		Run ();
	}

	void Reset() {
		txtNextGiftTime.gameObject.SetActive (false);
		panGiftNotice.gameObject.SetActive (false);
		panPrizeNotice.gameObject.SetActive (false);
		panEarnNotice.gameObject.SetActive (false);
		inner.gameObject.SetActive (true);
	}

	public void Stop() {
		gameObject.SetActive (false);
		gm.HideContinueButton ();
		gm.ShowHomeScreen ();
	}

	/// <summary>
	/// A queued continue is honoured only while the buttons are visible, and clearing the flag
	/// makes it act once.
	/// </summary>
	public void FixedUpdate () {
		if (inner.activeSelf) {
			if (gm.continueQueued) {
				gm.continueQueued = false;
				Stop ();
			}
		}

		if (inner.activeSelf) {
			// Time.time * 5, truncated, changes every 0.2 s, so its parity swaps which of the two
			// buttons shows its flashing sprite.
			if ((int)(Time.time * 5f) % 2 == 0) {
				giftButton.sprite = giftSpriteFlashing;
				prizeButton.sprite = prizeSprite;
			} else {
				giftButton.sprite = giftSprite;
				prizeButton.sprite = prizeSpriteFlashing;
			}
		}
	}

	public void Run() {
		bool showNotice = false;

		Reset ();

		// A missing key parses as 0 ticks, a date long past, so on a first run both the gift and
		// the earn panels are due.
		DateTime nextGift = new DateTime (long.Parse (PlayerPrefs.GetString ("next gift time", "0")));
		DateTime nextEarn = new DateTime (long.Parse (PlayerPrefs.GetString ("next earn time", "0")));
		// The cast truncates and the value is raised to at least 1: with 30.7 minutes left the
		// text reads NEXT GIFT IN 30 MINUTES, and an elapsed timer reads NEXT GIFT IN 1 MINUTE.
		int mins = (int)(nextGift - DateTime.Now).TotalMinutes;
		if (mins < 1) {
			mins = 1;
		}
		txtNextGiftTime.text = "NEXT GIFT IN " + mins + " MINUTE" + (mins > 1 ? "S" : "");

		if (DateTime.Now > nextEarn) {
			showNotice = true;
			StartCoroutine (AnimateInGiftButton (panEarnNotice));
		}

		// Without an available prize the gift panel never appears; instead the mobile ad opens
		// once, and the PlayerPrefs flag stops it on later runs.
		if (gm.machine.GetAvailablePrize () != null) {
			if (DateTime.Now > nextGift) {
				showNotice = true;
				StartCoroutine (AnimateInGiftButton (panGiftNotice));
				txtNextGiftTime.gameObject.SetActive (false);
			}
		} else {
			if (PlayerPrefs.GetInt ("showed mobile ad", 0) == 0) {
				showNotice = true;
				gm.BtnPhoneClick ();
				StartCoroutine (WaitForMobileAdToFinish ());
				PlayerPrefs.SetInt ("showed mobile ad", 1);
			}
		}

		// The prize panel needs both 100 gold and an available prize.
		if (gm.player.goldAmount >= 100 && gm.machine.GetAvailablePrize() != null) {
			showNotice = true;
			StartCoroutine (AnimateInGiftButton (panPrizeNotice));
		}

		if (!showNotice) {
			Stop ();
		} else {
			// The countdown text stands in for the gift panel when a prize exists but the gift is
			// still cooling down.
			if (!panGiftNotice.gameObject.activeSelf && gm.machine.GetAvailablePrize() != null) {
				txtNextGiftTime.gameObject.SetActive (true);
			}

			gm.ShowContinueButton (false);
		}
	}

	/// <summary>
	/// Hides the continue button on every frame while the ad panel is open, then closes the notice
	/// outright instead of calling Run.
	/// </summary>
	IEnumerator WaitForMobileAdToFinish() {
		while (gm.panelMobileAd.activeSelf) {
			gm.HideContinueButton ();
			yield return 0;
		}
		Stop ();
	}

	/// <summary>
	/// After 0.1 s the panel grows vertically from zero over 0.3 s with an exponential ease and a
	/// prompt sound plays. Its Inner child then slides from x = -800 to 0 over 0.5 s. Panels
	/// started together animate in parallel.
	/// </summary>
	IEnumerator AnimateInGiftButton(GameObject panel) {
		panel.gameObject.SetActive (true);

		panel.transform.localScale = new Vector3 (1f, 0f, 1f);
		panel.transform.Find ("Inner").gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-800f, panel.transform.Find ("Inner").gameObject.GetComponent<RectTransform> ().anchoredPosition.y);

		yield return new WaitForSeconds (0.1f);
		float startTime = Time.time;
		float duration = 0.3f;
		while (Time.time - startTime < duration) {
			float val = EasingFunction.EaseOutExpo (0f, 1f, (Time.time - startTime) / duration);
			panel.transform.localScale = new Vector3 (1f, val, 1f);
			yield return 0;
		}
		gm.PlaySound ("prompt", 0f, 0.6f);

		startTime = Time.time;
		duration = 0.5f;
		while (Time.time - startTime < duration) {
			float val = EasingFunction.EaseOutQuad (-800f, 0f, (Time.time - startTime) / duration);
			panel.transform.Find ("Inner").gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (val, panel.transform.Find ("Inner").gameObject.GetComponent<RectTransform> ().anchoredPosition.y);
			yield return 0;
		}
		yield return 0;
	}
}
