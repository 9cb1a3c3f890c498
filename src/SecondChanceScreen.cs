/*
 * Runs a revive countdown when shown. The timer image drains from full to empty over
 * secondChanceTime, the no-thanks button appears after showThanksDelay, and at zero or on
 * no-thanks the countdown root is hidden and the game over screen shown. The countdown pauses
 * while a rewarded ad plays, and a completed ad triggers a level revive.
 */
using UnityEngine;
using UnityEngine.UI;

public class SecondChanceScreen : WindowUI
{
	[SerializeField] private float	secondChanceTime = 3f;
	[SerializeField] private float	showThanksDelay = 1f;

	[SerializeField] private GameObject		noThanksBtn;
	[SerializeField] private Text			diamondsValueText;
	[SerializeField] private Text 			completePercentText;
	[SerializeField] private GameObject		secondChanceRoot;
	[SerializeField] private Image 			secondChanceTimeImage;

	private float	secondChanceCounter;

	private void Update ()
	{
		// Hiding secondChanceRoot stops this block, so game over is requested only once per
		// countdown.
		if (secondChanceRoot.activeInHierarchy && !AdsController.Instance.IsRewardedPlaying) {
			secondChanceCounter -= Time.deltaTime;
			secondChanceTimeImage.fillAmount = secondChanceCounter / secondChanceTime;

			// With 3 s and a 1 s delay, the button shows once the counter drops to 2.
			var showNoThanksTime = secondChanceCounter <= secondChanceTime - showThanksDelay;
			if (showNoThanksTime) {
				noThanksBtn.SetActive (true);
			}

			var gameOverTime = secondChanceCounter <= 0f;
			if (gameOverTime) {
				secondChanceRoot.SetActive (false);
				noThanksBtn.SetActive (false);
				UIManager.ShowScreen (EScreenType.GameOverScreen);
			}
		}
	}

	public void OnSecondChanceClick ()
	{
		Debug.Log("[SecondChanceScreen::OnSecondChanceClick] Second chance");

		AdsController.Instance.ShowRewarded(() =>
		{ 
			// The revive runs only in the ad callback; this screen changes nothing itself on
			// click.
			GameManager.Instance.LevelRevive();
		});
	}

	public void OnNoThanksBtnClick ()
	{
		Debug.Log("[SecondChanceScreen::OnNoThanksBtnClick] No ads");

		secondChanceRoot.SetActive (false);
		noThanksBtn.SetActive (false);
		UIManager.ShowScreen (EScreenType.GameOverScreen);
	}

	protected override void OnShowBegin ()
	{
		SecondChanceStart ();

		// The cast truncates: progress 0.456 shows as 45%.
		var progressVal = (int)( GamePlayControl.Instance.ProgressControl.CurrentProgressNormalized * 100f);
		completePercentText.text = string.Format("{0}%", progressVal);
		diamondsValueText.text = GameData.Instance.Gems.ToString ();
	}

	private void SecondChanceStart ()
	{
		// Resetting the counter and hiding the button restarts the countdown on every show.
		secondChanceCounter = secondChanceTime;
		secondChanceRoot.SetActive (true);
		noThanksBtn.SetActive (false);
	}

}
