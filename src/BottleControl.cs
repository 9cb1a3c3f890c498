/*
 * Drives the player bottle. Each kick sets a fixed launch velocity and plans a timed rotation so
 * the bottle ends upright after whole turns. FixedUpdate applies custom gravity and caps upward
 * speed while the bottle is airborne. A collision with an upward-facing surface counts as a
 * landing and resets the kick count, while touching the Ground layer or falling below y -1
 * switches the state machine to Died. Nothing runs until SpawnAtPosition or ReviveAtPosition moves
 * the state out of Undefined, and each Update then publishes distance and landed state through
 * BottleStatusAsObservable.
 */
using DarkTonic.MasterAudio;
using MoreMountains.NiceVibrations;
using MonsterLove.StateMachine;
using System;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Основной скрипт бутылочки
/// </summary>


public class BottleControl : MonoBehaviour
{
	/// <summary>
	/// Signature of the OnBottleCrashed handlers, which Died_Enter raises each time the Died state
	/// is entered.
	/// </summary>
	public delegate void BottleCrashedDelegate();
	/// <summary>
	/// Undefined is the starting state, and Update and FixedUpdate return early while it is set.
	/// </summary>
	public enum State
	{
		Grounded,
		InAir,
		Died,

		Undefined
	}
	/// <summary>
	/// Snapshot pushed to subscribers; as a struct, each OnNext hands over its own copy, so a
	/// subscriber cannot alter currentStatus.
	/// </summary>
	public struct BottleStatus
	{
		public float travelledDistance;
		public bool isLanded;
	}
	[SerializeField] private Rigidbody body;
	[SerializeField] private Transform modelRoot;
	[SerializeField] private BoxCollider box;

	[SerializeField]
	public float firstKickPower = 1;
	[SerializeField]
	public Vector3 firstKickVector = new Vector3(2.615f, 11.138f, 0);

	[SerializeField]
	public float secondKickPower = 1;
	[SerializeField]
	public Vector3 secondKickVector = new Vector3(2.615f, 11.138f, 0);

	/// <summary>
	/// Given in degrees per second; Kick converts it to radians for maxAngularVelocity, so -720
	/// becomes about -12.57.
	/// </summary>
	[SerializeField]
	private float torqPower = -720;

	/// <summary>
	/// True from Kick until a landing collision; it selects custom or standard gravity in
	/// FixedUpdate and whether SmartPathUpdate rotates the body.
	/// </summary>
	private bool isInAir = false;
	private bool stabilizeArmed = false;

	/// <summary>
	/// Kicks since the last landing: a value of 1 selects the first kick vector, and any other
	/// value selects the second.
	/// </summary>
	private int jumps = 0;

	/// <summary>
	/// Kick ignores presses once jumps reaches this, so the default of 2 allows one kick from the
	/// ground and one in the air.
	/// </summary>
	[SerializeField] public int flips = 2;
	/// <summary>
	/// Multiplies the rise time to get the rotation time; values above 1 make the turn finish after
	/// the apex.
	/// </summary>
	[SerializeField] public float overshootTimeKoeff = 1.6f;

	/// <summary>
	/// Angle captured by DefaultPathUpdate on its first descending frame after Kick clears
	/// stabilizeArmed.
	/// </summary>
	private float tmpAngle;

	/// <summary>
	/// Downward acceleration while airborne, also used by Kick to work out how long the rise lasts.
	/// </summary>
	[SerializeField] public float gravity = 25.082f;

	[SerializeField] private BottlesSettings bottlesSettings;
	/// <summary>
	/// Divides the exponent of the rotation curve; SmartPathUpdate raises it to at least 1.
	/// </summary>
	[SerializeField] public float speedKoeff = 1f;

	/// <summary>
	/// These four values are set by Kick and consumed by SmartPathUpdate on every physics step.
	/// </summary>
	private float jumpTimer;
	private float jumpHalfTime;
	private float startAngle;
	private float finishAngle;

	public event BottleCrashedDelegate OnBottleCrashed;

	/// <summary>
	/// travelledDistance only grows within a life and is reset by ReviveAtPosition.
	/// </summary>
	private BottleStatus currentStatus = new BottleStatus();
	/// <summary>
	/// Baseline x for distance, set only by SpawnAtPosition, so a revive keeps measuring from the
	/// spawn point.
	/// </summary>
	private float startX = 0;

	/// <summary>
	/// Contacts within two frames of a kick are ignored so the launch surface is not taken for a
	/// landing.
	/// </summary>
	private int lastKickFrame = 0;

	/// <summary>
	/// Stops several contacts in one frame from counting as more than one landing.
	/// </summary>
	private int lastCollideFrame = 0;

