/*
 * Shows the current and next level numbers, and refills the progress image every frame from the
 * shared progress controller.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LevelProgressUI : MonoBehaviour
{
    [SerializeField] private Text labelA;
    [SerializeField] private Text labelB;

    [SerializeField] private Image levelProgress;


    private void Start()
    {
        LevelStart();
    }

    public void LevelStart()
    {
        // Labels are one-based: CurrentLevel 0 shows "1" and "2".
        labelA.text = (UIManager.Instance.ProgressControl.CurrentLevel + 1).ToString();
        labelB.text = (UIManager.Instance.ProgressControl.CurrentLevel + 2).ToString();
    }

    private void UpdateProgress()
    {
        levelProgress.fillAmount = UIManager.Instance.ProgressControl.CurrentProgressNormalized;
    }

    private void Update()
    {
        UpdateProgress();
    }
}
