/*
 * A draggable, zoomable UI image standing for one lamp model, which builds Unity lights from the
 * XML of its selected plan. Start hides the optional Rect frame child, reads the starting scale
 * and, when plans exist, calls CreatLights to parent Spotlight and Pointlight instances to this
 * object. Pointer enter and exit toggle the frame and the IsChangeScale flag that gates Update's
 * pinch and wheel zoom. Dragging moves the object, and a click that did not become a drag raises
 * LongPress. SetLights and SetOpenLight push values to every created light and swap the sprite
 * between DefaultImage and the plan image.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;  
using System.Collections.Generic;
using System.Xml;


/// <summary>
/// 描述：模型基类
/// </summary>
public class ModeBase : MonoBehaviour, IDragHandler, IPointerEnterHandler,
   IPointerExitHandler,IPointerClickHandler,IBeginDragHandler
{
    /// <summary>
    /// Indexed by PlanIndex everywhere. It must not be null, since Start and the light setters read
    /// Count.
    /// </summary>
    public List<LightPlanInformation> ModePlans;
    /// <summary>
    /// 该模型对象产生的光源数据
    /// </summary>
    public List<Light> Lights;

    /// <summary>
    /// 强度
    /// </summary>
    public float Intensity;
    /// <summary>
    /// 照射范围
    /// </summary>
    public float Range;
    /// <summary>
    /// 最小缩放
    /// </summary>
    private float MinZoomScale = 0.2f;
    /// <summary>
    /// 最大缩放
    /// </summary>
    private float MaxZoomScale = 2.0f;
    /// <summary>
    /// Selects which ModePlans entry CreatLights parses and whose image is shown when the light is
    /// on. It must be a valid index whenever ModePlans is non-empty.
    /// </summary>
    public int PlanIndex;
    /// <summary>
    /// Within this class only SetLights changes it. SetOpenLight just applies the stored value.
    /// </summary>
    public bool IsOpenLight = true;
    /// <summary>
    /// Encoded image bytes shown when the light is off. ModeTool fills it from the file's main
    /// image or the png itself.
    /// </summary>
    public byte[] DefaultImage;
    /// <summary>
    /// 对象外框
    /// </summary>
    GameObject RectObject;
    /// <summary>
    /// 当前对象的缩放倍数
    /// </summary>
    public float Scale;
    void Start()
    {
         // The frame child is optional. Without it, the pointer handlers and HideRect skip it.
         if(transform.Find("Rect")!=null)
        {
            RectObject = transform.Find("Rect").gameObject;
            RectObject.SetActive(false);
        }
        // Only x is read. Every zoom path writes Scale back to all three axes, so they are equal
        // after the first step.
        Scale=GetComponent<RectTransform>().localScale.x;
        // With an empty plan list no lights are made, and the model stays a plain image.
        if (ModePlans.Count > 0)
        {
            CreatLights();
        }
    }
    /// <summary>
    /// 由模型文件创建灯光
    /// </summary>
    public void CreatLights()
    {
        // Existing lights are destroyed first, so calling this again after changing PlanIndex
        // replaces the lights instead of adding to them.
        if (Lights == null)
        {
            Lights = new List<Light>();
        }
        if (Lights.Count > 0)
        {
            ClearLight();
        }
        XmlDocument doc = new XmlDocument();
        // The plan XML needs a root named note. Each child becomes one light when its type
        // attribute is Spot or Point, and other types are skipped. A missing attribute throws.
        doc.LoadXml(ModePlans[PlanIndex].PlanDetails);
        XmlNodeList LightList = doc.SelectSingleNode("note").ChildNodes;
        foreach (XmlNode node in LightList)
        {
            if (node.Attributes["type"].Value == "Spot")
            {
                GameObject gobj = (GameObject)GameObject.Instantiate(Resources.Load("Spotlight"));
                gobj.name = node.Attributes["name"].Value;
                // The light is parented before its local values are set, so the XML position,
                // rotation and scale are relative to this model.
                gobj.transform.SetParent(this.transform);
                gobj.transform.localPosition = GlobeClass.StringToVector3(node.Attributes["position"].Value);
                gobj.transform.localEulerAngles = GlobeClass.StringToVector3(node.Attributes["rotation"].Value);
                gobj.transform.localScale = GlobeClass.StringToVector3(node.Attributes["scale"].Value);
                gobj.GetComponent<Light>().color = GlobeClass.StringToColor(node.Attributes["color"].Value);
                gobj.GetComponent<Light>().intensity = float.Parse(node.Attributes["intensity"].Value);
                gobj.GetComponent<Light>().range = float.Parse(node.Attributes["range"].Value);
                gobj.GetComponent<Light>().spotAngle = float.Parse(node.Attributes["spotangle"].Value);
                Lights.Add(gobj.GetComponent<Light>());
                // Intensity and Range mirror the first light created. Later lights do not change
                // them.
                if (Lights.Count == 1)
                {
                    Intensity = gobj.GetComponent<Light>().intensity;
                    Range = gobj.GetComponent<Light>().range;
                }
            }
            else if (node.Attributes["type"].Value == "Point")
            {
                // Same steps as the Spot branch, using the Pointlight prefab and no spot angle.
                GameObject gobj = (GameObject)GameObject.Instantiate(Resources.Load("Pointlight"));
                gobj.name = node.Attributes["name"].Value;
                gobj.transform.SetParent(this.transform);
                gobj.transform.localPosition = GlobeClass.StringToVector3(node.Attributes["position"].Value);
                gobj.transform.localEulerAngles = GlobeClass.StringToVector3(node.Attributes["rotation"].Value);
                gobj.transform.localScale = GlobeClass.StringToVector3(node.Attributes["scale"].Value);
                gobj.GetComponent<Light>().color = GlobeClass.StringToColor(node.Attributes["color"].Value);
                gobj.GetComponent<Light>().intensity = float.Parse(node.Attributes["intensity"].Value);
                gobj.GetComponent<Light>().range = float.Parse(node.Attributes["range"].Value);
                Lights.Add(gobj.GetComponent<Light>());
                if (Lights.Count == 1)
                {
                    Intensity = gobj.GetComponent<Light>().intensity;
                    Range = gobj.GetComponent<Light>().range;
                }
            }
        }
    }
    /// <summary>
    /// 设置光源的强度和范围
    /// </summary>
    /// <param name="intensity">强度</param>
    /// <param name="range">范围</param>
    public void SetLights(float intensity, float range, bool isopen)
    {
        // The arguments overwrite the stored values. Every light then gets the same intensity,
        // range and enabled flag, replacing the per-light values read from the XML.
        Intensity = intensity;
        Range = range;
        IsOpenLight = isopen;
        if (!isopen)
        {
            GetComponent<Image>().sprite = ImageTool.CreatSprite(DefaultImage, TextureFormat.RGBA32);
        }
        else
        {
            // When the light is on, the sprite changes only if a plan exists and its image is
            // non-empty. Otherwise the current sprite stays.
            if (ModePlans.Count > 0 && ModePlans[PlanIndex].PlanImage.Length > 0)
            {
                GetComponent<Image>().sprite = ImageTool.CreatSprite(ModePlans[PlanIndex].PlanImage, TextureFormat.RGBA32);
            }
        }
        for (int i = 0; i < Lights.Count; i++)
        {
            Lights[i].intensity = intensity;
            Lights[i].range = range;
            Lights[i].enabled = isopen;
        }
    }
    /// <summary>
    /// 设置光源的强度、范围,颜色
    /// </summary>
    /// <param name="intensity">强度</param>
    /// <param name="range">范围</param>
    public void SetLights(float intensity, float range, bool isopen, Color color)
    {
        // Same as the three-argument overload, except that it also gives every light the same
        // colour.
        Intensity = intensity;
        Range = range;
        IsOpenLight = isopen;
        if (!isopen)
        {
            GetComponent<Image>().sprite = ImageTool.CreatSprite(DefaultImage, TextureFormat.RGBA32);
        }
        else
        {
            if (ModePlans.Count > 0 && ModePlans[PlanIndex].PlanImage.Length > 0)
            {
                GetComponent<Image>().sprite = ImageTool.CreatSprite(ModePlans[PlanIndex].PlanImage, TextureFormat.RGBA32);
            }
        }
        for (int i = 0; i < Lights.Count; i++)
        {
            Lights[i].intensity = intensity;
            Lights[i].range = range;
            Lights[i].color = color;
            Lights[i].enabled = isopen;
        }
    }
    /// <summary>
    /// 清除光源
    /// </summary>
    private void ClearLight()
    {
        for (int i = 0; i < Lights.Count; i++)
        {
            // Destroy takes effect at the end of the frame, so the old light objects still exist
            // briefly while CreatLights makes the new ones.
            Destroy(Lights[i].gameObject);
        }
        Lights = new List<Light>();
        Resources.UnloadUnusedAssets();
    }

    
    /// <summary>
    /// 长按事件
    /// </summary>
    public event LongPressEventHandler LongPress;

   
    /// <summary>
    /// 代理：长按完成
    /// </summary>
    /// <param name="go">长按对象</param>
    public delegate void LongPressEventHandler(GameObject go);
    /// <summary>
    /// 拖拽事件
    /// </summary>
    /// <param name="eventData"></param>
    public void OnDrag(PointerEventData eventData)
    {
        // Any drag cancels the coroutine named _LongPress. With two or more touches the drag is
        // ignored, so a pinch zoom does not also move the object.
        StopCoroutine("_LongPress");
        if(Input.touchCount>1)
        {
            return;
        }
        Vector3 position;
        // The pointer's screen point is projected onto this rect's plane through the press camera.
        // The object moves only when the projection succeeds.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(this.GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera, out position))
        {
            transform.position = position;
        }
    }
    /// <summary>
    /// 指针进入目标区域
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (RectObject != null)
        {
            RectObject.SetActive(true);
        }
        // Zoom input counts only while the pointer is over the object. OnPointerExit clears the
        // flag again.
        IsChangeScale = true;
    }
    /// <summary>
    /// 指针离开目标区域
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerExit(PointerEventData eventData)
    {
        if (RectObject != null)
        {
            RectObject.SetActive(false);
        }
        IsChangeScale = false;
    }

    /// <summary>
    /// 两触点的旧位置
    /// </summary>
    Vector2 oldPosition1;
    Vector2 oldPosition2;
    /// <summary>
    /// 是否可以更改大小
    /// </summary>
    bool IsChangeScale = false;
    /// <summary>
    /// On touch platforms, a newly begun second touch records both finger positions. While either
    /// finger moves, the new distance is compared with the old one and Scale takes one 0.05 step
    /// per frame. Elsewhere, each frame with scroll-wheel input takes one step.
    /// </summary>
    void Update()
    {
        if(!IsChangeScale)
        {
            return;
        }
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Input.touchCount > 1)
            {
                StopCoroutine("_LongPress");
                if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(1).phase == TouchPhase.Began)
                {
                    oldPosition1 = Input.GetTouch(0).position;
                    oldPosition2 = Input.GetTouch(1).position;
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)//当有触点移动
                {
                    Vector2 tempPosition1 = Input.GetTouch(0).position;
                    Vector2 tempPosition2 = Input.GetTouch(1).position;
                    if (isEnlarge(oldPosition1, oldPosition2, tempPosition1, tempPosition2))
                    {
                        // Stepping and then clamping keeps Scale within 0.2 to 2.0. For example,
                        // 0.22 minus 0.05 gives 0.17, which clamps to 0.2.
                        if (Scale> MinZoomScale)
                        {
                            Scale =Scale- 0.05f;
                            Scale = Mathf.Clamp(Scale, MinZoomScale, MaxZoomScale);
                            GetComponent<RectTransform>().localScale = new Vector3(Scale, Scale, Scale);

                        }

                    }
                    else
                    {
                        if (Scale < MaxZoomScale)
                        {
                            Scale = Scale+0.05f;
                            Scale = Mathf.Clamp(Scale, MinZoomScale, MaxZoomScale);
                            GetComponent<RectTransform>().localScale = new Vector3(Scale, Scale, Scale);

                        }
                    }
                    // The new positions become the baseline, so each frame compares against the
                    // previous frame rather than the pinch start.
                    oldPosition1 = tempPosition1;
                    oldPosition2 = tempPosition2;

                }
            }

        }
        else
        {
            // Wheel down shrinks and wheel up grows. Only the sign of the axis matters, not its
            // size.
            if (Input.GetAxis("Mouse ScrollWheel") < 0)
            {
                if (Scale > MinZoomScale)
                {
                    Scale = Scale - 0.05f;
                    Scale = Mathf.Clamp(Scale, MinZoomScale, MaxZoomScale);
                    GetComponent<RectTransform>().localScale = new Vector3(Scale, Scale, Scale);

                }

            }
            else if (Input.GetAxis("Mouse ScrollWheel") > 0)
            {
                if (Scale < MaxZoomScale)
                {
                    Scale = Scale + 0.05f;
                    Scale = Mathf.Clamp(Scale, MinZoomScale, MaxZoomScale);
                    GetComponent<RectTransform>().localScale = new Vector3(Scale, Scale, Scale);

                }

            }
        }
    }
    /// <summary>
    /// 通过按钮改变物体的缩放
    /// </summary>
    /// <param name="Operation">要执行的操作</param>
    public void ChangeSize(string Operation)
    {
        // Only add and minus do anything. Any other string leaves the scale unchanged.
        switch (Operation)
        {
            case "add":
                if (Scale < MaxZoomScale)
                {
                    Scale=Scale+0.05f;
                    Scale = Mathf.Clamp(Scale, MinZoomScale, MaxZoomScale);
                    GetComponent<RectTransform>().localScale = new Vector3(Scale, Scale, Scale);
                }
                break;
            case "minus":
                if (Scale > MinZoomScale)
                {
                    Scale = Scale - 0.05f;
                    Scale = Mathf.Clamp(Scale, MinZoomScale, MaxZoomScale);
                    GetComponent<RectTransform>().localScale = new Vector3(Scale, Scale, Scale);

                }
                break;
        }
    }
    //通过比对两个点的距离关系，确定到底是放大还是缩小  
    private bool isEnlarge(Vector2 old1, Vector2 old2, Vector2 new1, Vector2 new2)
    {
        // Returns true when the fingers moved closer or kept their distance, and false when they
        // moved apart. For example, 100 px then 80 px gives true, which Update turns into a shrink
        // step.
        float Old = Mathf.Sqrt((old1.x - old2.x) * (old1.x - old2.x) + (old1.y - old2.y) * (old1.y - old2.y));
        float New = Mathf.Sqrt((new1.x - new2.x) * (new1.x - new2.x) + (new1.y - new2.y) * (new1.y - new2.y));
        if (Old < New)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// 开关灯
    /// </summary>
    public void SetOpenLight()
    {
        // Applies the stored IsOpenLight to the sprite and to each light's enabled flag, leaving
        // intensity, range and colour untouched.
        if (!IsOpenLight)
        {
            GetComponent<Image>().sprite = ImageTool.CreatSprite(DefaultImage, TextureFormat.RGBA32);
        }
        else
        {
            if (ModePlans.Count > 0 && ModePlans[PlanIndex].PlanImage.Length > 0)
            {
                GetComponent<Image>().sprite = ImageTool.CreatSprite(ModePlans[PlanIndex].PlanImage, TextureFormat.RGBA32);
            }
        }
        for (int i = 0; i < Lights.Count; i++)
        {
            Lights[i].enabled = IsOpenLight;
        }
    }
    /// <summary>
    /// 鼠标左键单击事件
    /// </summary>
    /// <param name="eventData"></param>
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        // OnBeginDrag clears eligibleForClick, so a press that turned into a drag raises no
        // LongPress.
        if (LongPress != null)
        {
            LongPress(this.gameObject);
        }
    }
    /// <summary>
    /// 鼠标左键按下开始拖动触发
    /// </summary>
    /// <param name="eventData"></param>
    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        eventData.eligibleForClick = false;
    }
	/// <summary>
	/// 去除Rect
	/// </summary>
	public void HideRect()
	{
		if (RectObject != null)
		{
			RectObject.SetActive(false);
		}
	}

    /// <summary>
    /// 限制最大》最小
    /// </summary>
    /// <param name="size"></param>
    /// <returns></returns>
    public bool ClempSize(float size)
    {

        // Both ends are inclusive, so 0.2 and 2.0 return true. It only checks the value and never
        // changes Scale.
        if (size <= MaxZoomScale && size >= MinZoomScale)
        {
            return true;
        }
        else
            return false;
    }
}
