using System;
using UnityEngine;

/// <summary>
/// The consent window, shown at start until the player has answered it once.
/// </summary>
public class GdprUI : MonoBehaviour
{
    [SerializeField]
    private GameObject rootView;

    public static event Action OnConsentDialogShownEvent;

    private void Start()
    {
        rootView.SetActive(!GameData.Instance.ConsentDialogShown);
    }

    public void OnAcceptBtnClick()
    {
        SetConsents(true);
    }

    public void OnDeclineBtnClick()
    {
        SetConsents(false);
    }

    /// <summary>
    /// AdsController's handler records the dialog as shown and saves.
    /// </summary>
    private void SetConsents(bool consent)
    {
        GameData.Instance.AnalyticsConsent = consent;
        GameData.Instance.AdvertisingConsent = consent;
        rootView.SetActive(false);

        OnConsentDialogShownEvent?.Invoke();
    }
}
