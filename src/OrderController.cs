/*
 * Drives the order screen. SetOrderInformation plays a scale pulse, stores the plan folder and
 * starts a coroutine that loads the plan's scene image and ProgramList.xml, builds one product row
 * per distinct known product id, and totals the order. Each row's OrderProduct raises PriceChange,
 * which is wired to CalculateTotal, so price and quantity edits keep Total and OrderTotal current.
 * Customer details come from manual entry, optionally uploaded, or from a customer picker. Sumbit
 * checks that details are confirmed and rows exist, then posts rows, plan files and customer
 * fields to GlobeClass.NetworkApi, and CloseOrderWindows resets everything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Xml;
using DG.Tweening;
public class OrderController : MonoBehaviour
{
    /// <summary>
    /// Holds the first instance that wakes, so other scripts can reach this controller.
    /// </summary>
    public static OrderController Init;
    /// <summary> UI界面 </summary>
    public RectTransform UIWindows;
    /// <summary> 订单界面 </summary>
    public RectTransform OrderWindows;
    /// <summary> 设计工具界面 </summary>
    public RectTransform OrderUI;
    /// <summary> 方案清单初始脚本 </summary>
    public ProgramListController ProgramListInit;

    /// <summary> 场景图片 </summary>
    private Image SceneImage;
    /// <summary> 产品列表 </summary>
    private RectTransform ProductList;
    /// <summary> 产品列表滚动ScrollRect </summary>
    private ScrollRect ProductScrollRect;
    /// <summary> 删除产品开关 </summary>
    private Toggle DeleteProductSwitch;
    /// <summary> 其他费用 </summary>
    private InputField OtherExpenses;
    /// <summary> 合计 </summary>
    private Text Total;

    /// <summary> 客户名称 </summary>
    private InputField NameInput;
    /// <summary> 客户电话 </summary>
    private InputField PhoneInput;
    /// <summary> 客户地址 </summary>
    private InputField AddressInput;
    /// <summary> 备注 </summary>
    private InputField NoteInput;
    /// <summary> 完整地址 </summary>
    private Text AddressText;
    /// <summary> 地址编辑 </summary>
    private GameObject AddressEdit;
    /// <summary> 地址信息 </summary>
    private GameObject AddressInformation;

    /// <summary>
    /// Folder holding SceneImage.jpg and ProgramList.xml. It stays empty until the
    /// SetOrderInformation animation finishes, and ShowSceneImage, ShowProgramList, SaveToPicture
    /// and the submit upload all read it.
    /// </summary>
    private string PlanPath = string.Empty;

    /// <summary> 方案编号 </summary>
    private string SceneNumber = string.Empty;

    /// <summary> 客户姓名 </summary>
    public string CustomerName;
    /// <summary> 客户电话 </summary>
    public string CustomerPhone;
    /// <summary> 客户地址 </summary>
    public string CustomerAddress;
    /// <summary> 配送方式 </summary>
    public string Way = "0";
    /// <summary> 订单合计 </summary>
    public float OrderTotal = 0;

    void Awake()
    {
        // Later instances leave Init pointing at the first one.
        if (Init == null)
        {
            Init = this;
        }
    }

    /// <summary>
    /// Caches the controls under OrderWindows by hierarchy path. Every other method uses these
    /// fields, so they work only after Start has run and only while the child names match these
    /// paths.
    /// </summary>
    void Start()
    {
        SceneImage = OrderWindows.FindChild("Product/SceneImage").GetComponent<Image>();
        ProductList = OrderWindows.FindChild("Product/ProductPanel/Viewport/List").GetComponent<RectTransform>();
        ProductScrollRect = OrderWindows.FindChild("Product/ProductPanel").GetComponent<ScrollRect>();
        DeleteProductSwitch = OrderWindows.FindChild("Product/ProductEditor/DeleteProductBtn").GetComponent<Toggle>();
        OtherExpenses = OrderWindows.FindChild("Other/Expenses/ExpensesInputField").GetComponent<InputField>();
        Total = OrderWindows.FindChild("Other/Total/TotalText").GetComponent<Text>();

        NameInput = OrderWindows.FindChild("Other/Address/AddressEditor/NameInputField").GetComponent<InputField>();
        PhoneInput = OrderWindows.FindChild("Other/Address/AddressEditor/PhoneInputField").GetComponent<InputField>();
        AddressInput = OrderWindows.FindChild("Other/Address/AddressEditor/AddressInputField").GetComponent<InputField>();
        NoteInput = OrderWindows.FindChild("Other/NoteInputField").GetComponent<InputField>();
        AddressText = OrderWindows.FindChild("Other/Address/AddressInformation/AddressText").GetComponent<Text>();
        AddressEdit = OrderWindows.FindChild("Other/Address/AddressEditor").gameObject;
        AddressInformation = OrderWindows.FindChild("Other/Address/AddressInformation").gameObject;
    }

    /// <summary>
    /// 关闭订单界面
    /// </summary>
    public void CloseOrderWindows()
    {
        // Returns the window to its empty state so the next SetOrderInformation starts clean.
        // OtherExpenses goes back to "0" because CalculateTotal parses it as a number.
        SceneImage.sprite = null;
        ClearList(ProductList);
        DeleteProductSwitch.isOn = false;
        OtherExpenses.text = "0";
        Total.text = string.Empty;

        NameInput.text = string.Empty;
        PhoneInput.text = string.Empty;
        AddressInput.text = string.Empty;
        NoteInput.text = string.Empty;

        CustomerName = CustomerPhone = CustomerAddress = string.Empty;

        OrderTotal = 0;

        // Switches back to the address editor. Sumbit then refuses to send until customer details
        // are confirmed again.
        EditAddress();

        OrderWindows.gameObject.SetActive(false);
        OrderUI.gameObject.SetActive(false);
        UIWindows.gameObject.SetActive(true);
    }

    /// <summary>
    /// 清除副本
    /// </summary>
    /// <param name="List"></param>
    private void ClearList(RectTransform List)
    {
        // Destroy only takes effect at the end of the frame, so the children keep their indices
        // while this loop runs.
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        // DetachChildren drops childCount to zero at once. Code running later in the same frame,
        // such as CalculateTotal or the row builders, then ignores rows that are waiting to be
        // destroyed.
        List.DetachChildren();
        // Frees textures and sprites that the destroyed rows no longer reference.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 其他费用编辑结束
    /// </summary>
    public void OtherExpensesEndEdit()
    {
        // An empty field becomes "0" so that float.Parse in CalculateTotal has a number to read.
        if (OtherExpenses.text == string.Empty)
        {
            OtherExpenses.text = "0";
        }
        CalculateTotal();
    }

    /// <summary>
    /// 其他费用编辑中
    /// </summary>
    public void OtherExpensesEdit()
    {
        // Keeps at most two digits after the point. In "12.345" the point is at index 2, which is
        // below 5 - 2, so the text is cut to Substring(0, 5), giving "12.34".
        if (OtherExpenses.text.Contains(".") && OtherExpenses.text.IndexOf(".") < OtherExpenses.text.Length - 2)
        {
            OtherExpenses.text = OtherExpenses.text.Substring(0, OtherExpenses.text.IndexOf(".") + 3);
        }
        // Drops one leading zero unless it starts a decimal, so "05" becomes "5" while "0.5"
        // stays.
        if (OtherExpenses.text.Length > 1&&OtherExpenses.text.Substring(0, 1)=="0"&&OtherExpenses.text.Substring(1, 1)!=".")
        {
            OtherExpenses.text = OtherExpenses.text.Remove(0,1);
        }
    }

    /// <summary>
    /// 显示产品展示窗口
    /// </summary>
    /// <param name="Btn"></param>
    void ShowProduct(Button Btn)
    {
        // Rows are named after their product id, and the clicked button sits directly under its
        // row, so the parent's name is the dictionary key.
        string name = Btn.transform.parent.name;
        if (GlobeClass.ProductDictionary.ContainsKey(name))
        {
            ProductData data = GlobeClass.ProductDictionary[name];

            string productID = data.Name;
            string productSize = data.Size;

            string descTxt = string.Empty;

            // Each part of the caption is added only when its value is non-empty.
            if (!string.IsNullOrEmpty(productID))
            {
                descTxt = "产品编号：" + productID + "        ";
            }
            if (!string.IsNullOrEmpty(productSize))
            {
                descTxt = descTxt + "产品尺寸：" + productSize;
            }
            string bigImgPath = "file://" + GlobeClass.EscapeURL(data.BigImage);
            uguiShowProduct.Show(bigImgPath, descTxt);
        }
    }

    /// <summary>
    /// 显示场景图片
    /// </summary>
    public void ShowSceneImage()
    {
        string ImgPath = "file://" + GlobeClass.EscapeURL(PlanPath + "/SceneImage.jpg");
        uguiShowProduct.Show(ImgPath, "场景编号：" + MainController.SceneId);
    }

    /// <summary>
    /// 设置订单信息
    /// </summary>
    /// <param name="_PlanName"> 方案名称 </param>
    /// <param name="_SceneNumber"> 场景编号 </param>
    /// <param name="_PlanPath"> 方案地址 </param>
    public void SetOrderInformation(string _PlanName, string _SceneNumber, string _PlanPath)
    {
        // Scales up to 1.1 over 0.3 s, then back to 1 over 0.1 s. Only then are PlanPath and
        // SceneNumber stored and the order loaded, so anything reading PlanPath sees the new plan
        // only after the animation ends.
        OrderWindows.transform.DOScale(new Vector3(1.1f,1.1f,1.1f), 0.3f).OnComplete(() => {
             OrderWindows.transform.DOScale(Vector3.one, 0.1f).OnComplete(() => {
                 PlanPath = _PlanPath;
                 SceneNumber = _SceneNumber;
                 StartCoroutine(CreatOrder(_PlanName, _PlanPath));
             });
        });
    }

    /// <summary>
    /// 创建订单
    /// </summary>
    /// <param name="planName"></param>
    /// <param name="planPath"></param>
    /// <returns></returns>
    IEnumerator CreatOrder(string planName, string planPath)
    {
        // Yielding one frame lets the waiting box draw before the loads begin.
        UguiWaitingBox.Show("信息采集中...");
        yield return null;

        #region 读取场景图片
        WWW LoadTexture = new WWW("file://" + GlobeClass.EscapeURL(planPath + "/SceneImage.jpg"));
        yield return LoadTexture;
        if (string.IsNullOrEmpty(LoadTexture.error))
        {
            // Fits the scene image to a width of 200 while keeping its aspect ratio. An 800×600
            // texture gives 600 * 200 / 800 = 150 for the height. If this load fails, the sprite
            // is left unchanged and loading continues.
            int height = Mathf.FloorToInt(LoadTexture.texture.height * 200 / (float)LoadTexture.texture.width);
            SceneImage.sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 200, height);
        }
        #endregion

        // Removes the rows of any earlier plan before new ones are added.
        ClearList(ProductList);

        #region 读取方案清单
        string xmlpath = planPath + "/ProgramList.xml";
        WWW LoadXml = new WWW("file://" + GlobeClass.EscapeURL(xmlpath));
        yield return LoadXml;
        if (string.IsNullOrEmpty(LoadXml.error))
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(LoadXml.text);
            // Expects a root element named note whose children include product elements; other
            // child elements are ignored.
            XmlNodeList nodes = xmldoc.SelectSingleNode("note").ChildNodes;

            Hashtable Products = new Hashtable();
            foreach (XmlNode node in nodes)
            {
                if (node.Name == "product")
                {
                    // The product id is the text before the first '*' in the name attribute, so
                    // "A01*2" gives "A01". Ids already seen are skipped, so a product listed
                    // several times yields one row.
                    string ProductId = node.Attributes["name"].Value.Split('*')[0];
                    if (!Products.Contains(ProductId))
                    {
                        Products.Add(ProductId, null);

                        // Ids missing from GlobeClass.ProductDictionary are still recorded as seen
                        // but get no row.
                        if (GlobeClass.ProductDictionary.ContainsKey(ProductId))
                        {
                            ProductData data = GlobeClass.ProductDictionary[ProductId];
                            GameObject go = Instantiate(Resources.Load("Order/OrderProductBase")) as GameObject;
                            go.name = ProductId;
                            go.transform.SetParent(ProductList, false);
                            go.transform.FindChild("ProductText").GetComponent<Text>().text = "编号：" + data.Name + "\n尺寸：" + data.Size;

                            LoadTexture = new WWW("file://" + GlobeClass.EscapeURL(data.Image));
                            // Each thumbnail is awaited in turn, so rows appear one by one. A
                            // failed load leaves the row without a picture.
                            yield return LoadTexture;
                            if (string.IsNullOrEmpty(LoadTexture.error))
                            {
                                go.transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 60, 60);
                            }

                            // Wires the row to this controller. Price and quantity edits recompute
                            // the total, tapping the picture opens the large view, and the delete
                            // button asks before removing the row.
                            go.GetComponent<OrderProduct>().PriceChange += new OrderProduct.PriceChangeEventHandler(CalculateTotal);
                            go.transform.FindChild("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(ShowProduct);
                            go.transform.FindChild("DeletePanel/DeleteBtn").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(DeleteProduct);
                        }
                    }
                }
            }
            // Totals the newly built rows. The order UI is shown only after every row has loaded.
            CalculateTotal();

            UguiWaitingBox.Close();
            OrderUI.gameObject.SetActive(true);
            OrderWindows.gameObject.SetActive(true);
        }
        else
        {
            // If the list cannot be read, no order window opens, and dismissing the message
            // returns to the main UI.
            UguiWaitingBox.Close();
            UguiMessageBox.Show("提示", LoadXml.error, UguiMessageButtonStyle.Ok, (UguiMessageButton MessageButton) =>
            {
                UIWindows.gameObject.SetActive(true);
            });
        }
        #endregion
    }

    /// <summary>
    /// 计算总价
    /// </summary>
    public void CalculateTotal()
    {
        // Adds price × quantity for each row, then the other expenses. Rows at 10.5 × 3 and 4 × 1
        // with expenses "5" give 31.5 + 4 + 5 = 40.5. Rows are read from ProductList, so detached
        // rows drop out of the sum.
        float total = 0;
        for (int i = 0; i < ProductList.childCount; i++)
        {
            float price = ProductList.GetChild(i).GetComponent<OrderProduct>().Price;
            int sum = ProductList.GetChild(i).GetComponent<OrderProduct>().Sum;
            total = total + price * sum;
        }

        total = total + float.Parse(OtherExpenses.text);

        Total.text = total.ToString();
        OrderTotal = total;
    }

    /// <summary>
    /// 修改配送方式
    /// </summary>
    /// <param name="Tog"></param>
    public void ChangeWay(Toggle Tog)
    {
        // A toggle that is switched on is made non-interactable, so tapping it again cannot leave
        // no delivery way selected. It becomes interactable again once something else turns it
        // off.
        if (Tog.isOn)
        {
            Tog.interactable = false;
            Way = Tog.name;
        }
        else
        {
            Tog.interactable = true;
        }
    }
    /// <summary>
    /// 切换删除商品状态
    /// </summary>
    /// <param name="Tog"></param>
    public void SwitchDeleteProduct(Toggle Tog)
    {
        // When on, the background is solid green and the content colour white. When off, the
        // background fades to transparent and the content turns black.
        if (Tog.isOn)
        {
            ColorBlock cb = Tog.colors;
            cb.normalColor = new Color(88 / 255.00f, 166 / 255.00f, 10 / 255.00f, 1);
            Tog.colors = cb;

            Tog.GetComponent<ColorAnim>().NormalColor = Color.white;
        }
        else
        {
            ColorBlock cb = Tog.colors;
            cb.normalColor = new Color(88 / 255.00f, 166 / 255.00f, 10 / 255.00f, 0);
            Tog.colors = cb;

            Tog.GetComponent<ColorAnim>().NormalColor = Color.black;
        }

        // Shows or hides the delete panel of every row to match the toggle.
        for (int i = 0; i < ProductList.childCount; i++)
        {
            ProductList.GetChild(i).FindChild("DeletePanel").gameObject.SetActive(Tog.isOn);
        }
    }

    /// <summary>
    /// 删除商品
    /// </summary>
    /// <param name="Btn"></param>
    void DeleteProduct(Button Btn)
    {
        UguiMessageBox.Show("提示", "您确定要从列表中删除该产品吗？", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton Ubtn) =>
        {
            if (Ubtn == UguiMessageButton.Ok)
            {
                // The button sits two levels inside its row. Detaching the row first removes it
                // from ProductList at once, so the CalculateTotal call just after leaves it out
                // even though Destroy waits until the end of the frame.
                Btn.transform.parent.parent.parent = null;
                Destroy(Btn.transform.parent.parent.gameObject);
                CalculateTotal();
            }
        });
    }

    /// <summary>
    /// 添加客户
    /// </summary>
    public void AddCustomer()
    {
        // Name, phone and address must all be non-empty. They are checked in that order, and each
        // has its own prompt.
        if (NameInput.text != string.Empty)
        {
            if (PhoneInput.text != string.Empty)
            {
                if (AddressInput.text != string.Empty)
                {
                    UguiMessageBox.Show("提示", "是否将信息添加到客户列表？", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton Ubtn) =>
                    {
                        // The entered details are applied and the read-only summary is shown
                        // whichever button is pressed. Only Ok also uploads them to the customer
                        // list.
                        CustomerName = NameInput.text;
                        CustomerPhone = PhoneInput.text;
                        CustomerAddress = AddressInput.text;
                        AddressText.text = "姓名：" + NameInput.text + "    联系电话：" + PhoneInput.text + "\n地址：" + AddressInput.text;
                        AddressEdit.SetActive(false);
                        AddressInformation.SetActive(true);
                        if (Ubtn == UguiMessageButton.Ok)
                        {
                            StartCoroutine(AddCustomer(CustomerName, CustomerPhone, CustomerAddress));
                        }
                    });
                }
                else
                {
                    UguiMessageBox.Show("提示", "请输入地址");
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "请输入联系电话");
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "请输入姓名");
        }
    }

    /// <summary>
    /// 上传客户信息
    /// </summary>
    /// <param name="cName"> 客户姓名 </param>
    /// <param name="cPhone"> 客户电话 </param>
    /// <param name="cAddress"> 客户地址 </param>
    /// <returns></returns>
    IEnumerator AddCustomer(string cName, string cPhone, string cAddress)
    {
        UguiWaitingBox.Show("添加客户中...");
        yield return null;
        // Posts the customer with action "addcustomer" and the user name. The reply is split on
        // '*': "1" means added, "-1" carries a message in its second part, and anything else shows
        // a generic failure.
        WWWForm message = new WWWForm();
        message.AddField("a", "addcustomer");
        message.AddField("username", UserDataHelper.User_Name);
        message.AddField("customername", cName);
        message.AddField("customerphone", cPhone);
        message.AddField("customeraddress", cAddress);
        WWW NetworkObject = new WWW(GlobeClass.NetworkApi, message);

        yield return NetworkObject;
        UguiWaitingBox.Close();
        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            string[] results = NetworkObject.text.Split('*');
            switch (results[0])
            {
                case "1":
                    UguiMessageBox.Show("提示", "客户添加成功");
                    break;
                case "-1":
                    UguiMessageBox.Show("提示", results[1]);
                    break;
                default:
                    UguiMessageBox.Show("提示", "系统故障，请重试");
                    break;
            }
        }
        else
        {
            // A transport error offers a retry, which restarts this coroutine with the same
            // values.
            UguiMessageBox.Show("提示", "添加失败，是否重试？", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton Ubtn) =>
            {
                if (Ubtn == UguiMessageButton.Ok)
                {
                    StartCoroutine(AddCustomer(cName,cPhone,cAddress));
                }
            });
        }
    }

    /// <summary>
    /// 编辑客户地址
    /// </summary>
    public void EditAddress()
    {
        // Clears the confirmed details and shows the editor. Sumbit requires AddressInformation to
        // be visible, so no order can be sent until details are confirmed again.
        CustomerName = string.Empty;
        CustomerPhone = string.Empty;
        CustomerAddress = string.Empty;

        AddressInformation.SetActive(false);
        AddressEdit.SetActive(true);
    }

    /// <summary>
    /// 选择客户
    /// </summary>
    public void SelectCustomer()
    {
        // The picker returns name, phone and address in that order.
        CustomerViewer.Show(delegate(string[] Results)
        {
            SetAddress(Results[0],Results[1],Results[2]);
        });
    }

    /// <summary>
    /// 设置客户地址
    /// </summary>
    /// <param name="cName"> 客户姓名 </param>
    /// <param name="cPhone"> 客户电话 </param>
    /// <param name="cAddress"> 客户地址 </param>
    public void SetAddress(string cName,string cPhone,string cAddress)
    {
        // Confirms the details without uploading them. Showing the summary is what lets Sumbit
        // proceed.
        CustomerName = cName;
        CustomerPhone = cPhone;
        CustomerAddress = cAddress;
        AddressText.text = "姓名：" + cName + "    联系电话：" + cPhone + "\n地址：" + cAddress;
        AddressEdit.SetActive(false);
        AddressInformation.SetActive(true);
    }

    /// <summary>
    /// 提交订单
    /// </summary>
    public void Sumbit()
    {
        // Submission needs confirmed customer details and at least one row. A zero total also
        // needs an explicit Ok.
        if (AddressInformation.activeSelf)
        {
            if (ProductList.childCount != 0)
            {
                if (OrderTotal==0)
                {
                    UguiMessageBox.Show("提示", "该订单合计为‘0’，确定要提交吗？", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton Ubtn) =>
                    {
                        if (Ubtn == UguiMessageButton.Ok)
                        {
                            SumbitNetWork();
                        }
                    });
                }
                else
                {
                    SumbitNetWork();
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "请至少选择一个产品");
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "请确定收货信息");
        }
    }

    /// <summary>
    /// 订单提交
    /// </summary>
    void SumbitNetWork()
    {
        // Encodes rows as "id*price*qty*note" joined by "$", for example
        // "A01*10.5*3*$B02*4*1*gift". OrderProduct.NoteEndEdit strips '*' from notes so that a
        // note cannot add extra fields.
        string ProductsInformation = string.Empty;
        for (int i = 0; i < ProductList.childCount; i++)
        {
            OrderProduct OP = ProductList.GetChild(i).GetComponent<OrderProduct>();
            string UnitPrice = OP.Price.ToString();
            string Sum = OP.Sum.ToString();
            string Note = OP.Note;
            string ProductId = ProductList.GetChild(i).name;
            ProductsInformation = ProductsInformation + ProductId + "*" + UnitPrice + "*" + Sum + "*" + Note;
            if (i != ProductList.childCount - 1)
            {
                ProductsInformation += "$";
            }
        }
        // Reads the scene image and ProgramList.xml straight from the plan folder and sends them
        // as binary fields.
        byte[] byteImage = File.ReadAllBytes(PlanPath + "/SceneImage.jpg");
        byte[] byteXML = File.ReadAllBytes(PlanPath + "/ProgramList.xml");
        WWWForm message = new WWWForm();
        message.AddField("a", "orderadd");
        message.AddBinaryData("post", byteImage);
        message.AddBinaryData("paving", byteXML, "ProgramList.xml");
        message.AddField("pro", ProductsInformation);
        message.AddField("shipping", Way);
        message.AddField("other", OtherExpenses.text);
        message.AddField("remaks", NoteInput.text);
        message.AddField("sname", CustomerName);
        message.AddField("saddress", CustomerAddress);
        message.AddField("stel", CustomerPhone);
        message.AddField("total", OrderTotal.ToString());
        message.AddField("username", UserDataHelper.User_Name);

        WWW NetworkObject = new WWW(GlobeClass.NetworkApi, message);
        // The request is handed to the waiting box, and the callback receives it as WWWResult.
        UguiWaitingBox.Show("提交订单中...", NetworkObject, (WWW WWWResult) =>
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                // A reply of "1*number" reports success with the order number and closes the
                // window after Ok. "-1*message" shows the server's text, and anything else shows a
                // generic failure.
                string[] results = WWWResult.text.Split('*');
                switch (results[0])
                {
                    case "1":
                        UguiMessageBox.Show("提示", "订单提交成功。\n订单编号是：" + results[1], UguiMessageButtonStyle.Ok, (UguiMessageButton Ubtn) =>
                        {
                            CloseOrderWindows();
                        });
                        break;
                    case "-1":
                        UguiMessageBox.Show("提示", results[1]);
                        break;
                    default:
                        UguiMessageBox.Show("提示", "系统故障，请重试");
                        break;
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "网络连接错误，请重试");
            }
        });
    }

    /// <summary>
    /// 显示添加产品窗口
    /// </summary>
    public void ShowAddProduct()
    {
        // Collects the ids of the rows already listed (their names) and passes them to
        // ProductViewer. The ids it returns are built into rows by CreatProduct.
        Hashtable NowProduct = new Hashtable();
        for (int i = 0; i < ProductList.childCount; i++)
        {
            NowProduct.Add(ProductList.GetChild(i).name, null);
        }
        ProductViewer.Show(NowProduct, (ArrayList Items) =>
        {
            StartCoroutine(CreatProduct(Items));
        });
    }

    /// <summary>
    /// 添加商品
    /// </summary>
    /// <param name="SelectProducts"></param>
    /// <returns></returns>
    IEnumerator CreatProduct(ArrayList SelectProducts)
    {
        // Builds and wires each row the same way CreatOrder does. Ids unknown to
        // GlobeClass.ProductDictionary are skipped.
        UguiWaitingBox.Show("添加中...");
        yield return null;
        WWW LoadTexture=null;
        for (int i = 0; i < SelectProducts.Count; i++)
        {
            string ProductId = SelectProducts[i].ToString();
            if (GlobeClass.ProductDictionary.ContainsKey(ProductId))
            {
                ProductData data = GlobeClass.ProductDictionary[ProductId];
                GameObject go = Instantiate(Resources.Load("Order/OrderProductBase")) as GameObject;
                go.name = ProductId;
                go.transform.SetParent(ProductList, false);
                go.transform.FindChild("ProductText").GetComponent<Text>().text = "编号：" + data.Name + "\n尺寸：" + data.Size;

                LoadTexture = new WWW("file://" + GlobeClass.EscapeURL(data.Image));
                yield return LoadTexture;
                if (string.IsNullOrEmpty(LoadTexture.error))
                {
                     go.transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 60, 60);
                }

                go.GetComponent<OrderProduct>().PriceChange += new OrderProduct.PriceChangeEventHandler(CalculateTotal);
                go.transform.FindChild("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(ShowProduct);
                go.transform.FindChild("DeletePanel/DeleteBtn").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(DeleteProduct);
            }
        }
        
        UguiWaitingBox.Close();
        // Setting the position to 0 scrolls to the bottom, where the new rows were appended.
        ProductScrollRect.verticalNormalizedPosition = 0;
    }

    /// <summary>
    /// 显示方案清单
    /// </summary>
    public void ShowProgramList()
    {
        ProgramListInit.LoadProgramList(PlanPath);
    }

    /// <summary>
    /// 将效果图保存至本地相册
    /// </summary>
    public void SaveToPicture()
    {
        // The picker component is added only for this call and destroyed afterwards.
        var pImagePicker = gameObject.AddComponent<ElicitIce.ImagePicker>();

        // The album name is the last path segment plus "SceneImage", so a PlanPath ending in
        // "/P12" gives "P12SceneImage".
        string name = PlanPath.Split('/')[PlanPath.Split('/').Length - 1] + "SceneImage";

        if (pImagePicker.SaveImage(PlanPath + "/SceneImage.jpg", name))
        {
            UguiMessageBox.Show("提醒", "您的方案效果图已经保存到相册");
        }
        else
        {
            UguiMessageBox.Show("提示", "保存失败，请重试");
        }

        Destroy(pImagePicker);
    }
}
