/*
 * On Awake, replaces every occurrence of the configured placeholder in the label with the product
 * name.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameNameReplacer : MonoBehaviour
{
	[SerializeField] private Text target;
	[SerializeField] private string parameter;

	private void Awake ()
	{
		target.text = target.text.Replace(parameter, Application.productName);
	}
}
