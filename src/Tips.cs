/*
 * Tips popup: SetStyle(1) shows the first title with a close button, and any other style shows the
 * second title without one.
 */
using UnityEngine;

public class Tips : PopupUI {


	public GameObject title1;
	public GameObject title2;
	public GameObject closeBtn;


	public void SetStyle(int style) {
	
		if (style == 1) {
			title1.SetActive (true);
			title2.SetActive (false);

			closeBtn.SetActive (true);
		}else {
			title1.SetActive (false);
			title2.SetActive (true);

			closeBtn.SetActive (false);
		}
	}
}
