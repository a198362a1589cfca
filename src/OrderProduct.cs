/*
 * Keeps one order row's unit price, quantity and note in step with its three input fields. After
 * every price or quantity change it raises PriceChange so the listener can recompute the order
 * total. Edit handlers trim the text while typing, and end-edit handlers substitute defaults for
 * empty input before parsing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OrderProduct : MonoBehaviour 
{
    InputField PriceInput;
    InputField SumInput;
    InputField NoteInput;

    /// <summary> 产品单价 </summary>
    public float Price = 0;
    /// <summary> 产品数量 </summary>
    public int Sum = 1;
    /// <summary> 产品备注 </summary>
    public string Note = string.Empty;

    void Start () 
    {
        // Inputs are found by child name, so the handlers work only after Start has run.
        PriceInput = transform.FindChild("PriceInputField").GetComponent<InputField>();
        SumInput = transform.FindChild("SumInputField").GetComponent<InputField>();
        NoteInput = transform.FindChild("NoteInputField").GetComponent<InputField>();
    }
    /// <summary> 价格输入结束 </summary>
    public void PriceEndEdit()
    {
        // An empty price becomes "0" so that the parse below succeeds.
        if (PriceInput.text == string.Empty)
        {
            PriceInput.text = "0";
            Price = 0;
        }
        Price = float.Parse(PriceInput.text);
        if (PriceChange!=null)
        {
            PriceChange();
        }
    }
    /// <summary>
    /// 价格输入中
    /// </summary>
    public void PriceEdit()
    {
        // Uses the same two-decimal cut and leading-zero trim as the other-expenses field.
        if (PriceInput.text.Contains(".") && PriceInput.text.IndexOf(".") < PriceInput.text.Length - 2) 
        {
            PriceInput.text = PriceInput.text.Substring(0, PriceInput.text.IndexOf(".") + 3);
        }
        if (PriceInput.text.Length > 1 && PriceInput.text.Substring(0, 1) == "0" && PriceInput.text.Substring(1, 1) != ".")
        {
            PriceInput.text = PriceInput.text.Remove(0, 1);
        }
    }

    /// <summary>
    /// 数量输入结束
    /// </summary>
    public void SumEndEdit()
    {
        // Empty or "0" becomes 1, so a row always counts at least one item.
        if (SumInput.text==string.Empty||SumInput.text=="0")
        {
            SumInput.text = "1";
            Sum = 1;
        }
        Sum = int.Parse(SumInput.text);
        if (PriceChange != null)
        {
            PriceChange();
        }
    }
    /// <summary>
    /// 数量输入中
    /// </summary>
    public void SumEdit()
    {
        // Removes one leading zero per call, so "05" becomes "5" and "007" becomes "07".
        if (SumInput.text.Length > 1 && SumInput.text.Substring(0, 1) == "0")
        {
            SumInput.text = SumInput.text.Remove(0, 1);
        }
    }
    /// <summary>
    /// 改变Sum
    /// </summary>
    /// <param name="Btn"></param>
    public void ChangeSum(Button Btn)
    {
        // The button's name picks the direction, and the quantity stays between 1 and 999999. Any
        // other name only rewrites the field and raises the event.
        switch (Btn.name)
        {
            case "Add":
                if (Sum < 999999)
                {
                    Sum = Sum + 1;
                }
                break;
            case "Minus":
                if (Sum > 1)
                {
                    Sum = Sum - 1;
                }
                break;
        }
        SumInput.text = Sum.ToString();
        if (PriceChange != null)
        {
            PriceChange();
        }
    }

    public void NoteEndEdit()
    {
        // '*' is removed because the submitted product string uses it to separate fields.
        NoteInput.text = NoteInput.text.Replace("*", string.Empty);
        Note = NoteInput.text;
    }

    public delegate void PriceChangeEventHandler();
    public event PriceChangeEventHandler PriceChange;
}