	private StateMachine<State> fsm;

	/// <summary>
	/// Landings since the last revive.
	/// </summary>
	public int TotalLanded {
		get;
		private set;
	}
	public bool IsInAir {
		get => isInAir;
	}

	/// <summary>
	/// Refers to the most recent bottle to run Awake.
	/// </summary>
	public static BottleControl Instance
	{
		get; private set;
	}

	/// <summary>
	/// Публичный метод для дебага, меняет характеристику прыжка
	/// </summary>
	public void SetSpeedKoeff(float v)
	{
		speedKoeff = v;
	}

	/// <summary>
	/// Публичный метод для дебага, меняет характеристику прыжка
	/// </summary>
	public void SetOvershootKoeff(float v)
	{
		overshootTimeKoeff = v;
	}
	
	private void Awake()
	{
		Instance = this;

		// Created in Awake so components can subscribe from their own Start.
		subjBottleStatus = new Subject<BottleStatus>();

		fsm = MonsterLove.StateMachine.StateMachine<State>.Initialize(this);
		// Holding Undefined keeps physics and input idle until the bottle is placed.
		fsm.ChangeState(State.Undefined);

		// Rebuilds the visual model whenever the selected bottle changes.
		GameData.Instance.OnCurrentBottleChanged += UpdateModel;
	}
	private void Start()
	{
		UpdateModel();
	}
	public void ResetJumps()
	{
		// Clearing the count lets the bottle be kicked again without landing first.
		jumps = 0; 
	}

	private Subject<BottleStatus> subjBottleStatus;

	/// <summary>
	/// Возвращает IObservable для состояния бутылочки
	/// </summary>
	public IObservable<BottleStatus> BottleStatusAsObservable()
	{
		return subjBottleStatus;
	}

	/// <summary>
	/// Keeps the farthest x progress rather than the current one: moving from startX 0 to x 5 and
	/// back to 4 still reports 5.
	/// </summary>
	private void UpdateStatus()
	{
		float newDistance = currentStatus.travelledDistance;
		if (transform.position.x - startX > newDistance)
		{
			newDistance = transform.position.x - startX;
			currentStatus.travelledDistance = newDistance;
		}
		currentStatus.isLanded = !isInAir;
		subjBottleStatus.OnNext(currentStatus);
	}

	
	
	private void Update()
	{
		if (fsm.State == State.Undefined) {
			return;
		}

		UpdateStatus();

		// Debug zone
		if (Input.GetKey(KeyCode.LeftShift))
		{
			// Holding Left Shift slows time to 1 percent, and releasing it restores normal speed.
			Time.timeScale = 0.01f;
		}
		// Debug Zone
		if (Input.GetKeyUp(KeyCode.LeftShift))
		{
			Time.timeScale = 1f;
		}

		// Once Died is set, both kicking and the fall check stop, so this path enters Died at most
		// once per life.
		if (fsm.State != State.Died)
		{
			if (Input.GetKeyDown(KeyCode.Space))
			{
				Kick();
			}

			if (transform.position.y < -1f)
			{
				fsm.ChangeState(State.Died);
			}
		}
	}

	/// <summary>
	/// The state machine calls this on entering Died: listeners are notified, then motion stops and
	/// a random spin of up to 150 on each axis is applied.
	/// </summary>
	private void Died_Enter()
	{
		Debug.Log("Bottle died");

		if (OnBottleCrashed != null)
			OnBottleCrashed();

		body.velocity = Vector3.zero;
		float k = 150;
		body.angularVelocity = new Vector3(UnityEngine.Random.Range(-k, k), UnityEngine.Random.Range(-k, k), UnityEngine.Random.Range(-k, k));
	}

	/// <summary>
	/// Maps any angle into the range [0, 360); for example, -390 % 360 gives -30, which the loop
	/// raises to 330.
	/// </summary>
	private float NormalizeAndClapAngle(float a)
	{
		a %= 360f;
		for (; a < 0; a += 360)
		{

		}
		return a;
	}

	private float ClipAngle(float a)
	{
		a %= 360;
		return a;
	}


