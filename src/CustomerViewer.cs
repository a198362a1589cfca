/*
 * Shows a customer picker. Start asks the server for the current user's customers, and each node
 * under "note" becomes a list item. Clicking an item closes the picker and passes {name, phone,
 * address} to the callback that Show stored. Any network or parse failure shows a message and
 * closes the picker.
 */
using System.Collections;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 选择客户：从服务器读取用户的客户，选中后返回{姓名, 电话, 地址}
/// </summary>
public class CustomerViewer : MonoBehaviour
{
    public RectTransform List;
    private UnityAction<string[]> CallBack;

    public static void Show(UnityAction<string[]> _CallBack)
    {
        GameObject Obj = Instantiate(Resources.Load("CustomerViewer")) as GameObject;
        Obj.name = "CustomerViewer";
        Obj.GetComponent<CustomerViewer>().CallBack = _CallBack;
    }

    void Start()
    {
        StartCoroutine(IGetCustomer());
    }

    IEnumerator IGetCustomer()
    {
        WWWForm Form = new WWWForm();
        Form.AddField("a", "customerlist");
        Form.AddField("username", UserDataHelper.User_Name);
        WWW NetworkObject = new WWW(GlobeClass.NetworkApi, Form);
        yield return NetworkObject;
        try
        {
            XmlDocument XD = new XmlDocument();
            XD.LoadXml(NetworkObject.text);
            // Every child of "note" must have name, phone and address attributes; a missing one
            // throws and ends in the catch.
            foreach (XmlNode Node in XD.SelectSingleNode("note").ChildNodes)
            {
                // The array is declared inside the loop, so each click handler returns its own
                // customer.
                string[] Customer = { Node.Attributes["name"].Value, Node.Attributes["phone"].Value, Node.Attributes["address"].Value };
                // Each item is keyed by phone number and labelled with name and phone on one line
                // and the address on the next.
                SceneViewer.CreatItem(List, Customer[1], null, Customer[0] + "    " + Customer[1] + "\n" + Customer[2]).onClick.AddListener(() =>
                {
                    Destroy(gameObject);
                    CallBack(Customer);
                });
            }
            // An empty but valid reply shows a notice and keeps the picker open.
            if (List.childCount == 0)
            {
                UguiNoticeBox.Show("暂无客户");
            }
        }
        catch
        {
            // An error reply is not XML, so LoadXml throws and the picker closes after the
            // message.
            UguiMessageBox.Show("提示", "网络连接错误，请重试");
            Canel();
        }
    }

    public void Canel()
    {
        Destroy(gameObject);
    }
}
