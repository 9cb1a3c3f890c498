/*
 * Tilting shelf that turns once when the player first hits it. A collision with an object tagged
 * Player starts a tween from 0 to angleTurn degrees over timeAnim, applied through MoveRotation on
 * every tween update. When the tween completes, triggered blocks further turns until the object is
 * disabled, which resets the rotation and the flag.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DarkTonic.MasterAudio;

[Serializable]
public class BreakRightMover : GenericInteractive
{
	private Transform parent;
	private Rigidbody body;
	private Vector3 initLocalPos;
	private Vector3 initGlobalPos;
	private float angle;
	private Tween tweenRot;
	private bool triggered;
	public float angleTurn = -30;
	public float timeAnim = 3;

	public override void Init()
	{
		body = GetComponent<Rigidbody>();
		initLocalPos = body.transform.localPosition;
		initGlobalPos = transform.parent.position;
		tweenRot = null;
	}

	void MovePlatform()
	{
		MasterAudio.PlaySoundAndForget("wood_shelf_02");

		angle = 0;
		// The tween writes into angle and MoveRotation applies it, so the rigidbody turns through
		// physics rather than by snapping its transform.
		tweenRot = DOTween.To(() => angle, a => angle = a, angleTurn, timeAnim).SetEase(Ease.OutSine).OnUpdate(() =>
		{
			body.MoveRotation(Quaternion.Euler(0f, 0f, angle));
		}).OnComplete(()=>
		{
			tweenRot = null;
			triggered = true;
		});
	}

	void OnCollisionEnter(Collision collision)
	{
		// Hits are ignored while turning and after the single turn has completed.
		if (tweenRot != null || triggered)
		{
			return;
		}
		if (collision.gameObject.CompareTag("Player"))
		{
			MovePlatform();
		}

	}

	public override void OnEnable()
	{
		Init();
		body.rotation = Quaternion.identity;
		tweenRot = null;
	}

	public override void OnDisable()
	{
		base.OnDisable();
		triggered = false;
		body.rotation = Quaternion.identity;
		tweenRot.Kill();
		tweenRot = null;
	}
}
