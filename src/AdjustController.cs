/*
 * Drives an adjustment panel for the product currently selected in MainController. Opening the
 * panel places it beside the product and copies the product's light, plan, size and rotation
 * values into the controls. The button, toggle and slider handlers then write changes back to that
 * product and its lights. LightMB is captured when the panel opens and every handler works on it,
 * so ShowAjustPanel must run before any of them. After each change the matching plus and minus
 * buttons are re-enabled, then disabled at the limits: intensity 0 to 2 in steps of 0.1, range 0
 * to 30 in steps of 1, and size whatever ModeBase.ClempSize accepts in steps of 0.05.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdjustController : MonoBehaviour
{
    // 调整面板的灯光
    private ModeBase LightMB;

    public Toggle OpenLight;
    public Image ProductImage;


    private string LastModeName;

    //设置当前的方案
    public Button NextPlanBtn;
    public Button ProPlanBtn;
    public Text PlanNameText;

    public Button AddIntensityBtn;    //灯光的亮度
    public Button MinuseIntensityBtn;

    public Button AddRangeBtn;    //灯光的范围
    public Button MinuseRangeBtn;

    //产品的大小
    public Button AddSizeBtn;    
    public Button MinuseSizeBtn;
    
	//产品的旋转
    public Slider RotationSlider;

	//判断当前的调整面板是否处于选中状态。
    private bool IsGetProductInformation = false;

    /// <summary>
    /// 打开调整面板
    /// </summary>
    public  void ShowAjustPanel()
    {

        // Captured before the plan check, so the handlers and CloseAdjustPanel work on this
        // product even when the delete prompt is shown instead.
        LightMB = MainController.Init.SelectMode;

        // GetModeInformation reads ModePlans[PlanIndex], which needs a non-empty list, so only a
        // product with at least one plan gets the panel.
        if (LightMB.ModePlans.Count > 0)
        {
            //获得当前选中状态的物体
            if (!gameObject.activeSelf)
            {
                //调整面板的大小范围,用于计算调整面板的位置。
                RectTransform ParentRect = transform.parent.GetComponent<RectTransform>();
                // Only reached while the panel is hidden, so a panel that is already open keeps
                // its place while GetModeInformation refreshes its values.
                RectTransform SelfRect = GetComponent<RectTransform>();
                // First offset: the difference between the parent's and the panel's right edges
                // and between their bottom edges, which lines the panel up with the parent's
                // bottom-right.
                Vector2 values = new Vector2(ParentRect.rect.max.x - SelfRect.rect.max.x, ParentRect.rect.min.y - SelfRect.rect.min.y);
                GetComponent<RectTransform>().anchoredPosition = values;

                // When the product sits at a positive x, the x offset switches to the difference
                // of the left edges, which puts the panel on the opposite side from the product.
                if (LightMB.GetComponent<RectTransform>().anchoredPosition.x > 0)
                {
                    values = new Vector2(ParentRect.rect.min.x - SelfRect.rect.min.x, ParentRect.rect.min.y - SelfRect.rect.min.y);
                }
                GetComponent<RectTransform>().anchoredPosition = values;

                gameObject.SetActive(true);
            }
            GetModeInformation();
        }
        else
        {
            // With no plans the panel is not opened; the user is asked to confirm, and only on Ok
            // is the selected product destroyed and the panel closed.
            UguiMessageBox.Show("提示", "您确定要删除当前产品吗？", UguiMessageButtonStyle.OkAndCanel, btn => {     if (btn == UguiMessageButton.Ok)
                                                                                                                        {
                                                                                                                            Destroy(MainController.Init.SelectMode.gameObject);
                                                                                                                            CloseAdjustPanel();
                                                                                                                        } });
        }
    }
    /// <summary>
    /// 当前调整面板关闭
    /// </summary>
    public  void CloseAdjustPanel()
    {
        // Hides the panel, then writes the product's stored Intensity and Range back onto every
        // light, so the lights again match the values held in the product.
        gameObject.SetActive(false);

		//调整关闭后，重置灯光的发光范围和发光强度。
        if (LightMB != null)
        {
            for (int i = 0; i < LightMB.Lights.Count; i++)
            {
                LightMB.Lights[i].intensity = LightMB.Intensity;
                LightMB.Lights[i].range = LightMB.Range;
                Vector3 LocalPosition = LightMB.Lights[i].transform.localPosition;

                if (LightMB.Lights[i].type == LightType.Point)
                {
                    // Point lights go back along local z to -Range * 10, e.g. Range 3 gives z =
                    // -30, the same placement LightChangeRange uses.
                    LightMB.Lights[i].transform.localPosition = new Vector3(LocalPosition.x, LocalPosition.y, -LightMB.Range * 10);
                }
            }
        }

    }

    /// <summary>
    /// 删除当前产品
    /// </summary>
    public void DeleteProduct()
    {
        // Asks only when a product is selected; the destroy happens inside the Ok callback, so
        // Cancel leaves the product and the panel unchanged.
        if (MainController.Init.SelectMode != null)
        {
            UguiMessageBox.Show("提示", "您确定要删除当前产品吗？", UguiMessageButtonStyle.OkAndCanel, btn => {     if (btn == UguiMessageButton.Ok)
                                                                                                                    {
                                                                                                                        Destroy(MainController.Init.SelectMode.gameObject);
                                                                                                                        CloseAdjustPanel();
                                                                                                                    } });
        }
    }
    /// <summary>
    /// 获得当前选择物体的信息
    /// </summary>
    private void GetModeInformation()
    {
        // Raised while the controls are filled in, so LightChangeState and LightChangeRotation
        // ignore the change events caused by setting OpenLight.isOn and RotationSlider.value here.
        IsGetProductInformation = true;

        // Preview shows the same sprite as the product's own Image component.
        ProductImage.sprite = LightMB.GetComponent<Image>().sprite;

        OpenLight.isOn = LightMB.IsOpenLight;

        ModeBase mb = LightMB;

        //调整面板中的方案部分
        PlanNameText.text = mb.ModePlans[mb.PlanIndex].PlanName;
        // Both plan buttons are enabled first and then disabled at the ends; with a single plan,
        // index 0 is both first and last, so both end up disabled.
        ProPlanBtn.interactable = true;
        NextPlanBtn.interactable = true;

        if (mb.PlanIndex == 0)
        {
            ProPlanBtn.interactable = false;
        }
        if (mb.PlanIndex == mb.ModePlans.Count - 1)
        {
            NextPlanBtn.interactable = false;
        }

        //调整面板中的亮度部分
        AddIntensityBtn.interactable = true;
        MinuseIntensityBtn.interactable = true;
        // Same limits as ChangeLightIntensity: at 0 the minus button is off, at 2 the plus button
        // is off.
        if (mb.Intensity <= 0.0f)
        {
            MinuseIntensityBtn.interactable = false;
        }
        if (mb.Intensity >= 2.0f)
        {
            AddIntensityBtn.interactable = false;
        }

        //调整面板中的范围部分
        AddRangeBtn.interactable = true;
        MinuseRangeBtn.interactable = true;
        if (mb.Range <= 0.0f)
        {
            MinuseRangeBtn.interactable = false;
        }
        if (mb.Range >= 30.0f)
        {
            AddRangeBtn.interactable = false;
        }

        //调整面板中的大小部分
        float size = LightMB.Scale;
        AddSizeBtn.interactable = true;
        MinuseSizeBtn.interactable = true;
        // A size button stays enabled only if ClempSize accepts the size one 0.05 step away, e.g.
        // Scale 1.0 checks 1.05 for plus and 0.95 for minus.
        if (!LightMB.ClempSize(size + 0.05f))
        {
            AddSizeBtn.interactable = false;
        }
        if (!LightMB.ClempSize(size - 0.05f))
        {
            MinuseSizeBtn.interactable = false;
        }

        //调整面板中的旋转角度
        RotationSlider.value = LightMB.GetComponent<RectTransform>().rotation.eulerAngles.z;

        // Cleared only after every control is set, so later user changes reach the product again.
        IsGetProductInformation = false;
    }
    /// <summary>
    /// 调整面板里面更换方案
    /// </summary>
    public  void ChangePlan(Button Btn)
    {
        int planindex = LightMB.PlanIndex;
        // The button's GameObject name picks the direction, "Next" or "Pro"; any other name does
        // nothing.
        switch (Btn.name)
        {
            case "Next":
                {
                    // Keeps the new index within 0 to ModePlans.Count - 1, e.g. with 3 plans Next
                    // at index 2 is ignored.
                    if (planindex + 1 < LightMB.ModePlans.Count)
                    {
                        ChangeModePlan(planindex + 1);
                    }
                    break;
                }

            case "Pro":
                {
                    if (planindex - 1 > -1)
                    {
                        ChangeModePlan(planindex - 1);
                    }
                    break;
                }
        }
    }
    /// <summary>
    /// 更换方案调用的方法
    /// </summary>
    /// <param name="index">方案的索引</param>
    private void ChangeModePlan(int index)
    {
        ModeBase mb = LightMB;
        // A plan whose image byte array is empty falls back to the product's DefaultImage;
        // otherwise the plan's own image bytes become the product sprite.
        if (mb.ModePlans[index].PlanImage.Length == 0)
        {
            if (mb.ModePlans[mb.PlanIndex].PlanImage.Length >= 0)
            {
                mb.GetComponent<Image>().sprite = ImageTool.CreatSprite(mb.DefaultImage, TextureFormat.RGBA32);
            }
        }
        else
        {
            mb.GetComponent<Image>().sprite = ImageTool.CreatSprite(mb.ModePlans[index].PlanImage, TextureFormat.RGBA32);
        }

        // PlanIndex is stored before the button states, the name and CreatLights use it.
        mb.PlanIndex = index;
        if (mb.PlanIndex == 0)
        {
            ProPlanBtn.interactable = false;
            NextPlanBtn.interactable = true;
        }
        else if (mb.PlanIndex == mb.ModePlans.Count - 1)
        {
            ProPlanBtn.interactable = true;
            NextPlanBtn.interactable = false;
        }
        else
        {
            ProPlanBtn.interactable = true;
            NextPlanBtn.interactable = true;
        }
        //重新设置调整面板中的数值
        PlanNameText.text = mb.ModePlans[index].PlanName;
        // Lights are rebuilt for the new plan; the intensity and range buttons below are then
        // computed from the product's values after this call.
        mb.CreatLights();

        //重新设置调整面板中的亮度按钮状态
        OpenLight.isOn = true;
        AddIntensityBtn.interactable = true;
        MinuseIntensityBtn.interactable = true;
        if (mb.Intensity <= 0.0f)
        {
            MinuseIntensityBtn.interactable = false;
        }
        if (mb.Intensity >= 2.0f)
        {
            AddIntensityBtn.interactable = false;
        }

        //重新设置调整面板中的范围按钮状态
        AddRangeBtn.interactable = true;
        MinuseRangeBtn.interactable = true;
        if (mb.Range <= 0.0f)
        {
            MinuseRangeBtn.interactable = false;
        }
        if (mb.Range >= 30.0f)
        {
            AddRangeBtn.interactable = false;
        }

        //重新设置调整面板中的大小
        float size = LightMB.Scale;
        AddSizeBtn.interactable = true;
        MinuseSizeBtn.interactable = true;
        if (!LightMB.ClempSize(size + 0.05f))
        {
            AddSizeBtn.interactable = false;
        }
        if (!LightMB.ClempSize(size - 0.05f))
        {
            MinuseSizeBtn.interactable = false;
        }

    }
    /// <summary>
    /// 改变灯光的亮度
    /// </summary>
    /// <param name="Btn"></param>
    public  void ChangeLightIntensity(Button Btn)
    {
        float Intensity = LightMB.Intensity;

        switch (Btn.name)
        {
            case "Add":
                // Steps of 0.1 within 0 to 2; the 2.1 bound leaves room for float rounding, so 1.9
                // + 0.1 passes as about 2.0 while 2.0 + 0.1 is refused.
                if (Intensity + 0.1f < 2.1f)
                {
                    LightChangeIntensity(Intensity + 0.1f);
                }
                break;
            case "Minus":
                // The -0.1 bound lets 0.1 - 0.1 reach 0 but refuses going below 0.
                if (Intensity - 0.1f > -0.1f)
                {
                    LightChangeIntensity(Intensity - 0.1f);
                }
                break;
        }
    }
    /// <summary>
    /// 根据当前灯光的亮度修改Btn的状态
    /// </summary>
    /// <param name="intensity"></param>
    private void LightChangeIntensity(float intensity)
    {
        // Writes the value to every light and to the product's stored Intensity, which
        // CloseAdjustPanel later reapplies; the buttons are set from the new value.
        if (LightMB == null)
        {
            return;
        }

        AddIntensityBtn.interactable = true;
        MinuseIntensityBtn.interactable = true;

        if (intensity <= 0.0f)
        {
            MinuseIntensityBtn.interactable = false;
        }
        if (intensity >= 2.0f)
        {
            AddIntensityBtn.interactable = false;
        }

        for (int i = 0; i < LightMB.Lights.Count; i++)
        {
            LightMB.Lights[i].intensity = intensity;
        }

        LightMB.Intensity = intensity;


    }
    /// <summary>
    /// 改变灯光的范围
    /// </summary>
    /// <param name="Btn"></param>
    public  void ChangeLightRange(Button Btn)
    {
        float Range = LightMB.Range;

        switch (Btn.name)
        {
            case "Add":
                // Steps of 1 within 0 to 30: 30 + 1 = 31 fails the check and 0 - 1 = -1 fails the
                // minus check.
                if (Range + 1.0f < 31)
                {
                    LightChangeRange(Range + 1.0f);
                }
                break;
            case "Minus":
                if (Range - 1.0f > -1.0f)
                {
                    LightChangeRange(Range - 1.0f);
                }
                break;
        }
    }

    public  void ChangeLightSize(Button Btn)
    {
        // Size changes only when ClempSize accepts the current Scale plus or minus 0.05;
        // ChangeSize itself makes the step.
        float size = LightMB.Scale;
        switch (Btn.name)
        {
            case "Add":
                if (LightMB.ClempSize(size + 0.05f))
                {
                    LightMB.ChangeSize("add");
                }
                break;
            case "Minus":
                if (LightMB.ClempSize(size - 0.05f))
                {
                    LightMB.ChangeSize("minus");
                }
                break;
        }

        //根据当前产品的大小修改Btn图标的状态
        size = LightMB.Scale;
        AddSizeBtn.interactable = true;
        MinuseSizeBtn.interactable = true;
        if (!LightMB.ClempSize(size + 0.05f))
        {
            AddSizeBtn.interactable = false;
        }
        if (!LightMB.ClempSize(size - 0.05f))
        {
            MinuseSizeBtn.interactable = false;
        }
    }
    /// <summary>
    /// 根据当前灯光修改Btn的状态
    /// </summary>
    /// <param name="range"></param>
    private  void LightChangeRange(float range)
    {
        if (LightMB == null)
        {
            return;
        }

        AddRangeBtn.interactable = true;
        MinuseRangeBtn.interactable = true;

        //根据当前灯光的范围修改Btn图标的状态
        if (range <= 0.0f)
        {
            MinuseRangeBtn.interactable = false;
        }
        if (range >= 30.0f)
        {
            AddRangeBtn.interactable = false;
        }

        for (int i = 0; i < LightMB.Lights.Count; i++)
        {
            // Point lights also move along local z to -range * 10, e.g. range 5 puts the light at
            // z = -50; other light types only get the new range.
            LightMB.Lights[i].range = range;

            if (LightMB.Lights[i].type == LightType.Point)
            {
                Vector3 LocalPosition = LightMB.Lights[i].transform.localPosition;
                LightMB.Lights[i].transform.localPosition = new Vector3(LocalPosition.x, LocalPosition.y, -range * 10);
            }
        }

        // Stored on the product so CloseAdjustPanel can restore this range later.
        LightMB.Range = range;
    }
    /// <summary>
    /// 改变产品角度
    /// </summary>
    /// <param name="SliderGO"></param>
    public void LightChangeRotation(Slider SliderGO)
    {
        if (LightMB == null)
        {
            return;
        }

        // Skipped while GetModeInformation sets the slider, so loading a product does not rewrite
        // its rotation from the slider event.
        if (IsGetProductInformation)
        {
            return;
        }
        // Replaces the whole world rotation with a rotation about z only, so any x or y rotation
        // is dropped.
        LightMB.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, SliderGO.value);
    }
    /// <summary>
    /// 切换是否开启灯光
    /// </summary>
    /// <param name="tog"></param>
    public void LightChangeState(Toggle tog)
    {
        // Ignored while the panel loads values, so filling OpenLight.isOn does not toggle the
        // product; SetOpenLight applies the new flag to the product.
        if (IsGetProductInformation || LightMB == null)
        {
            return;
        }

        LightMB.IsOpenLight = tog.isOn;
        LightMB.SetOpenLight();
    }
}
