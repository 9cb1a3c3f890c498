/*
 * Animates a renderer's main texture offset in steps of frameDelay seconds. Each step advances a
 * steady scroll and adds a random jitter scaled by uvRand.
 */
using UnityEngine;
using System.Collections;

public class UVNoise : MonoBehaviour
{

	[SerializeField]
	private Renderer renderModel;

	Material mat;
	Coroutine cr;

	[SerializeField]
	private Vector2 uvRand = new Vector2(0f, 1f);

	[SerializeField]
	private float frameDelay = 0.32f;
	float smX;
	float smY;

	[SerializeField]
	private Vector2 smoothScroll = new Vector2(0.5f, 0f);

	// Use this for initialization
	void Start()
    {

	}
	private void OnEnable()
    {
		// Reading Renderer.material gives this renderer its own material instance, so other
		// objects sharing the material are not affected.
		mat = renderModel.material;
		cr = StartCoroutine(doNoise());
	}
	private void OnDisable()
    {
		if (cr != null)
        {
			StopCoroutine(cr);
			cr = null;
		}
	}

	IEnumerator doNoise()
	{
		while (true)
		{
			// Each step advances by speed times step time. With 0.5 and 0.32, x grows by 0.16, and
			// after seven steps reaches 1.12, which wraps to 0.12. The totals persist across
			// disable and enable.
			smX += smoothScroll.x * frameDelay;
			smY += smoothScroll.y * frameDelay;

			smX %= 1;
			smY %= 1;

			Vector2 off = uvRand * Random.Range(0f, 1f);

			mat.mainTextureOffset = new Vector2(smX, smY) + off;
			yield return new WaitForSeconds(frameDelay);
		}
	}

	// Update is called once per frame
	void Update()
    {

	}
}
