/*
 * Runs one level attempt as a state machine, Undefined → Start → Run → Finish, and republishes
 * each change through a UniRx subject that GameManager watches. RunGame enters Start, which resets
 * the result and progress, then moves straight to Run. While in Run, bottle status updates feed
 * distance to the progress control and backdrop presses kick the bottle. Finish is reached through
 * FinishLevel as a win or a bottle crash as a loss, and plays the matching sound and analytics
 * event.
 */
using UnityEngine;
using Zenject;
using MonsterLove.StateMachine;
using UniRx;
using System;
using DarkTonic.MasterAudio;

public class GamePlayControl: MonoBehaviour {

    [SerializeField] BottleControl bottle;
    [SerializeField] WorldControl world;
    [SerializeField] string levelDoneSound = "level_done";
    [SerializeField] string levelLoseSound = "level_lose";



    public enum State { Idle, Start, Run, Finish, Undefined }
    StateMachine<State> fsm;
    Subject<StateChange> subjStateChange;
    
    [Inject] LevelProgressControl progressControl;

    public bool IsWon { get; private set; }
    public LevelProgressControl ProgressControl { get { return progressControl; } }

    public static GamePlayControl Instance { get; private set; }

    private void Awake() {
        Instance = this;
        fsm = StateMachine<State>.Initialize(this);
        subjStateChange = new Subject<StateChange>();
        fsm.Changed += Fsm_Changed; 
        Application.targetFrameRate = 60;
    }

    void Start() {
        // Starts in Undefined, so progress updates and kicks are ignored until RunGame is called.
        fsm.ChangeState(State.Undefined); 
        bottle.OnBottleCrashed += OnBottleCrashed;

        bottle.BottleStatusAsObservable().Subscribe(BottleStatusUpdate);
    }

    void BottleStatusUpdate(BottleControl.BottleStatus status) {

        // Distance is only counted during Run, so motion after a finish or before a start leaves
        // progress unchanged.
        if (fsm.State != State.Run) {
            return;
        }

        progressControl.UpdateDistance(status.travelledDistance);
    }

    public void FinishLevel ()
    {
        IsWon = true;
        fsm.ChangeState(State.Finish);
    }

    public struct StateChange {
        public State oldState;
        public State newState;
    }

    private void Fsm_Changed(State obj) {
        StateChange state = new StateChange();
        state.newState = obj;
        state.oldState = fsm.LastState;

        subjStateChange.OnNext(state);
    }

    public IObservable<StateChange> StateChangeAsObservable() {
        return subjStateChange;
    }
    

    void Undefined_Enter() {
    }

    void Start_Enter() {
        this.IsWon = false;
        progressControl.Init();
        
        // Moving to Run inside Start's enter method makes Start a pass-through that only resets
        // the attempt.
        fsm.ChangeState(State.Run);
    }

    void Run_Enter() {
        Debug.Log("[GPC] Eneering run state...");
    }

    void Finish_Enter() {
        Debug.Log("[GPC] FInish... isWon:" + IsWon);
        
        if (IsWon) {
            AppAnalytics.LevelFinish();

            MasterAudio.PlaySoundAndForget(levelDoneSound);
        } else {
            AppAnalytics.LevelFailed();

            MasterAudio.PlaySoundAndForget(levelLoseSound);
        }
    }


    void Die_Enter() {
        Debug.Log("Died....");
    }

    private void OnDestroy() {
        bottle.OnBottleCrashed -= OnBottleCrashed;
    }

    void OnBottleCrashed() {
        GameManager.Instance.SessionCrashed++;

        // Clears the win flag before the change, so Finish_Enter reports a loss.
        IsWon = false;

        fsm.ChangeState(State.Finish);
    }

    public void RunGame() {
        fsm.ChangeState(State.Start);
    }

    public void Backdrop_PointerDown() {
        if (fsm.State == State.Run) {
            bottle.Kick();
        }
    }
}
