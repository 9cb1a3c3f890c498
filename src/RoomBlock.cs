/*
 * Tints a room's wall and floor materials from the GameManager's level colors, picking an entry by
 * current level, on Start and on every enable.
 */
using UnityEngine;

public class RoomBlock : MonoBehaviour
{
	[SerializeField]
	private Renderer wallRender;
	[SerializeField]
	private Renderer floorRender;

	private GameManager manager;

	private void Start ()
	{
		manager = GameManager.Instance;
		ApplyRoomColors ();
	}

	public void OnEnable ()
	{
		ApplyRoomColors ();
	}

	public void ApplyRoomColors ()
	{
		// On first activation OnEnable runs before Start, while manager is still unset, so that
		// call returns here and Start applies the colors.
		if (manager == null) {
			return;
		}

		var index = GameData.Instance.CurrentLevel;
		var configColors = manager.levelColors.configColors;
		// The modulo cycles the list: with 3 colors, level 4 uses index 1.
		var configColor = configColors [index % configColors.Length];
		wallRender.material.color = configColor.wallColor;
		floorRender.material.color = configColor.floorColor;
	}

}
