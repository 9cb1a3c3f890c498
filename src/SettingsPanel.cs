/*
 * Animates a settings panel open and closed with DOTween: the background widens from 45 to
 * panelWidth while the sound and restore purchase buttons scale in one after another, and closing
 * reverses this and deactivates the object. isTweening makes ChangeSate ignore toggles
 * mid-animation, and isShow becomes true only when the last show tween completes. ForceHide snaps
 * everything to closed sizes at once.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;


public class SettingsPanel : MonoBehaviour
{
	[SerializeField]
	private RectTransform settingsBg;
	[SerializeField]
	private Transform soundButtonTransform;
	[SerializeField]
	private Transform vibroButtonTransform;
	[SerializeField]
	private Transform restorePurchaseButtonTransform;

	private bool isShow;
	private bool isTweening;

	private float timeToShowPanel = 0.14f;
	private float panelWidth = 282f;

	public bool IsShow
	{ 
		get { return isShow; }
	}

	private void Start()
	{
		// The vibro button stays hidden: the sequences set its scale to zero but never scale it
		// up.
		vibroButtonTransform.gameObject.SetActive(false);
	}

	private void Update()
	{

	}

	public void OnSoundBtnClick()
	{
		GameData.Instance.SoundIsOn = !GameData.Instance.SoundIsOn;
		GameData.Instance.Save();
	}

	public void ChangeSate()
	{
		if (isTweening)
		{
			return;
		}

		if (isShow)
		{
			Hide();
		}
		else
		{
			Show();
		}
	}

	public void ForceHide()
	{
		// This halts a pending button sequence, but tweens already started keep running and their
		// OnComplete callbacks still fire.
		StopAllCoroutines();

		isTweening = false;
		isShow = false;

		settingsBg.sizeDelta = new Vector2(45f, settingsBg.sizeDelta.y);
		soundButtonTransform.localScale = Vector3.zero;
		vibroButtonTransform.localScale = Vector3.zero;
		restorePurchaseButtonTransform.localScale = Vector3.zero;
	}

	private void Show()
	{
		isTweening = true;

		// Activation comes first because StartCoroutine fails on an inactive object.
		gameObject.SetActive(true);

		settingsBg.sizeDelta = new Vector2(45f, settingsBg.sizeDelta.y);
		soundButtonTransform.localScale = Vector3.zero;
		vibroButtonTransform.localScale = Vector3.zero;
		restorePurchaseButtonTransform.localScale = Vector3.zero;

		settingsBg
			.DOSizeDelta(new Vector2(panelWidth, settingsBg.sizeDelta.y), timeToShowPanel)
			.SetEase(Ease.InOutBack)
			.SetAutoKill();
		StartCoroutine("ShowButtons");
	}

	private IEnumerator ShowButtons()
	{
		// The buttons start 0.03 s and 0.08 s after the background, overlapping its 0.14 s
		// widening.
		yield return new WaitForSeconds(0.03f);

		soundButtonTransform
			.DOScale(new Vector3(1f, 1f, 1f), 0.15f)
			.SetEase(Ease.InOutBack)
			.SetAutoKill();

		yield return new WaitForSeconds(0.05f);

		restorePurchaseButtonTransform
			.DOScale(new Vector3(1f, 1f, 1f), 0.15f)
			.SetEase(Ease.InOutBack)
			.SetAutoKill()
			.OnComplete(()=> 
			{
				isShow = true;
				isTweening = false;
			});
	}

	private void Hide()
	{
		isTweening = true;
		// isShow drops at once, while isTweening keeps blocking toggles until the background tween
		// completes.
		isShow = false;

		StartCoroutine("HideButtons");
	}

	private IEnumerator HideButtons()
	{
		restorePurchaseButtonTransform
			.DOScale(new Vector3(0f, 0f, 1f), 0.15f)
			.SetEase(Ease.InBack)
			.SetAutoKill();

		yield return new WaitForSeconds(0.05f);

		settingsBg
			.DOSizeDelta(new Vector2(45f, settingsBg.sizeDelta.y), timeToShowPanel)
			.SetEase(Ease.InBack)
			.SetAutoKill()
			.OnComplete(()=> 
			{ 
				// With these timings the background finishes about 0.19 s after hiding starts,
				// while the sound button's 0.15 s shrink began at 0.10 s.
				gameObject.SetActive(false);
				isShow = false;
				isTweening = false;
			});

		yield return new WaitForSeconds(0.05f);

		soundButtonTransform
			.DOScale(new Vector3(0f, 0f, 1f), 0.15f)
			.SetEase(Ease.InBack)
			.SetAutoKill();
	}

}
