/*
 * Plain value structs that hold records, almost entirely as strings: ceiling items, customers,
 * products, saved layouts with their item positions, orders and saved plans. Each is filled by a
 * constructor that copies its arguments field by field. Every struct except LMoveData overrides
 * ToString to return its id, so lists and logs show the id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
/// <summary>
/// 吊顶信息
/// </summary>
public struct ChamferZFData
{
	public string Id;
	public string Title;
	public string Src;
	public string BigImage;
	public ChamferZFData(string _id, string _title, string _src,string _bigimage)
	{
		this.Id = _id;
		this.Title = _title;
		this.Src = _src;
		this.BigImage = _bigimage;
	}
	/// <summary>
	/// Returning Id makes the struct appear as its Id wherever it is turned into a string, such as
	/// in logs or string concatenation.
	/// </summary>
	public override string ToString()
	{
		return Id;
	}
}
/// <summary>
/// 客户信息
/// </summary>
public struct CustomerData
{
	public string Id;
	public string CustomerName;
	public string CustomerPhone;
	public string CustomerAddress;
	public CustomerData(string _id, string _customername, string _customerphone, string _customeraddress)
	{
		this.Id = _id;
		this.CustomerName = _customername;
		this.CustomerPhone = _customerphone;
		this.CustomerAddress = _customeraddress;
	}
	public override string ToString()
	{
		return Id;
	}
}
/// <summary>
/// 具体产品信息
/// </summary>
public struct EditProductData
{
	public string Id;
	public string Name;
	public string MinImage;
	public string PutieImage;
	public string BigImage;
	public string Type;
	public string ParentId;
	public string Size;
	public string ParentName;
	/// <summary>
	/// The arguments arrive in a different order from the fields, with _parentname before _size,
	/// but each is assigned to its matching field.
	/// </summary>
	public EditProductData(string _id, string _name, string _minimage, string _putieimage, string _bigimage, string _type, string _parendid,string _parentname,string _size)
	{
		this.Id = _id;
		this.Name = _name;
		this.MinImage = _minimage;
		this.PutieImage = _putieimage;
		this.BigImage = _bigimage;
		this.Type = _type;
		this.ParentId = _parendid;
		this.ParentName = _parentname;
		this.Size = _size;
	}
	public override string ToString()
	{
		return Id;
	}
}
/// <summary>
/// 一套产品方案信息
/// </summary>
public struct LayoutMoveData
{
	public string Id;
	/// <summary>
	/// List is a reference type, so copies of a LayoutMoveData share one list, and changes made
	/// through one copy show in all of them.
	/// </summary>
	public List<LMoveData> MoveList;
	public LayoutMoveData(string _id, List<LMoveData> _movelist)
	{
		this.Id = _id;
		this.MoveList = _movelist;
	}
	public override string ToString()
	{
		return Id;
	}
}
/// <summary>
/// 方案产品信息
/// </summary>
public struct LMoveData
{
	public string Title;
	/// <summary>
	/// LMoveData has no ToString override, so it prints as its type name.
	/// </summary>
	public Vector3 Position;
	public string SceneNumber;
	public LMoveData(string _title,Vector3 _position,string _scenenumber)
	{
		this.Title =_title;
		this.Position =_position;
		this.SceneNumber =_scenenumber;
	}
}
/// <summary>
/// 订单信息
/// </summary>
public struct OrderData
{
	public string OrderId;//订单ID
	public string OrderNumber;//订单号
	public string OrderTime;//订单时间
	public string OrderTotal;//订单金额
	public string OrderPay;//支付金额
	public string OrderState;//订单证状态
	public string OrderWay;//支付方式
	public string OrderNote;//订单备注
	public string OrderMinImage;
	public string OrderBigImage;
	public string CustomerName;//客户名称
	public string CustomerPhone;//客户手机
	public string CustomerAddress;//客户地址
	/// <summary>
	/// The thirteen arguments map one-to-one onto the fields in declaration order.
	/// </summary>
	public OrderData(string _id, string _number, string _time, string _total, string _pay, string _state, string _way, string _note, string _minimage, string _bigimage, string _cname, string _cphone, string _caddress)
	{
		this.OrderId = _id;
		this.OrderNumber = _number;
		this.OrderTime = _time;
		this.OrderTotal = _total;
		this.OrderPay = _pay;
		this.OrderState = _state;
		this.OrderWay = _way;
		this.OrderNote = _note;
		this.OrderMinImage = _minimage;
		this.OrderBigImage = _bigimage;
		this.CustomerName = _cname;
		this.CustomerPhone = _cphone;
		this.CustomerAddress = _caddress;
	}
	public override string ToString()
	{
		return OrderId;
	}
}
/// <summary>
/// 保存方案信息
/// </summary>
public struct PlanData
{
	public string Plan_Id;
	public string Plan_Name;
	public string Scene_Id;
	public string Scene_Number;
	public string Plan_Path;
	public string Plan_Time;
	public PlanData(string plan_id, string plan_name, string scene_id, string scene_number, string plan_path, string plan_time)
	{
		this.Plan_Id = plan_id;
		this.Plan_Name = plan_name;
		this.Scene_Id = scene_id;
		this.Scene_Number = scene_number;
		this.Plan_Path = plan_path;
		this.Plan_Time = plan_time;
	}
	public override string ToString()
	{
		return Plan_Id;
	}
}
