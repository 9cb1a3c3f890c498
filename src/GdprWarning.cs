using UnityEngine;

/// <summary>
/// The notice shown when a consent was refused.
/// </summary>
public class GdprWarning : MonoBehaviour
{
    [SerializeField]
    private GameObject rootView;

    public static GdprWarning Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
        rootView.SetActive(false);
    }

    public void Show()
    {
        rootView.SetActive(true);
    }
}
