/*
 * Keeps the gameplay window's gem label matching GameData by refreshing it after each add or
 * deduct event. It also restarts the level progress display each time the window begins showing.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePlayUI : WindowUI
{
	[SerializeField] private LevelProgressUI levelProgress;
	[SerializeField] private Text gemsLabel;

	protected override void OnAwake()
	{
		GameData.Instance.OnAddGems += OnAddGems;
		GameData.Instance.OnDeductGems += OnDeductGems;
		UpdateGems();
		if (UIManager.Instance.IsNarrowScreen) {
			RectTransform rect = levelProgress.GetComponent<RectTransform>();
			Vector3 position = rect.anchoredPosition;
			// On narrow screens, lowers the progress bar to y = -130 and keeps its x unchanged.
			position.y = -130;
			rect.anchoredPosition = position;
		}
	}
	private void OnAddGems(int amountToAdd)
	{
		UpdateGems();
	}
	private void OnDeductGems(int amountToDeduct)
	{
		UpdateGems();
	}
	private void UpdateGems()
	{
		gemsLabel.text = GameData.Instance.Gems.ToString();
	}
	protected override void OnShowBegin()
	{
		base.OnShowBegin();
		levelProgress.LevelStart();
	}
}
