/*
 * Switches between the standard and VIP camera objects, starting from GameManager's flag and then
 * following GameData's change event.
 */
using UnityEngine;


public class CameraVipMode : MonoBehaviour
{
	[SerializeField] private GameObject standardCamera;
	[SerializeField] private GameObject vipCamera;

	private void Awake()
	{
		GameData.Instance.OnVipModeChanged += OnVipModeChanged;
	}

	private void OnVipModeChanged(bool enabled)
	{
		UpdateCameraSettings(enabled);
	}

	private void Start()
	{
		UpdateCameraSettings(GameManager.Instance.VipModeEnabled);
	}

	private void UpdateCameraSettings(bool vipModeEnabled)
	{
		standardCamera.SetActive(!vipModeEnabled);
		vipCamera.SetActive(vipModeEnabled);
	}
}