	/// <summary>
	/// Jump 1 uses the first kick settings; every other number, including 0 after a landing, uses
	/// the second.
	/// </summary>
	private Vector3 GetVelocity(int jumpNumber)
	{
		if (jumpNumber == 1) {
			return firstKickVector * firstKickPower;
		} else {
			return secondKickVector * secondKickPower;
		}
	}

	
	private void FixedUpdate()
	{
		if (fsm.State == State.Undefined) {
			return;
		}
	
		if (isInAir)
		{
			// Custom gravity in place of standard gravity while airborne, matching the value Kick
			// used to time the rotation.
			body.AddForce(0f, -gravity, 0f, ForceMode.Acceleration);
			var velocity = body.velocity;
			var maxLimit = GetVelocity(jumps);
			// Caps vertical speed at the current jump's launch value, so no contact or force sends
			// the bottle higher than its kick did.
			if (velocity.y > maxLimit.y) {
				Debug.LogWarning("Catched vy as " + velocity.y);
				velocity.y = maxLimit.y;
			}
			body.velocity = velocity;
		}
		else
		{
			// On the ground a standard 9.8 pull keeps the bottle pressed down.
			body.AddForce(0f, -9.8f, 0f, ForceMode.Acceleration);
		}
		SmartPathUpdate();
	}

	private float easeInOutQuint(float t)
	{
		if (t < 0.5) {
			return 16 * t * t * t * t * t;
		}
		t = t - 1;
		return 1 + 16 * t * t * t * t * t;
	}

	private float easeInOutQuart(float t)
	{
		if (t < 0.5) {
			return 8 * t * t * t * t;
		}
		t = t - 1;
		return 1 - 8 * t * t * t * t;
	}

	private float easeOutQuart(float t)
	{
		t = t - 1;
		return 1 - t * t * t * t;
	}

	private float easeOutCubic(float t)
	{
		t = t - 1;
		return t * t * t + 1;
	}


	/// <summary>
	/// Unity's z angle negated into clockwise degrees in [0, 360), the same sense SmartPathUpdate
	/// uses when it rotates by -k2.
	/// </summary>
	private float NormBodyAngle()
	{
		float v = body.rotation.eulerAngles.z;
		return NormalizeAndClapAngle(-v);
	}

	/// <summary>
	/// Sets the rotation directly from elapsed jump time instead of letting physics spin the body,
	/// so the landing angle is predictable.
	/// </summary>
	void SmartPathUpdate()
	{
		if (isInAir) {

			if (speedKoeff <= 1f) {
				speedKoeff = 1f;
			}

			// Normalised time raised to 1/speedKoeff front-loads the turn; with speedKoeff 2,
			// halfway through the jump gives 0.5^0.5 = 0.707 of the rotation.
			float mixValue = Mathf.Pow(jumpTimer / jumpHalfTime, 1f / speedKoeff);

			// The angle is taken before the timer advances, so the first step after a kick holds
			// the starting angle.
			float k2 = startAngle + Mathf.Lerp(0, finishAngle, mixValue);

			jumpTimer += Time.deltaTime;

			// The timer is clamped, so after jumpHalfTime the bottle holds startAngle +
			// finishAngle until it lands.
			if (jumpTimer > jumpHalfTime) {
				jumpTimer = jumpHalfTime;
			}

			body.MoveRotation(Quaternion.Euler(0f, 0f, -k2));
		}
	}

	/// <summary>
	/// While the bottle is falling and spinning negatively, this zeroes the spin once the angle
	/// drops below the one captured on the first falling frame.
	/// </summary>
	void DefaultPathUpdate()
	{
		if (isInAir)
		{
			if(body.velocity.y < 0)
			{
				if (body.angularVelocity.z < 0)
				{
					var v = NormBodyAngle();
					if (!stabilizeArmed)
					{
						tmpAngle = v;
						stabilizeArmed = true;
					}
					var predicted = v + (body.angularVelocity.z ) * Time.deltaTime;
					if (stabilizeArmed == true)
					{
						if (v < tmpAngle)
						{
							body.angularVelocity = Vector3.zero;
						}
					}
				}
			}
		}
	}

	public void Kick()
	{
		if (fsm.State == State.Died) {
			return;
		}

		// Extra presses past the flip limit are ignored until a landing or ResetJumps clears
		// jumps.
		if (jumps >= flips)
			return;

		// Rotation state is cleared before the new velocity replaces the old one entirely, so
		// earlier momentum does not carry into the kick.
		body.ResetInertiaTensor();
		var velocity = GetVelocity(jumps + 1);
		body.velocity = velocity;
		body.maxAngularVelocity = torqPower * Mathf.Deg2Rad;

		// Rise time scaled by the overshoot factor: the defaults give 11.138 / 25.082 = 0.444 s,
		// times 1.6 = 0.71 s.
		jumpHalfTime = Mathf.Abs(velocity.y / gravity) * overshootTimeKoeff;

		jumpTimer = 0f;

		startAngle = NormBodyAngle();
		// Rotation needed to return upright: from 300 degrees, 360 - 300 = 60 is under 90, so 360
		// is added and the turn ends at 300 + 420 = 720.
		finishAngle = 360f - NormBodyAngle();
		// A kick made in mid-air always adds one more full turn.
		if (finishAngle < 90f || isInAir) {
			finishAngle += 360f;
		}

		jumps++;

		isInAir = true;
		// This re-arms DefaultPathUpdate and marks the bottle airborne before the next status is
		// published.
		stabilizeArmed = false;
		currentStatus.isLanded = false;

		lastKickFrame = Time.frameCount;

		MasterAudio.PlaySoundAndForget("bottle_jump");
	}

