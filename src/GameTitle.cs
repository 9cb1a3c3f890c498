using DG.Tweening;
using UnityEngine;

/// <summary>
/// The title standing in the world at the level start.
/// </summary>
public class GameTitle : MonoBehaviour
{
    [SerializeField]
    private float hideTime = 0.3f;

    private Vector3 initScale;
    private Tween hideTween;

    public static GameTitle Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
        initScale = transform.localScale;
    }

    public void Show()
    {
        if (hideTween != null)
        {
            hideTween.Kill();
            hideTween = null;
        }

        transform.localScale = initScale;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Animated, the title shrinks away before its object is switched off; otherwise it goes at once.
    /// </summary>
    public void Hide(bool animated)
    {
        if (!animated)
        {
            gameObject.SetActive(false);
            return;
        }

        hideTween = transform.DOScale(Vector3.zero, hideTime).OnComplete(() =>
        {
            hideTween = null;
            gameObject.SetActive(false);
        });
    }
}
