/*
 * Runs the bottle shop window. OnAwake subscribes to gem changes and rewarded-ad loads so the
 * diamond text, the random-unlock button and the gift button stay current. OnShowBegin fills
 * DynamicBuyItemsListPanel and wires its bottle-click and scroll callbacks back into this class.
 * Every unlock or selection writes to GameData, calls Save, then UpdateBottle so the panel redraws
 * that entry. Instagram bottles unlock in two steps: a click opens the link and sets a flag, and
 * the next app resume unlocks them.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopScreen : WindowUI
{
	[SerializeField] private RectTransform smallBackTransform;
	[SerializeField] private Transform currentBottleRoot;
	[SerializeField] private Button unlockRandomButton;
	[SerializeField] private GameObject unlockRandomButtonDisable;
	[SerializeField] private DOTweenAnimation unlockRandomButtonTween;
	[SerializeField] private Button giftAdsButton;
	[SerializeField] private GameObject giftAdsButtonDisable;
    [SerializeField] private Text diamondsValueText;
    [SerializeField] private DynamicBuyItemsListPanel dynamicBuyItemsListPanel;
	[SerializeField] private GameObject buyItemPrefab;
	[SerializeField] private BottlesSettings bottlesSettings;
    [SerializeField] private FlyingsGems flyingGems;


    private GameObject currentBottleModel;
	private bool instagramClicked = false;
	
    protected override void OnAwake()
    {
        GameData.Instance.OnChangeGems += OnChangeGems;
        AdsController.Instance.OnRewardedLoaded += OnRewardedLoaded;
    }

    private void OnRewardedLoaded()
    {
        // The gift button appears only while the currency group is showing and a rewarded ad is
        // ready; ScrollerScrolledCallback and OnShowBegin apply the same rule.
        giftAdsButton.gameObject.SetActive(dynamicBuyItemsListPanel.currentBottleGroupType == EBottleGroupType.ForCurrency && AdsController.Instance.IsRewardedLoaded);
    }

    protected override void OnStart()
    {
		dynamicBuyItemsListPanel.onScrolled = ScrollerScrolledCallback;
    }

    private void OnChangeGems(int gems)
    {
        diamondsValueText.text = GameData.Instance.Gems.ToString();
        // A gem change can move the balance across the random-unlock price, so the button state is
        // checked again.
        CheckUnlockRandomButtonState();
    }

    private void CheckUnlockRandomButtonState()
    {
        // The button is disabled when gems are below the price or the panel has no bottle left to
        // unlock at random. Rewinding before pausing puts the tween back in its start pose, so a
        // disabled button does not freeze halfway through the animation.
        if (GameData.Instance.Gems < Constants.SHP_MONEY_FOR_RANDOM_UNLOCK || !dynamicBuyItemsListPanel.CanGetRandomBottleForUnlock())
        {
            unlockRandomButton.interactable = false;
            unlockRandomButtonDisable.SetActive(true);
            unlockRandomButtonTween.DORewind();
            unlockRandomButtonTween.DOPause();
        }
        else
        {
            unlockRandomButton.interactable = true;
            unlockRandomButtonDisable.SetActive(false);
            unlockRandomButtonTween.DOPlay();
        }
    }

    protected override void OnShowBegin()
    {
        diamondsValueText.text = GameData.Instance.Gems.ToString();
        // The list is filled before the checks below, which read panel state:
        // CanGetRandomBottleForUnlock and currentBottleGroupType.
        FillBuyScrollList();
		CheckUnlockRandomButtonState();
        UpdateCurrentBottleModel();
		giftAdsButton.gameObject.SetActive(dynamicBuyItemsListPanel.currentBottleGroupType == EBottleGroupType.ForCurrency && AdsController.Instance.IsRewardedLoaded);
    }

	public void OnGiftAdsBtnClick()
    {
		// The callback pays 100 gems and hides the button. It stays hidden until a scroll or
		// another ad load shows it again.
		AdsController.Instance.ShowRewarded(() => {
			GameData.Instance.AddGems(100);
			giftAdsButton.gameObject.SetActive(false);
            flyingGems.Show();
		});
	}

	public void OnUnlockRandomBtnClick()
    {
		EBottleType bottleType = dynamicBuyItemsListPanel.GetRandomBottleForUnlock();
		// NONE means nothing can be unlocked, so no gems are taken. Otherwise the bottle is
		// unlocked, its price deducted and both are saved before the entry is redrawn.
		if(bottleType != EBottleType.NONE)
        {
			GameData.Instance.SetIsUnlockedBottle(bottleType, true);
			GameData.Instance.DeductGems(Constants.SHP_MONEY_FOR_RANDOM_UNLOCK);
			GameData.Instance.Save();
			dynamicBuyItemsListPanel.UpdateBottle(bottleType);
        }
	}
	

	public void OnCloseBtnClick()
	{
		GoBack();
		GameTitle.Instance.Show();
	}

    private void FillBuyScrollList()
    {
		// Bottles are split by group from bottleList; premium entries come from the separate
		// premiumBottleList.
		List<BottleData> bottlesForCurrency = bottlesSettings.bottleList.FindAll(x => x.groupType == EBottleGroupType.ForCurrency);
		List<BottleData> bottlesForAds = bottlesSettings.bottleList.FindAll(x => x.groupType == EBottleGroupType.ForAds);

		dynamicBuyItemsListPanel.UpdateList(bottlesForCurrency, bottlesForAds, bottlesSettings.premiumBottleList);
		// The click callback is reassigned on every fill, so it always points here.
		dynamicBuyItemsListPanel.onBottleClick = OnBottleClick;
	}

	private void ScrollerScrolledCallback(EBottleGroupType bottleGroupType)
    {
		// Random unlock is offered only on the currency group, so its state is checked only when
		// that group is in view.
		unlockRandomButton.gameObject.SetActive(bottleGroupType == EBottleGroupType.ForCurrency);
		giftAdsButton.gameObject.SetActive(bottleGroupType == EBottleGroupType.ForCurrency && AdsController.Instance.IsRewardedLoaded);
		if (bottleGroupType == EBottleGroupType.ForCurrency)
        {
            CheckUnlockRandomButtonState();
        }
	}

	private void OnBottleClick(BottleData bottleData)
    {
        bool unlocked = GameData.Instance.IsBottleUnlocked(bottleData.bottleType);
        if(unlocked)
        {
			// Clicking the bottle that is already current does nothing. Otherwise the previous and
			// the new entry are both redrawn, and the preview model is rebuilt.
			if (GameData.Instance.CurrentBottle != bottleData.bottleType)
			{
				EBottleType prevBottle = GameData.Instance.CurrentBottle;
				GameData.Instance.CurrentBottle = bottleData.bottleType;
				GameData.Instance.Save();
				dynamicBuyItemsListPanel.UpdateBottle(prevBottle);
				dynamicBuyItemsListPanel.UpdateBottle(bottleData.bottleType);
				UpdateCurrentBottleModel();
			}
        }
        else
        {
			// Instagram bottles are not unlocked here; the flag makes OnApplicationPause unlock
			// them when the app resumes after the link opens.
			if (bottleData.isInstagram)
			{
				Debug.Log("Instagram clicked");
				Application.OpenURL(Constants.INSTAGRAM_URL);
				instagramClicked = true;
				return;
			}
			// Each finished rewarded ad adds one to this bottle's count. With a limit of 3, the
			// third ad unlocks it. Saving on every ad keeps partial progress.
			if(bottleData.groupType == EBottleGroupType.ForAds)
            {
				AdsController.Instance.ShowRewarded(() =>
				{
					int showedAds = GameData.Instance.IncreaseShowedAdsBottle(bottleData.bottleType);
					if(showedAds >= Constants.SHP_ADS_COUNT_FOR_UNLOCK)
                    {
						GameData.Instance.SetIsUnlockedBottle(bottleData.bottleType, true);
					}
					GameData.Instance.Save();
					dynamicBuyItemsListPanel.UpdateBottle(bottleData.bottleType);
				});
				return;
			}

			// Locked premium bottles lead to the VIP reminder screen instead of a purchase here.
			if(bottleData.groupType == EBottleGroupType.Premium)
            {
				UIManager.ShowScreen(EScreenType.VipReminderScreen);
            }
		}
    }

	private void OnApplicationPause(bool pause)
    {
		// Only a resume (pause false) after an Instagram click unlocks every isInstagram bottle in
		// bottleList. Clearing the flag keeps later resumes from repeating this.
		if(!pause)
        {
			if(instagramClicked)
            {
				Debug.Log("Instagram check");
				bottlesSettings.bottleList.ForEach(bottleData =>
				{
					if (bottleData.isInstagram)
					{
						GameData.Instance.SetIsUnlockedBottle(bottleData.bottleType, true);
						GameData.Instance.Save();
						dynamicBuyItemsListPanel.UpdateBottle(bottleData.bottleType);
					}
				});

				instagramClicked = false;
            }
        }
    }

	private void UpdateCurrentBottleModel()
    {
		// The old preview is destroyed first, so only one model sits under currentBottleRoot at a
		// time.
		if(currentBottleModel != null)
        {
			Destroy(currentBottleModel);
			currentBottleModel = null;
		}

		// If CurrentBottle has no data, no preview is shown.
		BottleData bottleData = bottlesSettings.GetBottleData(GameData.Instance.CurrentBottle);
		if(bottleData != null)
        {
			currentBottleModel = Instantiate(bottleData.bottlePrefab, currentBottleRoot, false);
			currentBottleModel.transform.localPosition = Vector3.zero;
			// The whole model, inactive children included, goes on the UI layer.
			SetLayerRecursively(currentBottleModel, LayerMask.NameToLayer("UI"));
        }
	}

    private void SetLayerRecursively(GameObject go, int layerNumber)
    {
        if (go == null) return;
        go.layer = layerNumber;
        foreach (Transform child in go.GetComponentsInChildren<Transform>(true))
        {
            child.gameObject.layer = layerNumber;
        }
    }
}
