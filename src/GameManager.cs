/*
 * Drives the top-level game loop with a MonsterLove state machine over MainMenu, GamePlay and
 * GameFinish. The machine calls the matching State_Enter method on each change, and every change
 * is republished through a UniRx subject. Start enters MainMenu, which sets up the level. A
 * backdrop click in MainMenu starts play and tells GamePlayControl to run, and that control's
 * Finish state moves this one to GameFinish. The level methods respawn the bottle at the world's
 * last checkpoint and realign the camera, then return to MainMenu or, for a revive, go straight to
 * GamePlay.
 */
using DarkTonic.MasterAudio;
using MonsterLove.StateMachine;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    [SerializeField] GamePlayControl gamePlay;
    [SerializeField] BottleControl bottle;
    [SerializeField] WorldControl world;
    public LevelColorData levelColors;

    public enum State { MainMenu, GamePlay, GameFinish}

    private static GameManager _instance;
    StateMachine<State> fsm;
    Subject<StateChange> subjStateChange;

    public static GameManager Instance => _instance;

    public bool ReviveUsed { get; private set; }
    /// <summary>
    /// True only when revives are enabled, none was used this level, at least 5 landings happened
    /// and a rewarded ad is loaded.
    /// </summary>
    public bool NeedRevive { get { return GameSettings.Instance.ReviveEnabled && !ReviveUsed && bottle.TotalLanded >= 5 && AdsController.Instance.IsRewardedLoaded; } }
    public bool FirstBoot { get; private set; }

    [HideInInspector]
    public int SessionCrashed;

    [HideInInspector]
    public int LevelJumps;

    private GameData gameData;

    int sessionGamesPlayed;
    public int SessionGamesPlayed {
        get => sessionGamesPlayed;
        // Any assignment, whatever the value, adds exactly one to the saved GamesPlayed and saves.
        set {
            sessionGamesPlayed = value;
            GameData.Instance.GamesPlayed++;
            GameData.Instance.Save();
        }
    }
    
    public int GemsReward {
        get {
            int level = GameData.Instance.CurrentLevel;
            int reward;

            // Rewards are tiered by level: 0–4 give 25, 5–29 give 50, 30–59 give 75, and 60 or
            // more give 100. A negative level fails the first test and gets 50. Level 12 with VIP
            // gives 50 times VIP_LEVEL_UP_REWARD_COEF.
            if (level >= 0 && level < 5) {
                reward = 25;
            }
            else if (level < 30) {
                reward = 50;
            }
            else if (level < 60) {
                reward = 75;
            }
            else {
                reward = 100;
            }

            if (GameData.Instance.IsVip) {
                reward *= Constants.VIP_LEVEL_UP_REWARD_COEF;
            }

            return reward;
        }
    }

    public bool NoAds {
        get { return GameSettings.Instance.NoAdsEnabled || GameData.Instance.NoAds || GameData.Instance.IsVip; }
    }
    
    public bool VipModeEnabled {
        get { return GameData.Instance.VipModeEnabled && GameSettings.Instance.VipModeEnabled && GameData.Instance.IsVip; }
    }

    private void Awake()
    {
        _instance = this;
        // Initialize binds the state methods by name, so the enter methods must keep the
        // State_Enter naming.
        fsm = StateMachine<State>.Initialize(this);
        subjStateChange = new Subject<StateChange>();
        fsm.Changed += Fsm_Changed;

        gameData = GameData.Instance;
        gameData.OnSoundStateChanged += UpdateSound;
        UpdateSound();

        gamePlay.StateChangeAsObservable().Subscribe(OnGamePlayChange);

        ReviveUsed = false;

        // Read once at startup, so it stays true for the whole first session even after games are
        // played.
        FirstBoot = GameData.Instance.GamesPlayed == 0;
    }

    private void OnApplicationPause(bool pause)
    {
        IAPManager.Instance.CheckSubscription();
    }

    void OnGamePlayChange(GamePlayControl.StateChange stateObj) {
        GamePlayControl.State newState = stateObj.newState;

        if (newState == GamePlayControl.State.Finish) {
            fsm.ChangeState(GameManager.State.GameFinish);
        }
    }
    
    [SerializeField] private AudioClip[] loudspeakerSounds;
    private bool loudspeakersEnabled = true;
    public void PlayLoudspeaker()
    {
        // Plays at most once per 10 seconds: the flag is cleared here and restored by
        // EnableLoudspekaers. Range with ints excludes the upper bound, so any index it returns is
        // valid.
        if (loudspeakersEnabled)
        {
            int index = UnityEngine.Random.Range(0, loudspeakerSounds.Length);
            
            MasterAudio.PlaySoundAndForget(loudspeakerSounds[index].name);
            loudspeakersEnabled = false;
            StartCoroutine(EnableLoudspekaers());
        }
    }

    void UpdateSound()
    {
        MasterAudio.MixerMuted = !GameData.Instance.SoundIsOn;
    }

    IEnumerator EnableLoudspekaers()
    {
        yield return new WaitForSeconds(10f);
        loudspeakersEnabled = true;
    }
    
    private void Fsm_Changed(State obj)
    {
        Debug.Log("[GameManagerFSM] OnChange: " + obj);
        
        StateChange state = new StateChange();
        state.newState = obj;
        state.oldState = fsm.LastState;

        subjStateChange.OnNext(state);
    }

    public IObservable<StateChange> StateChangeAsObservable() {
        return subjStateChange;
    }

    private void Start() {
        fsm.ChangeState(State.MainMenu);
    }

    public struct StateChange {
        public State oldState;
        public State newState;
    }

    public void MainMenu_Enter() {
        Debug.Log("Current time scale = " + Time.timeScale);
        
        StartLevel();
    }

    public void StartLevel() {
        ReviveUsed = false;
        world.SetupScene();
        bottle.SpawnAtPosition(world.LastCheckpoint);
        CameraFollow.Instance.Align();
    }

    public void GamePlay_Enter() {
        Debug.Log("GamePlay_Enter...");
        gamePlay.RunGame();
        
        AppAnalytics.LevelStart();

        AdsController.Instance.StartTimer();

        GameTitle.Instance.Hide(true);
    }

    public void GameFinish_Enter() {
        Debug.Log("[GameManager] Game finished enter - TIME SCALE == 0");

        AdsController.Instance.StopTimer();
    }

    public void BackDropClick() {
        State state = fsm.State;
        
        if (state == State.MainMenu) {
            StartGame();    
        }
    }


    public void StartGame() {
        // Changing to GamePlay first runs GamePlay_Enter, which starts the gameplay state machine
        // before the first kick.
        fsm.ChangeState(State.GamePlay);
        bottle.Kick();
    }

    public void LevelNext() {
        ReviveUsed = false;

        IncreaseLevel();

        StartLevel();
        GoMainMenu();
    }

    public void IncreaseLevel() {
        // Caps the index at RandomLevelsCount - 1: with 10 levels the last reachable index is 9,
        // and further calls keep it there without saving.
        if (gameData.CurrentLevel < WorldControl.Instance.RandomLevelsCount - 1) {
            gameData.CurrentLevel++;
            gameData.Save();
        }
    }

    public void DecreaseLevel() {
        if (gameData.CurrentLevel > 0) {
            gameData.CurrentLevel--;
            gameData.Save();
        }
    }

    public void LevelRestart() {
        ReviveUsed = false;

        world.RestartLevel();
        bottle.SpawnAtPosition(world.LastCheckpoint);
        CameraFollow.Instance.Align();
        GoMainMenu();
    }

    public void LevelRevive() {
        // Marks the revive as used, so NeedRevive stays false until StartLevel, LevelNext or
        // LevelRestart resets it.
        ReviveUsed = true;

        world.ReviveLevel();
        bottle.ReviveAtPosition(world.LastCheckpoint);
        CameraFollow.Instance.Align();

        // Goes straight to GamePlay, whose enter method restarts gameplay and the ad timer.
        fsm.ChangeState(State.GamePlay);
    }


    public void GoMainMenu() {
        fsm.ChangeState(State.MainMenu);
    }
}
