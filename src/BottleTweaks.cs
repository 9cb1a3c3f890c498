/*
 * Debug panel that links tweakable sliders to a bottle's jump settings. Start subscribes each
 * slider so that changes write into the bottle's gravity, first kick vector and curve factors.
 * Show opens the panel, pushes the gravity and speed slider values into the bottle, and copies the
 * bottle's curve factors back into their sliders.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class BottleTweaks : MonoBehaviour
{
	[SerializeField]
	private TweakableFloat gravity;
	[SerializeField]
	private TweakableFloat horizontalSpeed;
	[SerializeField]
	private TweakableFloat verticalSpeed;
	[SerializeField]
	private TweakableFloat speedFlip;
	[SerializeField]
	private TweakableFloat overshootKoeff;

	[SerializeField]
	private BottleControl bottle;

	[SerializeField]
	private GameObject rootView;
	private void Awake()
	{
		rootView.SetActive(false);
	}

	public void Hide()
	{
		rootView.SetActive(false);
	}

	public void Show()
	{
		rootView.SetActive(true);

		// Power is forced to 1 so the horizontal and vertical sliders give the first kick velocity
		// directly.
		bottle.firstKickPower = 1;
		bottle.gravity = gravity.FloatValue.Value;
		bottle.firstKickVector = new Vector3(horizontalSpeed.FloatValue.Value, verticalSpeed.FloatValue.Value,0);

		overshootKoeff.FloatValue.Value = bottle.overshootTimeKoeff;
		speedFlip.FloatValue.Value = bottle.speedKoeff;

	}

	private void Start()
	{
		gravity.FloatValue.Subscribe(a => bottle.gravity = a);
		horizontalSpeed.FloatValue.Subscribe(UpdateKick);
		verticalSpeed.FloatValue.Subscribe(UpdateKick);

		speedFlip.FloatValue.Subscribe(bottle.SetSpeedKoeff);
		overshootKoeff.FloatValue.Subscribe(bottle.SetOvershootKoeff);
	}

	/// <summary>
	/// Ignores its argument and rebuilds the vector from both sliders, so changing either one keeps
	/// the other component.
	/// </summary>
	private void UpdateKick(float v)
	{
		bottle.firstKickVector = new Vector3(horizontalSpeed.FloatValue.Value, verticalSpeed.FloatValue.Value, 0);
	}
}
