/*
 * Shows one bottle model for a shop entry. Init builds the model from BottlesSettings under
 * modelRoot, and rebuilds it only when none exists or the bottle type changes. Each call then
 * tints the model's material black or white at random, marking it as blocked or open.
 */
using DG.Tweening;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public class ShopBottleVipItemView : MonoBehaviour {
	[SerializeField] private Image borderImage;
	[SerializeField] private Image vipIconImage;
	[SerializeField] private Transform modelRoot;
	[SerializeField] private BottlesSettings bottlesSettings;

	private EBottleType bottleType;
	private GameObject modelObj;
	private Material modelMat;
	private void Start()
	{
	}

	private void Update()
	{
	}

	public void Init(EBottleType bottleType)
	{
		// Compared against the old type before the field is overwritten, so calling again with the
		// same type reuses the current model.
		if(modelObj == null || this.bottleType != bottleType)
		{
            CreateModel(bottleType);
        }
		this.bottleType = bottleType;
		// Random.Range with ints excludes the upper bound, so it gives 0 to 99; values 51 to 99
		// block the bottle, which is 49 chances in 100.
		if(UnityEngine.Random.Range(0, 100) > 50)
        {
            SetIsBlockedBottle(true);
        }
        else
        {
			SetIsBlockedBottle(false);
        }
	}

	public void OnBtnClick()
	{
		
	}

    private void CreateModel(EBottleType bottleType)
    {
        if (modelObj != null)
        {
            Destroy(modelObj);
            modelObj = null;
            modelMat = null;
        }

        // Unknown types return here with modelObj and modelMat both null, since the old model was
        // already destroyed above.
        BottleData bottleData = bottlesSettings.GetBottleData(bottleType);
        if (bottleData == null)
        {
            return;
        }

        modelObj = Instantiate(bottleData.bottlePrefab, modelRoot, false);
        modelObj.transform.SetParent(modelRoot);
        modelObj.transform.localPosition = Vector3.zero;
		// Renderer.material gives this renderer its own material instance, so the tint set in
		// SetIsBlockedBottle changes only this model.
		modelMat = modelObj.GetComponent<Renderer>().material;
        SetLayerRecursively(modelObj, LayerMask.NameToLayer("UI"));
    }

    private void SetLayerRecursively(GameObject go, int layerNumber)
    {
        if (go == null) return;
        go.layer = layerNumber;
        // The search includes inactive children, so they also land on the layer before they are
        // ever shown.
        foreach (Transform child in go.GetComponentsInChildren<Transform>(true))
        {
            child.gameObject.layer = layerNumber;
        }
    }

	private void SetIsBlockedBottle(bool isBlocked)
	{
		if(isBlocked)
        {
			modelMat.color = Color.black;
        }
		else
        {
			modelMat.color = Color.white;
        }
	}
}
