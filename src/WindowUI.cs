/*
 * Base window for UIManager screens. It toggles a root view, runs overridable hooks and inspector
 * events, and fires show and hide animator triggers.
 */
using UnityEngine;
using UnityEngine.Events;

public class WindowUI : MonoBehaviour
{
    [SerializeField]
    protected EScreenType screenType;

    [SerializeField]
    private GameObject rootView;


    [SerializeField]
    private UnityEvent hideBegin;


    [SerializeField]
    private UnityEvent showBegin;

    [SerializeField]
	private Animator animatorUI;

	/// <summary>
	/// Trigger names are hashed once and shared by all windows.
	/// </summary>
	static int show_id = Animator.StringToHash("show");
	static int hide_id = Animator.StringToHash("hide");

    public EScreenType ScreenType
    {
        get
        {
            return screenType;
        }
    }

    protected virtual void Awake()
    {
        // Every window starts hidden until UIManager or a caller invokes Show.
        rootView.SetActive(false);
        OnAwake();
    }

    protected virtual void OnAwake()
    {

    }

    protected virtual void Start()
    {
        OnStart();
    }

    protected virtual void OnStart()
    {

    }

    public virtual void Show()
    {
        // The root view is activated before the hook and the trigger run, so both act on an active
        // hierarchy.
        rootView.SetActive(true);
        OnShowBegin();
		if(animatorUI)
        {
			animatorUI.SetTrigger(show_id);
			// Advancing the animator immediately applies the show trigger in the same frame
			// instead of waiting for the next update.
			animatorUI.Update(Time.deltaTime);
		}
	}

    public virtual void Hide()
    {
        OnHideBegin();
		if(animatorUI)
        {
			animatorUI.SetTrigger(hide_id);
		}
        

        rootView.SetActive(false);
        

    }

    public virtual void ForceHide()
    {
        // Skips the hook, the event and the animator trigger that Hide runs.
        rootView.SetActive(false);
    }

	public virtual void GoBack()
    {
        UIManager.GoBack();
    }

    protected virtual void OnHideBegin()
    {
        Debug.Log("Call on hide...");
        hideBegin.Invoke();
    }

    protected virtual void OnShowBegin()
    {
        showBegin.Invoke();
    }
}
