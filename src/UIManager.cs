/*
 * Runs the game's UI as a single scene-wide screen controller driven by GameManager state changes.
 * When the state changes, it first tears down the UI of the state being left and then builds the
 * UI of the state being entered. Screens are instantiated on demand from ScreensSettings prefabs,
 * cached one per EScreenType, and kept in a list used as a stack whose last entry is the visible
 * screen. ShowScreen hides the current top before pushing a new one, and GoBack pops the top and
 * shows the one beneath. The waiting overlay and the gameplay HUD sit outside the stack under
 * their own roots.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

public class UIManager : MonoBehaviour
{
    #region Inspector

    /// <summary>
    /// Parent transform for every stacked screen that CreateScreen instantiates.
    /// </summary>
    [SerializeField]
    private GameObject screensRoot;

    [SerializeField]
    private GameObject hudRoot;

	/// <summary>
	/// Separate parent for the waiting overlay, so it can cover stacked screens without ever
	/// entering the stack.
	/// </summary>
	[SerializeField]
	private GameObject waitingRoot;

	[SerializeField]
    private ScreensSettings screensSettings;

    [SerializeField]
	private GamePlayControl gamePlay;

	[SerializeField]
	private GameManager gameManager;

    #endregion

    #region Fields

    /// <summary>
    /// Assigned only by the first UIManager to run Awake; any later copy neither registers itself
    /// nor subscribes to state changes.
    /// </summary>
    private static UIManager instance;

    [Inject]
    private LevelProgressControl progressControl;

	// instantiate screens.
	private Dictionary<EScreenType, WindowUI> instantiatedScreens = new Dictionary<EScreenType, WindowUI>();
    private GamePlayUI gamePlayHUD;

    // stack for the null and back methods
    private List<WindowUI> screenStack = new List<WindowUI>();

    private WindowUI currentScreen;

    private WindowUI waitingScreen;
    /// <summary>
    /// Placeholder value used until Awake replaces it with height divided by width.
    /// </summary>
    private float currentAspectRatio = 1.33f;

    #endregion


    #region Properties

    public static UIManager Instance
    {
        get
        {
            return instance;
        }
    }


    public LevelProgressControl ProgressControl
    {
        get
        {
            return progressControl;
        }
    }

    public GamePlayControl GamePlay
    {
        get
        {
            return gamePlay;
        }
    }

    public WindowUI TopScreen
    {
        get
        {
            // Returns null on an empty stack, which the callers below rely on to skip Hide and
            // Show calls.
            return (screenStack.Count == 0) ? null : screenStack[screenStack.Count - 1];
        }
    }

    public GamePlayUI GamePlayHUD
    {
        get
        {
            return gamePlayHUD;
        }
    }

    public GameObject ScreensRoot
    {
        get
        {
            return screensRoot;
        }
    }

    public float CurrentAspectRatio
    {
        get
        {
            return currentAspectRatio;
        }
    }

    public bool IsNarrowScreen
    {
        get
        {
            // A larger height-to-width ratio means a taller, narrower screen, so values above the
            // limit count as narrow.
            return currentAspectRatio > Constants.SCREEN_ASPECT_RATIO_LIMIT;
        }
    }
    #endregion



    #region Life Cycle



    private void Awake()
    {
        if(UIManager.Instance == null)
        {
            instance = this;
			// The game-state subscription drives all screen switching through
			// OnGameControlStateChange.
			gameManager.StateChangeAsObservable().Subscribe(OnGameControlStateChange);
			gamePlay.StateChangeAsObservable().Subscribe(OnGamePlayStateChange);
            Debug.LogFormat("" + Screen.currentResolution);
            Debug.LogFormat(Screen.width + "   " + Screen.height);
            // Height over width, so a 1080 by 1920 portrait screen gives 1920 / 1080 ≈ 1.78.
            currentAspectRatio = (float)Screen.height/Screen.width;
		}
    }

	void Start()
	{
        
	}
    #endregion


    #region Helper Methods

    /// <summary>
    /// Shows the waiting screen.
    /// </summary>

    public static void ShowWaitingScreen()
    {
        if(Instance != null)
        {
            // The waiting screen is created on first use and then reused. If no prefab is
            // configured, nothing is cached and every later call repeats the lookup.
            if(Instance.waitingScreen == null)
            {
	            ScreenData screenData = Instance.screensSettings.screensPrefabs.Find(x => x.screenType == EScreenType.WaitingScreen);
				if (screenData != null && screenData.screenPrefab != null)
				{
					GameObject instance = Instantiate(screenData.screenPrefab, Instance.waitingRoot.transform, false);
					WindowUI screen = instance.GetComponent<WindowUI>();
					screen.transform.SetParent(Instance.waitingRoot.transform);

					Instance.waitingScreen = screen;
				}
			}

            if(Instance.waitingScreen != null)
            {
                Instance.waitingScreen.Show();
            }
        }
    }
    /// <summary>
    /// Hides the waiting screen.
    /// </summary>
    public static void HideWaitingScreen()
    {
        if(Instance != null && Instance.waitingScreen != null)
        {
            Instance.waitingScreen.Hide();
        }
    }


	/// <summary>
	/// Shows the screen.
	/// </summary>
	/// <returns>The screen.</returns>
	/// <param name="screenType">Screen type.</param>
	public static WindowUI ShowScreen(EScreenType screenType)
    {
        if(Instance != null)
        {
			WindowUI screen;
			// Reuses the cached instance if one exists. Otherwise CreateScreen builds one, or
			// returns null when the type has no prefab, in which case the stack is left untouched.
			if (Instance.instantiatedScreens.ContainsKey(screenType))
	        {
				screen = Instance.instantiatedScreens[screenType];
	        }
			else
	        {
				screen = Instance.CreateScreen(screenType);
			}

			if (screen != null)
	        {
	            // Only one stacked screen is visible at a time. For example, showing
	            // SecondChanceScreen over MainMenuScreen hides the menu and leaves the stack as
	            // [MainMenuScreen, SecondChanceScreen].
	            if(Instance.TopScreen != null)
	            {
	                Instance.TopScreen.Hide();
	            }

				Instance.screenStack.Add(screen);
				screen.Show();

				return screen;
			}
		}
		return null;
	}

	/// <summary>
	/// Hides the screen.
	/// </summary>
	/// <param name="screenType">Screen type.</param>
	public static void HideScreen(EScreenType screenType)
    {
        if(Instance != null)
        {
			// Removes the first screen of that type found anywhere in the stack, not only the top,
			// and does not re-show the screen that becomes the new top.
			WindowUI screen = Instance.screenStack.Find(x => x.ScreenType == screenType);
            if(screen != null)
            {
                screen.Hide();

                Instance.screenStack.Remove(screen);
            }
        }
    }

    public static void GoBack()
    {
        if(Instance != null && Instance.screenStack.Count > 0)
        {
            // With a stack of [A, B], B is hidden and popped, then A is shown again. Popping the
            // last screen leaves nothing visible.
            if(Instance.TopScreen != null)
            {
                Instance.TopScreen.Hide();

                Instance.screenStack.RemoveAt(Instance.screenStack.Count - 1);
            }

            if(Instance.TopScreen != null)
            {
                Instance.TopScreen.Show();
            }
        }
    }

    public static void HideAllScreens()
    {
        if(Instance != null && Instance.screenStack.Count > 0)
        {
            // Only the top needs hiding, because ShowScreen already hid everything beneath it.
            // EmptyStack then drops the entries, but the cached instances survive for reuse.
            if(Instance.TopScreen != null)
            {
                Instance.TopScreen.Hide();
            }
            EmptyStack();
        }
    }

    public static void EmptyStack()
    {
        if(Instance != null)
        {
            Instance.screenStack.Clear();
        }
    }

    #endregion


    #region Non-Helper Methods
    /// <summary>
    /// ForceHide skips the hide hooks and the animator, and this covers only the HUD and a
    /// game-over screen that has already been created.
    /// </summary>
    private void ForceHideAll()
    {
        if(gamePlayHUD != null)
		{
			gamePlayHUD.ForceHide();
        }
        if (instantiatedScreens.ContainsKey(EScreenType.GameOverScreen))
        {
			instantiatedScreens[EScreenType.GameOverScreen].ForceHide();
		}
    }

	public void LevelFinishShow()
    {
		// A loss goes straight to the second-chance screen if GameManager reports a revive is
		// needed, otherwise to game over. A win takes the delayed path, which pays out gems first.
		if (!gamePlay.IsWon)
		{
			if (gameManager.NeedRevive)
			{
				ShowScreen(EScreenType.SecondChanceScreen);
			}
			else
			{
				ShowScreen(EScreenType.GameOverScreen);
			}
		}
        else
        {
            StartCoroutine(ShowDelayedGameOver());
        }
	}

    private IEnumerator ShowDelayedGameOver()
    {
        // Waits half a second and re-reads IsWon before granting GameManager's gem reward, then
        // shows the same game-over screen that losses use.
        yield return new WaitForSeconds(0.5f);
        if (gamePlay.IsWon)
        {
            GameData.Instance.AddGems(GameManager.Instance.GemsReward);
        }
        ShowScreen(EScreenType.GameOverScreen);
    }

	public void GamePlayHUDShow()
    {
        // The HUD is created on first show, and later shows reuse the same instance.
        if (gamePlayHUD == null)
        {
            gamePlayHUD = CreateHUD();
        }
        gamePlayHUD.Show();
	}

    public void GamePlayHUDHide()
    {
        if (gamePlayHUD != null)
        {
            gamePlayHUD.Hide(); 
        }
	}
    #endregion

    #region Listeners
	private void OnGameControlStateChange(GameManager.StateChange status)
    {
        Debug.Log("[UIM] GameControl listen change: " + status.newState + " old:" + status.oldState);
        // Teardown for the old state runs before setup for the new one. For example, going from
        // GameFinish to MainMenu hides the HUD, clears the stack, then pushes the main menu onto
        // the empty stack.
        switch(status.oldState)
		{
			case GameManager.State.MainMenu:
				HideAllScreens();
				break;
			case GameManager.State.GamePlay:
				break;
			case GameManager.State.GameFinish:

				GamePlayHUDHide();
                HideAllScreens();
				break;
		}

        switch (status.newState)
        {
			case GameManager.State.MainMenu:
				ShowScreen(EScreenType.MainMenuScreen);

				break;
			case GameManager.State.GamePlay:
				GamePlayHUDShow();
				break;
			case GameManager.State.GameFinish:
				LevelFinishShow();
				break;
        }
    }

	void OnGamePlayStateChange(GamePlayControl.StateChange newState)
	{

	}

    #endregion

    #region Private Methods

	private WindowUI CreateScreen(EScreenType screenType)
    {
        // Returns null both when the type is already cached and when no prefab exists, so callers
        // must check instantiatedScreens first, as ShowScreen does.
        if(!instantiatedScreens.ContainsKey(screenType))
        {
	        ScreenData screenData = screensSettings.screensPrefabs.Find(x => x.screenType == screenType);
			if (screenData != null && screenData.screenPrefab != null)
	        {
	            // Passing false keeps the prefab's local layout relative to the root instead of
	            // preserving its world position.
	            GameObject instance = GameObject.Instantiate(screenData.screenPrefab, screensRoot.transform, false);
				WindowUI screen = instance.GetComponent<WindowUI>();
				screen.transform.SetParent(screensRoot.transform);

				instantiatedScreens.Add(screenType, screen);
				return screen;
			}
		}
		return null;
    }

	private GamePlayUI CreateHUD()
    {
        // Builds the HUD only once and only if ScreensSettings has a HUD prefab. It also stores
        // the result in gamePlayHUD, so GamePlayHUDShow assigns the same reference twice.
        if (gamePlayHUD == null && screensSettings.hudPrefab != null)
        {
            GameObject instance = GameObject.Instantiate(screensSettings.hudPrefab, hudRoot.transform, false);
            if(instance != null)
            {
                GamePlayUI hud = instance.GetComponent<GamePlayUI>();
                instance.transform.SetParent(hudRoot.transform);
                gamePlayHUD = hud;
                return gamePlayHUD;
            }
        }
        return null;
    }
    #endregion
}
