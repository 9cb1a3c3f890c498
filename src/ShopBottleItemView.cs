/*
 * Renders one shop bottle entry: a 3D model of the bottle moved onto the UI layer, plus badges for
 * premium, remaining ads to unlock, Instagram, and the currently selected bottle. Init swaps in
 * new data and rebuilds the model only when the bottle type changes, while UpdateView refreshes
 * badges and tint from GameData. Locked bottles are tinted black through per-item material copies,
 * and clicks pass the bottle data to onClick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ShopBottleItemView : MonoBehaviour, IPointerClickHandler
{
	[SerializeField]
	private Transform modelRoot;
	[SerializeField]
	private Image bgImage;
	[SerializeField]
	private Image borderImage;
	[SerializeField]
	private Image instaIconImage;
	[SerializeField]
	private Image vipIconImage;
	[SerializeField]
	private GameObject adsCountRoot;
	[SerializeField]
	private Text adsCountText;

	[SerializeField]
	private BottlesSettings bottlesSettings;
	public Action<BottleData> onClick;

	private BottleData bottleData;

	private GameObject modelObj;
	private List<Material> modelMats = new List<Material>();

	public BottleData BottleData { get { return this.bottleData; } }


	void Start()
	{

	}

	void Update()
	{

	}

	public void Init (BottleData bottleData)
	{
		bool createModel = false;
		// The type comparison runs only once a model exists, which means an earlier Init already
		// set bottleData.
		if (null == modelObj || this.bottleData.bottleType != bottleData.bottleType)
		{
			createModel = true;
		}
		this.bottleData = bottleData;
		UpdateView (createModel);
	}

	/// <summary>
	/// Passing false re-reads unlock, selection and ad counts from GameData without rebuilding the
	/// model.
	/// </summary>
	public void UpdateView(bool createModel)
	{
		if (bottleData == null)
		{
			return;
		}

		if (createModel)
		{
			CreateModel (bottleData.bottleType);
		}

		if (bottleData.groupType == EBottleGroupType.Premium)
		{
			vipIconImage.gameObject.SetActive (true);
		}
		else
		{
			vipIconImage.gameObject.SetActive (false);
		}

		bool isUnlocked = GameData.Instance.IsBottleUnlocked (bottleData.bottleType);

		if (bottleData.groupType == EBottleGroupType.ForAds)
		{
			adsCountRoot.SetActive (!isUnlocked);
			var bsd = GameData.Instance.GetBottleStateData (bottleData.bottleType);
			// Shows the ads still needed; with the limit of 4 and 1 ad watched, it shows x3.
			adsCountText.text = string.Format ("x{0}", Constants.SHP_ADS_COUNT_FOR_UNLOCK - bsd.adsShowed);
		}
		else
		{
			adsCountRoot.SetActive (false);
		}
		
		borderImage.gameObject.SetActive (bottleData.bottleType == GameData.Instance.CurrentBottle);
		// The Instagram badge shows only while the bottle is still locked.
		instaIconImage.gameObject.SetActive (bottleData.isInstagram && !isUnlocked);
		this.SetIsUnlocked (isUnlocked);
	}

	private void CreateModel (EBottleType bottleType)
	{
		if (null != modelObj)
		{
			Destroy (modelObj);
			modelObj = null;
			modelMats.Clear ();
		}

		// The prefab is looked up by type in bottlesSettings; an unknown type leaves the slot
		// empty after the old model is destroyed.
		BottleData bottleData = bottlesSettings.GetBottleData (bottleType);
		if (null == bottleData)
		{
			return;
		}
		modelObj = Instantiate (bottleData.bottlePrefab, modelRoot, false);
		modelObj.transform.SetParent (modelRoot);
		modelObj.transform.localPosition = Vector3.zero;

		// Default bottle materials are never collected, so that model keeps its original colors.
		if (bottleType != EBottleType.BottleDefault)
		{
			foreach (Renderer r in modelObj.GetComponentsInChildren<Renderer>())
			{
				// Reading .material creates a per-renderer copy, so tinting affects this item
				// only.
				modelMats.Add (r.material);
			}
		}
		this.SetLayerRecursively (modelObj, LayerMask.NameToLayer ("UI"));
	}

	private void SetLayerRecursively (GameObject go, int layerNumber)
	{
		if (go == null)
		{
			return;
		}
		go.layer = layerNumber;
		// The result includes the root's own transform and, with true, inactive children, so every
		// object in the model is moved.
		foreach (Transform trans in go.GetComponentsInChildren<Transform> (true))
		{
			trans.gameObject.layer = layerNumber;
		}
	}

	private void SetIsUnlocked(bool isUnlocked)
	{
		if (bottleData.bottleType == EBottleType.BottleDefault)
		{
			return;
		}

		// Premium bottles stay white even when locked, so only locked non-premium bottles appear
		// black.
		if (isUnlocked || bottleData.groupType == EBottleGroupType.Premium)
		{
			foreach (Material m in modelMats)
			{
				m.color = Color.white;
			}
		}
		else
		{
			foreach (Material m in modelMats)
			{
				m.color = Color.black;
			}
		}
	}

	public void OnPointerClick (PointerEventData eventData)
	{
		if (null != onClick)
		{
			onClick (bottleData);
		}
	}

}