	private void OnCollisionEnter(Collision c)
	{
		// Touching the Ground layer kills the bottle but does not return, so the same contact can
		// still count as a landing below.
		if (c.gameObject.layer == LayerMask.NameToLayer("Ground")) {
			MMVibrationManager.Haptic(HapticTypes.HeavyImpact);
			fsm.ChangeState(State.Died);
		}



		if (Mathf.Abs(lastKickFrame - Time.frameCount) <= 2) {
			return;
		}

		
		// An atan2 result between 15 and 165 degrees means the contact normal points within 75
		// degrees of straight up.
		var normal = c.contacts[0].normal;
		float angle = Mathf.Atan2(normal.y, normal.x) * Mathf.Rad2Deg;
		if (angle > 15 && angle < 165) {
			if (lastCollideFrame != Time.frameCount)
			{

				MMVibrationManager.Haptic(HapticTypes.MediumImpact);

				// Landing removes horizontal motion and spin, so the bottle stops where it touched
				// down.
				var velocity = body.velocity;
				velocity.x = 0f;
				body.ResetInertiaTensor();
				body.inertiaTensorRotation = Quaternion.identity;
				body.velocity = velocity;
				body.angularVelocity = Vector3.zero;
				// Resetting jumps restores the full number of kicks for the next airtime.
				jumps = 0;
				isInAir = false;
				currentStatus.isLanded = true;
				TotalLanded++;
				// A bottle already dead gets a small random tumble instead of resting still.
				if (fsm.State == State.Died)
				{
					float k = 4;
					float kk = 9;
					body.angularVelocity = new Vector3(UnityEngine.Random.Range(-k, -kk), UnityEngine.Random.Range(k, kk), UnityEngine.Random.Range(-k, -kk));
				}

				lastCollideFrame = Time.frameCount;
			}
			
		}
		
	}

	/// <summary>
	/// Метод для спавна бутылочки в определенной комнате (уровне)
	/// </summary>
	/// <param name="worldPos">Позиция, в который ставится бутылочка</param>
	public void SpawnAtPosition(Vector3 worldPos)
	{
		// Sets the distance baseline before reviving, so distance counts from this spawn point.
		startX = worldPos.x;
		ReviveAtPosition(worldPos);
	}

	/// <summary>
	/// Метод, вызываемый при возрождении бутылки -- перестает быть дочерним объектом, выставляется позиция и состояние, вызывается обновление инфы о бутылках
	/// </summary>
	/// <param name="worldPos"></param>
	public void ReviveAtPosition(Vector3 worldPos)
	{
		// Detaching first means the world position set below is not offset by a former parent.
		transform.parent = null;
		// Lifts by half the collider's local height so the bottom rests on worldPos; a box 1 unit
		// tall rises 0.5.
		Vector3 boxHeightOffset = Vector3.up * box.size.y * 0.5f;
		Vector3 desPos = worldPos + boxHeightOffset;
		body.velocity = Vector3.zero;
		body.angularVelocity = Vector2.zero;
		body.ResetInertiaTensor();
		body.position = desPos;
		body.rotation = Quaternion.identity;

		// The transform is also moved so the new position shows before the next physics step.
		transform.position = desPos;

		jumps = 0;
		TotalLanded = 0;
		isInAir = false;
		// Entering Grounded ends Undefined or Died, so Update and FixedUpdate resume.
		fsm.ChangeState(State.Grounded);
		currentStatus.travelledDistance = 0f;

		// Publishes a fresh status at once; with distance zeroed it becomes the current x minus
		// startX.
		UpdateStatus();
	}

	/// <summary>
	/// Swaps the children of modelRoot for the selected bottle's prefab, and leaves the current
	/// model in place when the lookup returns null.
	/// </summary>
	public void UpdateModel()
	{
		var bottleData = bottlesSettings.GetBottleData(GameData.Instance.CurrentBottle);
		if(bottleData != null)
		{
			foreach (Transform transform in modelRoot)
			{
				// Destroy takes effect at the end of the frame, so removing children while
				// iterating them is fine here.
				Destroy(transform.gameObject);
			}
			Instantiate(bottleData.bottlePrefab, modelRoot);
		}
	}
}
