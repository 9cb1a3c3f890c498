/*
 * Writes a per-frame debug readout of a rigidbody to a UI text: z angular velocity, negated z
 * rotation in degrees, and vertical velocity.
 */
using UnityEngine;
using UnityEngine.UI;

public class RigidBodyInfoUI : MonoBehaviour
{
	[SerializeField]
	private Text 		label;
	[SerializeField]
	private Rigidbody	body;

	private void Start ()
	{

	}

	private float NormalizeAndClapAngle (float a)
	{
		a %= 360f;

		// C# % keeps the sign, so -30 stays -30 after the modulo and this loop lifts it to 330.
		for (; a < 0f; a += 360f) {
		}

		return a;
	}

	private void Update ()
	{
		string labelText = "avZ:" + body.angularVelocity.z + "\n";
		labelText += "naZ:" + NormalizeAndClapAngle (-body.rotation.eulerAngles.z) + "\n";
		labelText += "vY:" + body.velocity.y;

		label.text = labelText;
	}


}
