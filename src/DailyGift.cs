/*
 * Runs a daily reward streak over the days images. Prepare reads the last claimed day and its date
 * from Configuration, marks earlier days as received, and highlights the day that can be claimed
 * now. Claim pays out the diamonds shown on that day's label, or on the day at index 4 unlocks a
 * random locked ball, then stores the day and the current time. activedDay is -1 while nothing can
 * be claimed, and Update then shows a countdown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DailyGift : PopupUI {


	public Image[] days;
	public Sprite receivedSprite;
	public GameObject diamonEffect;
	public GameObject claimBtn;
	public GameObject ballPreview;
	public Text countDownText;


	private int activedDay = -1;


	void Update() {
		// Counts down on the local clock to the next midnight; for example, 22:15:30 shows 01 : 44
		// : 29.
		if (activedDay == -1) {
			countDownText.text = string.Format("{0:00}", 23 - System.DateTime.Now.Hour) + " : " +
			string.Format("{0:00}", 59 - System.DateTime.Now.Minute) + " : " + string.Format("{0:00}", 59 - System.DateTime.Now.Second); 
		}

	}

	public void Prepare() {
	
		int day = Configuration.GetDailyGiftNumber();
		System.DateTime date = System.DateTime.Parse(Configuration.GetDailyGiftDate());
		// totalDays counts from midnight of the stored date. A stored date in the future counts as
		// 0.
		int totalDays = (int) (System.DateTime.Now - date.Date).TotalDays;

		if (date > System.DateTime.Now) {
			date = System.DateTime.Now;
			totalDays = 0;
		}

		// Example: a claim made yesterday gives 1, so the next day is offered; a claim made today
		// gives 0, so days are only marked as received; two or more days restart the streak.
		if (totalDays <= 1) {
		
			if (totalDays == 1) {

				int d = day + 1;

				if (d < 0)
					d = 0;

				if (d < days.Length) {
					activedDay = d;
					ActivatedDay(activedDay);
				}else {
					// Once the last day has been claimed the streak restarts, and day = -1 makes
					// the loop below mark nothing.
					day = -1;
					ResetDailyGift();
				}
			}

			for(int i = 0 ; i <= day ; i ++) {
				ReceivedDay (i);
			}

		}else  {
			ResetDailyGift ();
		}

		if (activedDay == -1) {
			claimBtn.SetActive(false);
		}else {

			if(!Configuration.IntroIsOn())
				gameObject.SetActive (true);
			
			claimBtn.SetActive(true);
		}
	}


	public void ResetDailyGift() {
		// Stores day -2 dated yesterday so that day 0 is offered now and by the next Prepare.
		Configuration.SetDailyGift(-2, System.DateTime.Now.AddDays(-1).ToString());
		activedDay = 0;
		ActivatedDay(0);
	}


	public void Claim() {

		SoundManager.instance.PlayGameButton ();

		diamonEffect.SetActive (false);
		if (activedDay >= 0) {
			
			days [activedDay].sprite = receivedSprite;
			int diamond = 0;

			// Days other than index 4 pay the number in the child "diamond" Text, which int.Parse
			// reads from the label.
			if (activedDay != 4) {

				GameObject txt = days [activedDay].transform.Find ("diamond").gameObject;
				diamond = int.Parse (txt.GetComponent<Text> ().text);
				TopBar.instance.UpdateDiamond (diamond);
			}else {

				
				// Select Random Ball
				List<int> balls = new List<int> ();

				// The loop starts at 1, so ball 0 is never picked.
				for (int i = 1; i < HomeManager.instance.ballList.balls.Length; i ++) {

					if (CoreData.IsOpenBall(i) == false)
						balls.Add(i);
				}



				// When every ball is already open, the reward is 200 diamonds instead.
				if (balls.Count == 0) {
					diamond = 200;
					TopBar.instance.UpdateDiamond (diamond);
				}else {
					
					int ballID = balls [Random.Range (0, balls.Count)];




					GameObject ball = HomeManager.instance.ballList.balls [ballID].transform.GetChild (0).gameObject;


					GameObject preview = Instantiate (ballPreview);

					preview.transform.SetParent(days[4].transform, false);
					CoreData.SetOpenBall (ballID);

					preview.GetComponent<Image> ().sprite = ball.GetComponent<Image> ().sprite;
					preview.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
					days [4].transform.Find ("Image").gameObject.SetActive (false);

					diamonEffect.SetActive (true);

				}
			}

			ReceivedDay (activedDay, true);


			// Saved after the payout; the next Prepare counts days from this date.
			Configuration.SetDailyGift (activedDay, System.DateTime.Now.ToString ());

			activedDay = -1;

			claimBtn.SetActive (false);
		}
	}

	public void ActivatedDay(int day) {
		diamonEffect.transform.SetParent(days[day].transform, false);
		diamonEffect.SetActive (true);
	}

	public void ReceivedDay(int day, bool isClaim = false) {
		days[day].sprite = receivedSprite;
	}
}
