/*
 * Drives a product browser panel built from the menu tree in GlobeClass.ProductMenuNodes, where
 * each XML node is named by its tid attribute and points to its parent through parentid. The
 * children of XiLie1Pid become toggles in XiLie1List. Clicking one either opens its children in
 * XiLie2List or, for a leaf, fills ProductList with matching entries from
 * GlobeClass.ProductDictionary. XiLiePid records whose children are on screen, so BackProXilie can
 * climb one level. LoadXilieId marks the newest list load, so an older load coroutine stops adding
 * items once a newer one starts. Show and Close slide the panel in and out with DOTween.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

public class ProductController : MonoBehaviour
{
	public RectTransform XiLie1List;
	public GameObject XiLie1Object;
	public RectTransform XiLie2List;
	public GameObject XiLie2Object;
	/// <summary>
	/// Parent id of the top menu level; it is also GetXiliePid's fallback and the point at which
	/// BackProXilie shows the first list again.
	/// </summary>
	private string XiLie1Pid = "6";
	private string XiLiePid = string.Empty;
	/// <summary>
	/// Marker of the most recent product load: a menu id from GetProduct or "select" from
	/// SelectProduct; a running load that sees another value stops adding items.
	/// </summary>
	private string LoadXilieId = string.Empty;
	public RectTransform LightPanel;
	public RectTransform ProductList;
	public ScrollRect ProductScrollRect;
	public Text LightSum;
	/// <summary>
	/// When not empty, the next GetProduct adds only the product with this Id instead of the menu's
	/// products, then clears it.
	/// </summary>
	public static string ProductId = string.Empty;
	public RectTransform ProductPanel;
	public static ProductController Init;
	void Awake()
	{
		if (Init == null)
		{
			Init = this;
			GlobeClass.SetProductMenuAndContent();
		}
	}
	void Update()
	{
		// Refreshed every frame so the count follows objects added to or removed from LightPanel.
		LightSum.text = LightPanel.childCount.ToString();
	}
	void Start()
	{
		StartCoroutine (CreatXilie1());
		
	}
	/// <summary>
	/// Creates one toggle per child of XiLie1Pid, one per frame, then loads the products of the
	/// leaf that GetChildMenu reaches from the first toggle.
	/// </summary>
	private IEnumerator CreatXilie1()
	{
		XiLiePid = XiLie1Pid;
		foreach (XmlNode node in GlobeClass.ProductMenuNodes)
		{
			if (node.Attributes["parentid"].Value == XiLie1Pid)
			{

				GameObject product = Instantiate(Resources.Load("Prefabs/DIYProductXiLieBase")) as GameObject;
				product.name = node.Attributes["tid"].Value;
				product.GetComponent<RectTransform>().FindChild("Label").GetComponent<Text>().text = node.Attributes["title"].Value;
				product.GetComponent<Toggle>().group = XiLie1List.GetComponent<ToggleGroup>();
				product.GetComponent<RectTransform>().SetParent(XiLie1List);
				product.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
				product.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 0);

				product.GetComponent<Toggle>().isOn = false;
				product.GetComponent<ToggleValueChange>().ValueChange += XiLie1_Click;
				yield return null;
			}
		}
		string id = XiLie1List.GetChild(0).name;
		string XilieName = GetChildMenu(id);
		yield return StartCoroutine(GetProduct(XilieName));

	}
	/// <summary>
	/// Follows the first child at each level down to a node with no children and returns that
	/// node's id; for A→B→C with C childless, GetChildMenu(A) returns C, and a childless id returns
	/// itself.
	/// </summary>
	public string GetChildMenu(string id)
	{
		string XilieName = string.Empty;
		foreach (XmlNode node in GlobeClass.ProductMenuNodes)
		{
			if (node.Attributes["parentid"].Value == id)
			{
				XilieName = GetChildMenu(node.Attributes["tid"].Value);
				break;
			}
		}
		if (XilieName == string.Empty)
		{
			XilieName = id;
		}
		return XilieName;
	}
	/// <summary>
	/// A toggle turning on either opens its children and switches itself back off, or, for a leaf,
	/// loads products and becomes non-interactable while on so it cannot reload; turning off makes
	/// it clickable again.
	/// </summary>
	private void XiLie1_Click(Toggle Tog)
	{
		string id = Tog.name;
		if (Tog.isOn)
		{
			if (IsHaveMenuTwo(id))
			{
				XiLiePid = id;
				CreatXiLie2(XiLiePid);
				Tog.isOn = false;
				return;
			}
			Tog.interactable = false;
			StartCoroutine(GetProduct(id));

		}
		else
		{
			Tog.interactable = true;
		}
	}
	private bool IsHaveMenuTwo(string id)
	{
		bool IsHave = false;
		foreach (XmlNode node in GlobeClass.ProductMenuNodes)
		{
			if (node.Attributes["parentid"].Value == id)
			{
				IsHave = true;
				break;
			}
		}
		return IsHave;
	}
	/// <summary>
	/// Started by name so StopCoroutine can halt a build still running for an earlier id before the
	/// list is rebuilt.
	/// </summary>
	private void CreatXiLie2(string id)
	{
		XiLie1Object.gameObject.SetActive(false);
		XiLie2Object.gameObject.SetActive(true);
		StopCoroutine("GetXiLie2");
		StartCoroutine("GetXiLie2", id);


	}
	private IEnumerator GetXiLie2(string id)
	{
		XiLie2List.anchoredPosition = new Vector2(0, 0);
		ClearList(XiLie2List);
		// Waiting a frame lets the deferred Destroy calls finish before new toggles are added.
		yield return null;
		foreach (XmlNode node in GlobeClass.ProductMenuNodes)
		{
			if (node.Attributes["parentid"].Value == id)
			{
				GameObject product = Instantiate(Resources.Load("Prefabs/DIYProductXiLieBase")) as GameObject;
				product.name = node.Attributes["tid"].Value;
				product.GetComponent<RectTransform>().FindChild("Label").GetComponent<Text>().text = node.Attributes["title"].Value;
				product.GetComponent<Toggle>().group = XiLie2List.GetComponent<ToggleGroup>();
				product.GetComponent<RectTransform>().SetParent(XiLie2List);
				product.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
				product.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 0);
				product.GetComponent<ToggleValueChange>().ValueChange += XiLie2_Click;
				yield return null;
			}
		}
	}
	/// <summary>
	/// Same handling as XiLie1_Click, so every deeper level reuses XiLie2List.
	/// </summary>
	private void XiLie2_Click(Toggle Tog)
	{
		string id = Tog.name;
		if (Tog.isOn)
		{
			if (IsHaveMenuTwo(id))
			{
				XiLiePid = id;
				CreatXiLie2(XiLiePid);
				Tog.isOn = false;
				return;
			}
			Tog.interactable = false;
			StartCoroutine(GetProduct(id));
		}
		else
		{
			Tog.interactable = true;
		}
	}
	private IEnumerator GetProduct(string id)
	{
		// Claiming LoadXilieId makes any earlier GetProduct or GetSelectProduct still running
		// break out at its next match.
		LoadXilieId = id;
		bool IsBreak = false;
		ClearList(ProductList);
		ProductScrollRect.GetComponent<ScrollViewGrid>().enabled = false;
		ProductScrollRect.velocity = Vector2.zero;
		ProductList.anchoredPosition = new Vector2(ProductList.anchoredPosition.x, 0);
		foreach (string key in GlobeClass.ProductDictionary.Keys)
		{
			ProductData data = GlobeClass.ProductDictionary[key];
			if (ProductId != string.Empty)
			{
				if (data.Id == ProductId)
				{
					Debug.Log(ProductId);
					GameObject product = Instantiate(Resources.Load("Prefabs/DIYProductBase")) as GameObject;
					product.name = data.Id;
					string ImagePath = "file://" + GlobeClass.EscapeURL(data.Image);
					product.GetComponent<ImageItem>().ImagePath = ImagePath;
					product.transform.FindChild("MainPanel/ProductName").GetComponent<Text>().text = data.Name;
					product.GetComponent<ProductDrag>().GamePanel = LightPanel;
					product.GetComponent<ProductDrag>().ParentScrollRect = ProductScrollRect;
					product.transform.SetParent(ProductList, false);
					product.GetComponent<Toggle>().group = ProductList.GetComponent<ToggleGroup>();
					break;
				}
			}
			else
			{
				if (data.ParentId == id)
				{
					// False only when a newer load has replaced LoadXilieId since this coroutine
					// began.
					if (id == LoadXilieId)
					{
						GameObject product = Instantiate(Resources.Load("Prefabs/DIYProductBase")) as GameObject;
						product.name = data.Id;
						string ImagePath = "file://" + GlobeClass.EscapeURL(data.Image);
						product.GetComponent<ImageItem>().ImagePath = ImagePath;
						product.transform.FindChild("MainPanel/ProductName").GetComponent<Text>().text = data.Name;
						product.GetComponent<ProductDrag>().GamePanel = LightPanel;
						product.GetComponent<ProductDrag>().ParentScrollRect = ProductScrollRect;
						product.transform.SetParent(ProductList, false);
						product.GetComponent<Toggle>().group = ProductList.GetComponent<ToggleGroup>();
						// The frame wait lets the layout resize ProductList before its height is
						// compared with the scroll view's.
						yield return null;
						if (ProductList.sizeDelta.y > GlobeClass.GetRectSize(ProductScrollRect.GetComponent<RectTransform>()).y)
						{
							ProductScrollRect.GetComponent<ScrollViewGrid>().enabled = true;
						}
					}
					else
					{
						IsBreak = true;
						break;
					}
				}
			}
		}
		// A load that finished without being superseded enables the grid helper even for a short
		// list; a superseded one leaves that to the newer load.
		if (!ProductScrollRect.GetComponent<ScrollViewGrid>().enabled)
		{
			if (!IsBreak && id == LoadXilieId)
			{
				ProductScrollRect.GetComponent<ScrollViewGrid>().enabled = true;
			}
		}
		ProductId = string.Empty;
		Resources.UnloadUnusedAssets();
	}
	private string GetXiliePid(string id)
	{
		string Pid = XiLie1Pid;
		foreach (XmlNode node in GlobeClass.ProductMenuNodes)
		{
			if (node.Attributes["tid"].Value == id)
			{
				Pid = node.Attributes["parentid"].Value;
				break;
			}
		}
		return Pid;
	}
	/// <summary>
	/// Moves up one level: if XiLiePid is B and B's parent is A, A's children are rebuilt in
	/// XiLie2List; if the parent is XiLie1Pid, the first list is shown again.
	/// </summary>
	public void BackProXilie()
	{
		string Pid = GetXiliePid(XiLiePid);
		XiLiePid = Pid;
		if (Pid == XiLie1Pid)
		{
			XiLie2Object.SetActive(false);
			XiLie1Object.SetActive(true);
		}
		else
		{
			CreatXiLie2(Pid);
		}
	}
	/// <summary>
	/// Destroy is deferred to the end of the frame, so childCount stays fixed during the loop;
	/// DetachChildren then empties the list at once, so later code sees zero children.
	/// </summary>
	private void ClearList(RectTransform List)
	{
		for (int i = 0; i < List.childCount; i++)
		{
			Destroy(List.GetChild(i).gameObject);
		}
		List.DetachChildren();
		Resources.UnloadUnusedAssets();
	}
	/// <summary>
	/// Empty input does nothing; otherwise "select" supersedes any running GetProduct, and stopping
	/// the named coroutine ends an earlier search.
	/// </summary>
	public void SelectProduct(InputField SelectText)
	{
		if (SelectText.text != string.Empty)
		{
			LoadXilieId = "select";
			StopCoroutine("GetSelectProduct");
			StartCoroutine("GetSelectProduct", SelectText.text);
		}

	}
	private IEnumerator GetSelectProduct(string SelectText)
	{

		bool IsBreak = false;
		ClearList(ProductList);
		ProductScrollRect.GetComponent<ScrollViewGrid>().enabled = false;
		ProductScrollRect.velocity = Vector2.zero;
		ProductList.anchoredPosition = new Vector2(ProductList.anchoredPosition.x, 0);
		foreach (string key in GlobeClass.ProductDictionary.Keys)
		{
			ProductData data = GlobeClass.ProductDictionary[key];
			if (data.Name.ToUpper().Contains(SelectText.ToUpper()))
			{
				if (LoadXilieId == "select")
				{
					GameObject product = Instantiate(Resources.Load("Prefabs/DIYProductBase")) as GameObject;
					product.name = data.Id;
					string ImagePath = "file://" + GlobeClass.EscapeURL(data.Image);
					product.GetComponent<ImageItem>().ImagePath = ImagePath;
					product.transform.FindChild("MainPanel/ProductName").GetComponent<Text>().text = data.Name;
					product.GetComponent<ProductDrag>().GamePanel = LightPanel;
					product.GetComponent<ProductDrag>().ParentScrollRect = ProductScrollRect;
					product.transform.SetParent(ProductList, false);
					product.GetComponent<Toggle>().group = ProductList.GetComponent<ToggleGroup>();
					yield return null;
					if (ProductList.sizeDelta.y > GlobeClass.GetRectSize(ProductScrollRect.GetComponent<RectTransform>()).y)
					{
						ProductScrollRect.GetComponent<ScrollViewGrid>().enabled = true;
					}
				}
				else
				{
					IsBreak = true;
					break;
				}

			}
		}
		if (!ProductScrollRect.GetComponent<ScrollViewGrid>().enabled)
		{
			if (!IsBreak && LoadXilieId == "select")
			{
				ProductScrollRect.GetComponent<ScrollViewGrid>().enabled = true;
			}
		}
		Resources.UnloadUnusedAssets();
	}
	public void Close()
	{
		// Slides the panel right by its own width over 0.3 seconds, snapping to whole pixels, and
		// deactivates it when the tween completes.
		ProductPanel.DOAnchorPosX(ProductPanel.sizeDelta.x, 0.3f, true).OnComplete(() =>
		{
			ProductPanel.gameObject.SetActive(false);
		});

	}
	public void Show()
	{
		if (!ProductPanel.gameObject.activeSelf)
		{
			// If another panel is open, it slides out first, and then ShowPanel is handed over and
			// this panel slides in, so one panel shows at a time.
			if (MainController.Init.ShowPanel != null)
			{
				MainController.Init.ShowPanel.DOAnchorPosX(MainController.Init.ShowPanel.sizeDelta.x, 0.2f, true).OnComplete(() =>
				{
					MainController.Init.ShowPanel.gameObject.SetActive(false);
					MainController.Init.ShowPanel = ProductPanel;
					ProductPanel.gameObject.SetActive(true);
					ProductPanel.DOAnchorPosX(0, 0.3f, true).OnComplete(() =>
					{
						// Builds the first list only while it is still empty, so opening the panel
						// again does not duplicate toggles.
						if (XiLie1List.childCount == 0)
						{
							StartCoroutine(CreatXilie1());
						}
					});
				});
			}
			else
			{
				MainController.Init.ShowPanel = ProductPanel;
				ProductPanel.gameObject.SetActive(true);
				ProductPanel.DOAnchorPosX(0, 0.3f, true).OnComplete(() =>
				{
					if (XiLie1List.childCount == 0)
					{
						StartCoroutine(CreatXilie1());
					}
				});
			}
		}
	}
}
