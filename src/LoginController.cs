/*
 * Runs the login scene, showing one window at a time for login, role choice, user agreement,
 * registration and password change. Each action posts a form to GlobeClass.NetworkApi and splits
 * the reply on '*'. A successful online login first fetches scene usage counts; LoginComplete then
 * copies the reply fields into UserDataHelper, caches the account locally and hands off to
 * FileDownloaded.Init.TestingFiles. When the login request itself errors, the locally cached
 * account is checked instead, and within an offline quota the "PeiDeng" scene is loaded directly.
 * SelectRole and VerificationCodeID carry state from earlier screens to the later submit handlers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using DG.Tweening;
using System.Collections.Generic;
using System.Data;
using UnityEngine.SceneManagement;
using System.Threading;

/// <summary>
/// Holds no data of its own between scenes except the static fields; every window lookup goes
/// through Transform.Find by child name, so renaming a child in the scene breaks the matching call
/// at run time.
/// </summary>
public class LoginController : MonoBehaviour
{
	public static string FilePath =string.Empty;
	/// <summary>
	/// Static, so it keeps its value across scene reloads and Awake fetches it only once per
	/// process; SubmitLogin sends only its MD5, never the raw value.
	/// </summary>
	public static string DeviceId=string.Empty;
	
	#region 各功能界面
	public GameObject LoginWindows;
	public GameObject SelectRoleWindows;
	public GameObject UserAgreementWindows;
	public GameObject RegistWindows;
	public GameObject DownLoadWindows;
	public GameObject ChangePasswordWindows;
	public ImageSlider DownLoadProgress;
	#endregion
	
	#region 提交数据
	/// <summary>
	/// Overwritten by every request except GetSceneClick, which uses a local instead, so it only
	/// ever refers to the most recent request.
	/// </summary>
	private WWW NetworkObject;
	/// <summary>
	/// Holds the name of the role button clicked ("1" or "4" in ShowRegistWindows) and is sent as
	/// the registration type; nothing clears it, so a choice persists until another role is picked.
	/// </summary>
	private string SelectRole=string.Empty;
	/// <summary>
	/// Seconds left on the resend countdown; IVerificationCodeTimer sets it to 60 and counts it
	/// down once a second.
	/// </summary>
	private int WaitVerificationCodeTime=0;
	/// <summary>
	/// Empty until ImageCodeView reports an id. Both submit paths refuse to post while it is empty,
	/// and it is cleared on every new request so a stale id cannot be reused.
	/// </summary>
	private string VerificationCodeID=string.Empty;
	#endregion
	#region 下载组件
	private bool IsDownStart=false;
	private int DownMaxProgress=0;
	private int DownProgress=0;
	private Thread DownThread=null;
	#endregion
	#region 禁用Touch
	public bool EnableTouch=false;
	#endregion
	#region 皮肤贴图
	public GameObject MainCamera;
	public Transform SkyBox;
	/// <summary>
	/// FileExists checks these six face names, but Awake loads textures by the SkyBox children's
	/// names, so the children must carry exactly these names.
	/// </summary>
	private string[] SkyImages = { "Front","Back","Left","Right","Up","Down"};
	#endregion 
	/// <summary>
	/// Points at the first instance created; later instances leave it unchanged.
	/// </summary>
	public static LoginController Init;
	
	#region 登录数据
	private string UserName;
	private string Password;
	/// <summary>
	/// The '*'-separated online reply; LoginComplete reads indexes 1 to 10, so the server must send
	/// at least 11 fields.
	/// </summary>
	private string[] LoginResults;
	#endregion
	
	void Awake()
	{
		#region 静态化
		// Only the first instance registers itself, so a duplicate controller in a reloaded scene
		// does not replace Init.
		if(Init==null)
		{
			Init = this;
		}
		#endregion
		#region debug
		// Turns off Unity's logger, so the Debug.Log calls further down print nothing.
		Debug.logger.logEnabled=false;
		#endregion
		#region 设置背景图片
		// Replaces the skybox only when all six images exist; with any one missing, the scene's
		// own materials stay untouched.
		if(FileExists()&&SkyBox!=null)
		{
			for(int i=0;i<SkyBox.childCount;i++)
			{
				// The 0x0 size is a placeholder; LoadImage resizes the texture to the JPEG's own
				// dimensions.
				Texture2D texture = new Texture2D(0,0,TextureFormat.RGB24, false);
				texture.LoadImage(File.ReadAllBytes(GlobeClass.GetApp_FilePath()+"/BackGround/"+SkyBox.GetChild(i).name+".jpg"));
				// Clamp keeps each face from sampling the opposite edge, which would show seams
				// where faces meet.
				texture.wrapMode = TextureWrapMode.Clamp;
				SkyBox.GetChild(i).GetComponent<MeshRenderer>().material.mainTexture = texture;
			}
		}
		#endregion
		#region 获取设备码
		if(DeviceId==string.Empty)
		{
			DeviceId=GlobeClass.GetDeviceId();
		}
		#endregion
	}
	/// <summary>
	/// Returns true only when every name in SkyImages has a file; it stops at the first missing
	/// one.
	/// </summary>
	bool FileExists()
	{
		bool Result=true;
		for(int i=0;i<SkyImages.Length;i++)
		{
			if(!File.Exists(GlobeClass.GetApp_FilePath()+"/BackGround/"+SkyImages[i]+".jpg"))
			{
				Result=false;break;
			}
		}
		return Result;
	}
	void Start()
	{
		#region 创建所有的数据库
		// Must run before SetRecordUser, which reads the remembered user from the local store.
		DataHelper.CreateAllSceneDataBase();
		#endregion
		#region 初始化登录界面
		LoginWindows.SetActive(true);
		RegistWindows.SetActive(false);
		DownLoadWindows.SetActive(false);
		ChangePasswordWindows.SetActive(false);
		UserAgreementWindows.SetActive(false);
		SelectRoleWindows.SetActive(false);
		#endregion
		#region 填入登录用户名和密码
		// The windows are reset first, so this always fills the login window's own fields.
		SetRecordUser();
		#endregion
	}
	#region 关闭退出
	public void Close_Application()
	{
		Application.Quit();
	}
	#endregion
	#region 界面操作
	/// <summary>
	/// The stored pair is only non-empty after a login with "Remember password" on; the password is
	/// stored DES-encrypted under the same key used here, so the two keys must stay identical.
	/// </summary>
	private void SetRecordUser()
	{
		string[] UserInfo=DataHelper.GetLoginUser();
		// A login with the toggle off stores two empty strings, which lands here in the else
		// branch and unticks the toggle.
		if(UserInfo[0]!=string.Empty&&UserInfo[1]!=string.Empty)
		{
			LoginWindows.transform.Find("RememberPwd").GetComponent<Toggle>().isOn=true;
			LoginWindows.transform.Find("UserNameInputField").GetComponent<InputField>().text=UserInfo[0];
			LoginWindows.transform.Find("PassWordInputField").GetComponent<InputField>().text=GlobeClass.DecryptDES(UserInfo[1],"CHANGEME");
		}
		else
		{
			LoginWindows.transform.Find("RememberPwd").GetComponent<Toggle>().isOn=false;
		}
	}
	public void Regist_Click()
	{
		LoginWindows.SetActive(false);
		SelectRoleWindows.SetActive(true);
	}
	/// <summary>
	/// Slides every other child up to y 600, except the Back, RegistHelp and Message children. Only
	/// the last tween's completion moves the chosen button to anchor (0,0) and, 0.5 s later, opens
	/// the agreement, so all tweens share one 0.3 s timing.
	/// </summary>
	public void SelectRole_Click(Button Btn)
	{
		SelectRoleWindows.transform.Find("Back").gameObject.SetActive(false);
		ArrayList DisAppeared=new ArrayList();
		SelectRole=Btn.name;
		for(int i=0;i<SelectRoleWindows.transform.childCount;i++)
		{
			RectTransform R=SelectRoleWindows.transform.GetChild(i).GetComponent<RectTransform>();
			if(R.name!=Btn.name&&R.name!="Back"&&R.name!="RegistHelp"&&R.name!="Message")
			{
				DisAppeared.Add(R);
			}
		}
		for(int i=0;i<DisAppeared.Count;i++)
		{
			RectTransform R=(RectTransform)DisAppeared[i];
			// If no other child qualifies, DisAppeared is empty, no completion runs and the
			// agreement window never opens.
			if(i==DisAppeared.Count-1)
			{
				R.DOLocalMoveY(600,0.3f,true).OnComplete(()=>
				{
					Btn.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0,0),0.3f,true).OnComplete(()=>
					{
						// Invoke looks the method up by name, so renaming ShowUserAgreementWindows
						// silently breaks this step.
						Invoke("ShowUserAgreementWindows",0.5f);
					});
				});
			}
			else
			{
				R.DOLocalMoveY(600,0.3f,true);
			}
		}
	}
	/// <summary>
	/// Restores Back and puts buttons "1" and "4" back at x 200 and -200, so the role screen looks
	/// right when it is reopened.
	/// </summary>
	private void ResetRole()
	{
		SelectRoleWindows.transform.Find("Back").gameObject.SetActive(true);
		SelectRoleWindows.transform.Find("1").GetComponent<RectTransform>().anchoredPosition=new Vector2(200,0);
		SelectRoleWindows.transform.Find("4").GetComponent<RectTransform>().anchoredPosition=new Vector2(-200,0);
	}
	public void RoleBack()
	{
		LoginWindows.SetActive(true);
		SelectRoleWindows.SetActive(false);
	}
	/// <summary>
	/// The role window is hidden before ResetRole, so the buttons jump back out of sight.
	/// </summary>
	void ShowUserAgreementWindows()
	{
		SelectRoleWindows.SetActive(false);
		UserAgreementWindows.SetActive(true);
		ResetRole();
		GetUserAgreement();
	}
	/// <summary>
	/// Sends action "xieyi"; the returned text fills the scroll view and the panel slides down to y
	/// 0. On any error the user returns to the login window after confirming.
	/// </summary>
	void GetUserAgreement()
	{
		WWWForm Form=new WWWForm();
		Form.AddField("a","xieyi");
		NetworkObject=new WWW(GlobeClass.NetworkApi,Form);
		UguiWaitingBox.Show("获取用户协议...",NetworkObject,(WWWResult)=>
		{
			UguiWaitingBox.Close();
			if(string.IsNullOrEmpty(WWWResult.error))
			{
				UserAgreementWindows.transform.Find("Panel/Content/Viewport/Text").GetComponent<Text>().text=WWWResult.text;
				UserAgreementWindows.transform.Find("Panel").DOLocalMoveY(0,0.3f);
			}
			else
			{
				UguiMessageBox.Show("提示","获取用户协议失败",UguiMessageButtonStyle.Ok,(Ubtn)=>
				{
					LoginWindows.SetActive(true);
					UserAgreementWindows.SetActive(false);
				});
			}
		});
	}
	public void UserAgreementBack()
	{
		// The windows swap only after the 0.3 s slide back up to y 700 finishes.
		UserAgreementWindows.transform.Find("Panel").DOLocalMoveY(700,0.3f).OnComplete(()=>
		{
			LoginWindows.SetActive(true);
			UserAgreementWindows.SetActive(false);
		});
	}
	string GetFreeRegistUrl()
	{
		return "http://weixin.qq.com/r/EXAMPLE";
	}
	/// <summary>
	/// Runs when the agreement is accepted and picks the registration layout from SelectRole. Role
	/// "1" hides the invite code field and lifts both buttons to y -200; role "4" keeps the default
	/// layout. Any other value hides the agreement without opening a window.
	/// </summary>
	public void ShowRegistWindows()
	{
		UserAgreementWindows.transform.Find("Panel").DOLocalMoveY(700,0.3f).OnComplete(()=>
		{
			UserAgreementWindows.SetActive(false);
			switch(SelectRole)
			{
				case "1":
					RegistWindows.SetActive(true);
					RegistWindows.transform.FindChild("Title").GetComponent<Text>().text="普通用户注册";
					RegistWindows.transform.FindChild("InviteCodeInputField").gameObject.SetActive(false);
					RegistWindows.transform.Find("SumbitBtn").GetComponent<RectTransform>().anchoredPosition=new Vector2(RegistWindows.transform.Find("SumbitBtn").GetComponent<RectTransform>().anchoredPosition.x,-200);
					RegistWindows.transform.Find("CanelBtn").GetComponent<RectTransform>().anchoredPosition=new Vector2(RegistWindows.transform.Find("CanelBtn").GetComponent<RectTransform>().anchoredPosition.x,-200);
				break;
				case "4":
					RegistWindows.SetActive(true);
					RegistWindows.transform.FindChild("Title").GetComponent<Text>().text="商业用户注册";
				break;
			}
			ResetRole();
		});
	}
	/// <summary>
	/// Clears the fields and restores the invite field and button height -250 that role "1"
	/// changed, so the next role "4" registration starts from the default layout.
	/// </summary>
	public void RegistCanel_Click()
	{
		RegistWindows.transform.FindChild("UserNameInputField").GetComponent<InputField>().text=string.Empty;
		RegistWindows.transform.FindChild("PassWordInputField").GetComponent<InputField>().text=string.Empty;
		RegistWindows.transform.FindChild("SecondPassWordInputField").GetComponent<InputField>().text=string.Empty;
		RegistWindows.transform.FindChild("PhoneNumInputField").GetComponent<InputField>().text=string.Empty;
		RegistWindows.transform.FindChild("VerificationCodeInputField").GetComponent<InputField>().text=string.Empty;
		RegistWindows.transform.FindChild("InviteCodeInputField").GetComponent<InputField>().text=string.Empty;
		
		RegistWindows.transform.FindChild("InviteCodeInputField").gameObject.SetActive(true);
		RegistWindows.transform.Find("SumbitBtn").GetComponent<RectTransform>().anchoredPosition=new Vector2(RegistWindows.transform.Find("SumbitBtn").GetComponent<RectTransform>().anchoredPosition.x,-250);
		RegistWindows.transform.Find("CanelBtn").GetComponent<RectTransform>().anchoredPosition=new Vector2(RegistWindows.transform.Find("CanelBtn").GetComponent<RectTransform>().anchoredPosition.x,-250);
		LoginWindows.SetActive(true);
		RegistWindows.SetActive(false);
	}
	public void GetInvitecode()
	{
		Application.OpenURL("http://app.example/front/?a=applycode");
	}
	public void RalbenixUrl_Click()
	{
		Application.OpenURL("http://www.vendor.example");
	}
	/// <summary>
	/// Reads the two characters at index 4 and 5 of the permissions string as the allowed number of
	/// offline logins; for example "abcd07" gives 7. An empty string gives 3. A shorter or
	/// non-numeric string throws.
	/// </summary>
	public int GetOfflineLoginSum(string Permissions)
	{
		if(Permissions!=string.Empty)
		{
			return int.Parse(Permissions.Substring(4,2));
		}
		return 3;
	}
	#endregion

	#region 登录功能
	public void Login_Click()
	{
		// The user name is lower-cased here, and the same is done in registration and password
		// change, so accounts match regardless of typed case.
		UserName=LoginWindows.transform.Find("UserNameInputField").GetComponent<InputField>().text.ToLower();
		Password=LoginWindows.transform.Find("PassWordInputField").GetComponent<InputField>().text;
		if(UserName!=string.Empty)
		{
			if(Password!=string.Empty)
			{
				SubmitLogin();
			}
			else
			{
				UguiMessageBox.Show("提示","请输入密码");
			}
		}
		else
		{
			UguiMessageBox.Show("提示","请输入账号");
		}
		
	}
	/// <summary>
	/// The password is sent as a lower-case MD5 hash and the device id as its MD5. The platform
	/// comes from FileDownloaded.Init.
	/// </summary>
	void SubmitLogin()
	{
		WWWForm Form=new WWWForm();
		Form.AddField("a","nlogin");
		Form.AddField("name",UserName);
		Form.AddField("type",FileDownloaded.Init.GetPlatform());
		Form.AddField("password",GlobeClass.MD5Encrypt(Password).ToLower());
		Form.AddField("advid",GlobeClass.MD5Encrypt(DeviceId));
		NetworkObject=new WWW(GlobeClass.NetworkApi,Form);
		UguiWaitingBox.Show("登录中...",NetworkObject, LoginCallBack);
	}
	/// <summary>
	/// On a good reply, "-1" shows the server's message from field 1 and "1" continues with
	/// GetSceneClick, which ends in LoginComplete. Only a failed request falls through to the
	/// offline check against the cached account.
	/// </summary>
	void LoginCallBack(WWW WWWResult)
	{
		if(string.IsNullOrEmpty(WWWResult.error))
		{
			Debug.Log(WWWResult.text);
			LoginResults=WWWResult.text.Split(new char[]{'*'});
			switch(LoginResults[0])
			{
				case "-1":
					UguiMessageBox.Show("提示",LoginResults[1]);
				break;
				case "1":
					Debug.Log(WWWResult.text);
					GetSceneClick();
				break;
				default:
					UguiMessageBox.Show("提示","服务器异常，请重试");
					break;
			}
		}
		else
		{
			// Fields come back in the order written by SetUserInformation in LoginComplete: hash,
			// brand, brand name, permissions, expiration, role, offline count. A null result means
			// this user never logged in online on this device.
			string[] UserInfo=DataHelper.GetUserInformation(UserName);
			if(UserInfo!=null)
			{
				string PassWord=UserInfo[0];
				string Brand=UserInfo[1];
				string BrandName=UserInfo[2];
				string Permissions=UserInfo[3];
				string Expiration=UserInfo[4];
				string Role=UserInfo[5];
				int Num=int.Parse(UserInfo[6]);
				// Roles "5" and "6", which LoginComplete also gives a heartbeat, are never allowed
				// to log in offline.
				if(Role=="5"||Role=="6")
				{
					UguiMessageBox.Show("提示","网络连接失败，请重试");
					return;
				}
				if(PassWord==GlobeClass.MD5Encrypt(Password).ToLower())
				{
					if(Expiration!=string.Empty)
					{
						DateTime ET=DateTime.Parse(Expiration);
						// Login is allowed only while today's date is strictly before the stored
						// expiration. If that value is midnight of a day, the last allowed day is
						// the one before it.
						if(DateTime.Now.Date<ET)
						{
							if(LoginWindows.transform.Find("RememberPwd").GetComponent<Toggle>().isOn)
							{
								DataHelper.SetLoginUser(UserName,GlobeClass.EncryptDES(Password,"CHANGEME"));
							}
							else
							{
								DataHelper.SetLoginUser(string.Empty,string.Empty);
							}
							// The count grows by one on each offline login and LoginComplete
							// writes "0" after each online login. With the default limit of 3,
							// counts 0, 1 and 2 pass, so three offline logins are allowed and the
							// fourth is refused.
							if(Num<GetOfflineLoginSum(Permissions))
							{
								DataHelper.SetOfflineNum(UserName,(Num+1).ToString());
								UserDataHelper.ExpirationTime=ET;
								UserDataHelper.User_Name=UserName;
								UserDataHelper.Brand=Brand;
								UserDataHelper.Brand_Name=BrandName;
								UserDataHelper.Permissions=Permissions;
								UserDataHelper.Role=Role;
								// "0" marks an offline session; LoginComplete sets "1" for online
								// ones.
								UserDataHelper.Loginway="0";
								SceneManager.LoadScene("PeiDeng");
							}
							else
							{
								UguiMessageBox.Show("提示","您已经离线登录多次，请联网登录验证信息");
							}
						}
						else
						{
							UguiMessageBox.Show("提示","该账号已经过期，请更换账号");
						}
					}
					else
					{
						UguiMessageBox.Show("提示","本地记录过期，请联网登录");
					}
				}
				else
				{
					UguiMessageBox.Show("提示","密码不正确\n(如果已经修改密码，请联网登录)");
				}
			}
			else
			{
				UguiMessageBox.Show("提示","首次登录请连接网络");
			}
		}
	}
	/// <summary>
	/// Any missing reply field or unparsable date throws inside the try, and every such failure
	/// ends in the reinstall message. Remember-password settings are written first, so they are
	/// saved even then.
	/// </summary>
	void LoginComplete()
	{
		try
		{
			if(LoginWindows.transform.Find("RememberPwd").GetComponent<Toggle>().isOn)
			{
				DataHelper.SetLoginUser(UserName,GlobeClass.EncryptDES(Password,"CHANGEME"));
			}
			else
			{
				DataHelper.SetLoginUser(string.Empty,string.Empty);
			}
			Debug.Log(LoginResults[6]);
			// Field map of the online reply: 1 brand, 2 person name, 3 phone, 4 sex, 5 brand name,
			// 6 expiration, 7 permissions, 8 role, 9 passed to TestingFiles, 10 login device id.
			UserDataHelper.ExpirationTime=DateTime.Parse(LoginResults[6]);
			UserDataHelper.User_Name=UserName;
			UserDataHelper.Brand=LoginResults[1];
			UserDataHelper.Brand_Name=LoginResults[5];
			UserDataHelper.PeopleName=LoginResults[2];
			UserDataHelper.PhoneNumber=LoginResults[3];
			UserDataHelper.Sex=LoginResults[4];
			UserDataHelper.Loginway="1";
			UserDataHelper.Permissions=LoginResults[7];
			UserDataHelper.Role=LoginResults[8];
			HeartBeatController.LoginDeviceId=LoginResults[10];
			
			// Runs only after all the UserDataHelper fields above are set.
			UserDataHelper.CreatUserSceneDataBase();
			if(UserDataHelper.Role=="5"||UserDataHelper.Role=="6")
			{
				HeartBeatController.Init.StartHeartBeat();
			}
			// Refreshes the cache the offline branch of LoginCallBack reads, resetting the offline
			// login count to "0".
			DataHelper.SetUserInformation(UserName,GlobeClass.MD5Encrypt(Password),LoginResults[1],LoginResults[5],LoginResults[7],LoginResults[6],LoginResults[8],"0");
			// The last step; the scene hand-off after an online login goes through here.
			FileDownloaded.Init.TestingFiles(LoginResults[9]);
		}
		catch
		{
			UguiMessageBox.Show("提示","数据结构异常，请完全卸载软件并重装");
		}
	}
	/// <summary>
	/// Uses a local request rather than NetworkObject, so the login request object stays
	/// referenced.
	/// </summary>
	void GetSceneClick()
	{
		WWWForm Form=new WWWForm();
		Form.AddField("a","sceneuse");
		WWW NetWork=new WWW(GlobeClass.NetworkApi,Form);
		UguiWaitingBox.Show("获取数据...",NetWork, SceneClickCallBack);
	}
	/// <summary>
	/// Expects a root "note" element whose children carry "id" and "usenum" attributes.
	/// Hashtable.Add throws on a repeated id. On a network error the locally stored table (columns
	/// id and scene_clicksum) is used instead. If that is null too, GlobeClass.SceneClicks keeps
	/// its previous value.
	/// </summary>
	void SceneClickCallBack(WWW WWWResult)
	{
		if(string.IsNullOrEmpty(WWWResult.error))
		{
			System.Xml.XmlDocument R=new System.Xml.XmlDocument();
			R.LoadXml(WWWResult.text);
			System.Xml.XmlNodeList Nodes=R.SelectSingleNode("note").ChildNodes;
			Hashtable SceneClicks=new Hashtable();
			foreach(System.Xml.XmlNode Node in Nodes)
			{
				SceneClicks.Add(Node.Attributes["id"].Value,Node.Attributes["usenum"].Value);
			}
			GlobeClass.SceneClicks=SceneClicks;
		}
		else
		{
			DataTable Clicks=DataHelper.GetSceneClick();
			if(Clicks!=null)
			{
				Hashtable SceneClicks=new Hashtable();
				for(int i=0;i<Clicks.Rows.Count;i++)
				{
					SceneClicks.Add(Clicks.Rows[i]["id"].ToString(),Clicks.Rows[i]["scene_clicksum"].ToString());
				}
				GlobeClass.SceneClicks=SceneClicks;
			}
		}
		// Runs whichever way the counts were obtained, so login completion never depends on this
		// request.
		LoginComplete();
	}
	#endregion

	#region 注册功能
	public void SelectCoutryCode()
	{
		CoutryCodeController.OpenCoutryCode(RegistWindows.transform.FindChild("CoutryCode/Text").GetComponent<Text>(),true);
	}
	/// <summary>
	/// The country code is the second space-separated token of the picker label; for example "Name
	/// 86" gives "86". A label without a space throws. Checks run in order, and the first empty or
	/// mismatched field stops with its own message.
	/// </summary>
	public void RegistSumbit_Click()
	{
		string UserName=RegistWindows.transform.Find("UserNameInputField").GetComponent<InputField>().text.ToLower();
		string PassWord=RegistWindows.transform.Find("PassWordInputField").GetComponent<InputField>().text;
		string PeopleName=RegistWindows.transform.Find("PeopleNameInputField").GetComponent<InputField>().text;
		string Sex=string.Empty;
		if(RegistWindows.transform.Find("Sex/Man").GetComponent<Toggle>().isOn)
		{
			Sex="男";
		}
		// Checked after Man, so Woman wins if both toggles were on; with neither on, Sex stays
		// empty and is still sent.
		if(RegistWindows.transform.Find("Sex/Woman").GetComponent<Toggle>().isOn)
		{
			Sex="女";
		}
		string SPassWord=RegistWindows.transform.Find("SecondPassWordInputField").GetComponent<InputField>().text;
		string CoutryCode=RegistWindows.transform.FindChild("CoutryCode/Text").GetComponent<Text>().text.Split(new char[]{' '})[1];
		string PhoneNumber=RegistWindows.transform.Find("PhoneNumInputField").GetComponent<InputField>().text;
		string InviteCode=RegistWindows.transform.Find("InviteCodeInputField").GetComponent<InputField>().text;
		string VerificationCode=RegistWindows.transform.Find("VerificationCodeInputField").GetComponent<InputField>().text;
		if(UserName!=string.Empty)
		{
			if(SelectRole!=string.Empty)
			{
				if(PassWord!=string.Empty)
				{
					if(SPassWord!=string.Empty)
					{
						if(PassWord==SPassWord)
						{
							if(PhoneNumber!=string.Empty)
							{
								if(VerificationCode!=string.Empty)
								{
									// Set only by the ImageCodeView callback in
									// GetVerificationCode_Click, so a code typed before requesting
									// one is rejected here.
									if(VerificationCodeID!=string.Empty)
									{
										SumbitRegistInfromation(UserName,PeopleName,Sex,SelectRole,PassWord,CoutryCode,PhoneNumber,InviteCode,VerificationCode);
									}
									else
									{
										UguiMessageBox.Show("提示","请先获取验证码");
									}
								}
								else
								{
									UguiMessageBox.Show("提示","请输入验证码");
								}
							}
							else
							{
								UguiMessageBox.Show("提示","请输入手机号码");
							}
						}
						else
						{
							UguiMessageBox.Show("提示","两次密码输入不一致");
						}
					}
					else
					{
						UguiMessageBox.Show("提示","请输入确认密码");
					}
				}
				else
				{
					UguiMessageBox.Show("提示","请输入密码");
				}
			}
			else
			{
				UguiMessageBox.Show("提示","请选择一个身份");
			}
		}
		else
		{
			UguiMessageBox.Show("提示","请输入账号");
		}
	}
	/// <summary>
	/// Action "m_reg". On "1" the server's message is shown, and confirming it runs
	/// RegistCanel_Click to clear the form and return to login.
	/// </summary>
	void SumbitRegistInfromation(string UserName,string PeopleName,string sex,string Type,string Password,string CoutryCode,string PhoneNumber,string invitecode,string verificationcode)
	{
		WWWForm Form=new WWWForm();
		Form.AddField("a","m_reg");
		Form.AddField("name",UserName);
		Form.AddField("nickname",PeopleName);
		Form.AddField("xingbie",sex);
		Form.AddField("coutrycode",CoutryCode);
		Form.AddField("tel",PhoneNumber);
		Form.AddField("password",Password);
		Form.AddField("type",Type);
		Form.AddField("InviteCode",invitecode);
		Form.AddField("VerificationCode",verificationcode);
		Form.AddField("VerificationId",VerificationCodeID);
		NetworkObject=new WWW(GlobeClass.NetworkApi,Form);
		UguiWaitingBox.Show("信息提交中...",NetworkObject,(WWWResult)=>
			{
				UguiWaitingBox.Close();
				if(string.IsNullOrEmpty(WWWResult.error))
				{
					string[] Result=WWWResult.text.Split(new char[]{'*'});
					switch(Result[0])
					{
						case "1":
							UguiMessageBox.Show("提示",Result[1],UguiMessageButtonStyle.Ok,(Ubtn)=>{RegistCanel_Click();});
						break;
						case "-1":
							UguiMessageBox.Show("提示",Result[1]);
						break;
						default:
							UguiMessageBox.Show("提示","系统错误，请联系软件管理员");
						break;
					}
				}
				else
				{
					UguiMessageBox.Show("提示","注册失败，网络异常");
				}
			});
	}
	#endregion
	#region 发送验证码
	/// <summary>
	/// The button's grandparent name decides the flow. Under RegistWindows it requests a code for
	/// country code plus phone; otherwise it uses the user name typed on the change-password
	/// ByPhone panel. Both clear VerificationCodeID first and set it, then start the countdown,
	/// only when ImageCodeView reports back.
	/// </summary>
	public void GetVerificationCode_Click(Button Btn)
	{
		if(Btn.transform.parent.parent.name=="RegistWindows")
		{
			// The Split index is evaluated before the empty check below, so a label with no space
			// throws here rather than showing the prompt.
			string CoutryCode=RegistWindows.transform.FindChild("CoutryCode/Text").GetComponent<Text>().text.Split(new char[]{' '})[1];
			string PhoneNumber=RegistWindows.transform.Find("PhoneNumInputField").GetComponent<InputField>().text;
			if(CoutryCode!=string.Empty)
			{
				if(PhoneNumber!=string.Empty)
				{
					VerificationCodeID=string.Empty;
					ImageCodeView.Show(CoutryCode,PhoneNumber,(Result)=>
					{
						VerificationCodeID=Result;
						StartCoroutine(IVerificationCodeTimer(Btn));
					});
				}
				else
				{
					UguiMessageBox.Show("提示","请填写手机号码");
				}
			}
			else
			{
				UguiMessageBox.Show("提示","请选择国家码");
			}
		}
		else
		{
			string UserName=ChangePasswordWindows.transform.Find("Content/ByPhone/UserName").GetComponent<InputField>().text;
			if(UserName!=string.Empty)
			{
				VerificationCodeID=string.Empty;
				ImageCodeView.Show(UserName,(Result)=>
				{
					VerificationCodeID=Result;
					StartCoroutine(IVerificationCodeTimer(Btn));
				});
			}
			else
			{
				UguiMessageBox.Show("提示","请填写账号");
			}
		}
	}
	/// <summary>
	/// Disables the button and shows 60 down to 1 followed by the seconds suffix, one step per
	/// second, then restores the label. The button needs a child named "Text".
	/// </summary>
	IEnumerator IVerificationCodeTimer(Button Btn)
	{
		Btn.interactable=false;
		WaitVerificationCodeTime=60;
		Text Label=Btn.transform.Find("Text").GetComponent<Text>();
		string LastText="秒";
		while(WaitVerificationCodeTime>0)
		{
			Label.text=WaitVerificationCodeTime.ToString()+LastText;
			yield return new WaitForSeconds(1);
			WaitVerificationCodeTime-=1;
		}
		Label.text="获取验证码";
		Btn.interactable=true;
	}
	#endregion
	#region 修改密码
	public void ChangePassword_Click()
	{
		LoginWindows.SetActive(false);
		ChangePasswordWindows.SetActive(true);
		// Setting isOn fires the toggle's change event only if the value actually changes, so an
		// already selected mode keeps its current field contents.
		ChangePasswordWindows.transform.Find("Type/ByPassWord").GetComponent<Toggle>().isOn=true;
	}
	/// <summary>
	/// The toggle that turns on is made non-interactable and the one turning off is unlocked, so
	/// only the other mode can be clicked. Switching clears all four fields of the newly shown
	/// panel.
	/// </summary>
	public void ChangeType(Toggle Tog)
	{
		if(Tog.isOn)
		{
			Tog.interactable=false;
			switch(Tog.name)
			{
				case "ByPassWord":
					ChangePasswordWindows.transform.Find("Content/ByPassWord").gameObject.SetActive(true);
					ChangePasswordWindows.transform.Find("Content/ByPhone").gameObject.SetActive(false);
					ChangePasswordWindows.transform.Find("Content/ByPassWord/UserName").GetComponent<InputField>().text=string.Empty;
					ChangePasswordWindows.transform.Find("Content/ByPassWord/OldPassWord").GetComponent<InputField>().text=string.Empty;
					ChangePasswordWindows.transform.Find("Content/ByPassWord/NewPassWord").GetComponent<InputField>().text=string.Empty;
					ChangePasswordWindows.transform.Find("Content/ByPassWord/SNewPassWord").GetComponent<InputField>().text=string.Empty;
				break;
				case "ByPhone":
					ChangePasswordWindows.transform.Find("Content/ByPassWord").gameObject.SetActive(false);
					ChangePasswordWindows.transform.Find("Content/ByPhone").gameObject.SetActive(true);
					ChangePasswordWindows.transform.Find("Content/ByPhone/UserName").GetComponent<InputField>().text=string.Empty;
					ChangePasswordWindows.transform.Find("Content/ByPhone/VerificationCodeInputField").GetComponent<InputField>().text=string.Empty;
					ChangePasswordWindows.transform.Find("Content/ByPhone/NewPassWord").GetComponent<InputField>().text=string.Empty;
					ChangePasswordWindows.transform.Find("Content/ByPhone/SNewPassWord").GetComponent<InputField>().text=string.Empty;
				break;
			}
		}
		else
		{
			Tog.interactable=true;
		}
	}
	public void ChangePasswordCanel_Click()
	{
		// Hiding the window does not change the children's activeSelf, so the checks below still
		// find which panel was open.
		LoginWindows.SetActive(true);
		ChangePasswordWindows.SetActive(false);
		if(ChangePasswordWindows.transform.Find("Content/ByPassWord").gameObject.activeSelf)
		{
			ChangePasswordWindows.transform.Find("Content/ByPassWord/UserName").GetComponent<InputField>().text=string.Empty;
			ChangePasswordWindows.transform.Find("Content/ByPassWord/OldPassWord").GetComponent<InputField>().text=string.Empty;
			ChangePasswordWindows.transform.Find("Content/ByPassWord/NewPassWord").GetComponent<InputField>().text=string.Empty;
			ChangePasswordWindows.transform.Find("Content/ByPassWord/SNewPassWord").GetComponent<InputField>().text=string.Empty;
		}
		else if(ChangePasswordWindows.transform.Find("Content/ByPhone").gameObject.activeSelf)
		{
			ChangePasswordWindows.transform.Find("Content/ByPhone/UserName").GetComponent<InputField>().text=string.Empty;
			ChangePasswordWindows.transform.Find("Content/ByPhone/VerificationCodeInputField").GetComponent<InputField>().text=string.Empty;
			ChangePasswordWindows.transform.Find("Content/ByPhone/NewPassWord").GetComponent<InputField>().text=string.Empty;
			ChangePasswordWindows.transform.Find("Content/ByPhone/SNewPassWord").GetComponent<InputField>().text=string.Empty;
		}
	}
	/// <summary>
	/// The active content panel decides which form is validated. The phone form also needs a
	/// VerificationCodeID from GetVerificationCode_Click.
	/// </summary>
	public void ChangePasswordSumbit_Click()
	{
		if(ChangePasswordWindows.transform.Find("Content/ByPassWord").gameObject.activeSelf)
		{
			string UserName=ChangePasswordWindows.transform.Find("Content/ByPassWord/UserName").GetComponent<InputField>().text.ToLower();
			string OldPassWord=ChangePasswordWindows.transform.Find("Content/ByPassWord/OldPassWord").GetComponent<InputField>().text;
			string NewPassWord=ChangePasswordWindows.transform.Find("Content/ByPassWord/NewPassWord").GetComponent<InputField>().text;
			string SNewPassWord=ChangePasswordWindows.transform.Find("Content/ByPassWord/SNewPassWord").GetComponent<InputField>().text;
			if(UserName!=string.Empty)
			{
				if(OldPassWord!=string.Empty)
				{
					if(NewPassWord!=string.Empty)
					{
						if(SNewPassWord!=string.Empty)
						{
							if(NewPassWord==SNewPassWord)
							{
								ChangePassWordByOldPasswordNetWork(UserName,OldPassWord,NewPassWord);
							}
							else
							{
								UguiMessageBox.Show("提示","新密码两次输入不一致");
							}
						}
						else
						{
							UguiMessageBox.Show("提示","请填写确认新密码");
						}
					}
					else
					{
						UguiMessageBox.Show("提示","请填写新密码");
					}
				}
				else
				{
					UguiMessageBox.Show("提示","请填写原始密码");
				}
			}
			else
			{
				UguiMessageBox.Show("提示","请填写账号");
			}
		}
		else if(ChangePasswordWindows.transform.Find("Content/ByPhone").gameObject.activeSelf)
		{
			string UserName=ChangePasswordWindows.transform.Find("Content/ByPhone/UserName").GetComponent<InputField>().text.ToLower();
			string VerificationCode=ChangePasswordWindows.transform.Find("Content/ByPhone/VerificationCodeInputField").GetComponent<InputField>().text;
			string NewPassWord=ChangePasswordWindows.transform.Find("Content/ByPhone/NewPassWord").GetComponent<InputField>().text;
			string SNewPassWord=ChangePasswordWindows.transform.Find("Content/ByPhone/SNewPassWord").GetComponent<InputField>().text;
			if(UserName!=string.Empty)
			{
				if(VerificationCode!=string.Empty)
				{
					if(NewPassWord!=string.Empty)
					{
						if(SNewPassWord!=string.Empty)
						{
							if(NewPassWord==SNewPassWord)
							{
								if(VerificationCodeID!=string.Empty)
								{
									ChangePassWordByPhoneNetWork(UserName,VerificationCode,VerificationCodeID,NewPassWord);
								}
								else
								{
									UguiMessageBox.Show("提示","请先获取验证码");
								}
							}
							else
							{
								UguiMessageBox.Show("提示","新密码两次输入不一致");
							}
						}
						else
						{
							UguiMessageBox.Show("提示","请填写确认新密码");
						}
					}
					else
					{
						UguiMessageBox.Show("提示","请填写新密码");
					}
				}
				else
				{
					UguiMessageBox.Show("提示","请填写验证码");
				}
			}
			else
			{
				UguiMessageBox.Show("提示","请填写账号");
			}
		}
	}
	/// <summary>
	/// Action "modify". On "1", confirming the message clears the form and returns to login.
	/// Replies other than "1" or "-1" show nothing.
	/// </summary>
	void ChangePassWordByOldPasswordNetWork(string user_name,string old_password,string new_password)
	{
		WWWForm Form=new WWWForm();
		Form.AddField("a","modify");
		Form.AddField("name",user_name);
		Form.AddField("oldpassword",old_password);
		Form.AddField("newpassword",new_password);
		NetworkObject=new WWW(GlobeClass.NetworkApi,Form);
		UguiWaitingBox.Show("正在修改密码...",NetworkObject,(WWWResult)=>
		{
			UguiWaitingBox.Close();
			if(string.IsNullOrEmpty(WWWResult.error))
			{
				string[] Result=WWWResult.text.Split(new char[]{'*'});
				switch(Result[0])
				{
					case "1":
						UguiMessageBox.Show("提示",Result[1],UguiMessageButtonStyle.Ok,(Mbtn)=>{ChangePasswordCanel_Click();});
					break;
					case "-1":
						UguiMessageBox.Show("提示",Result[1]);
					break;
				}
			}
			else
			{
				UguiMessageBox.Show("提示","网络错误，请重试");
			}
		});
	}
	/// <summary>
	/// Action "modifypassword", carrying the code and the id returned when it was requested; reply
	/// handling matches the old-password flow.
	/// </summary>
	void ChangePassWordByPhoneNetWork(string user_name,string verification_code,string verification_codeid,string new_password)
	{
		WWWForm Form=new WWWForm();
		Form.AddField("a","modifypassword");
		Form.AddField("name",user_name);
		Form.AddField("VerificationCode",verification_code);
		Form.AddField("VerificationId",verification_codeid);
		Form.AddField("newpassword",new_password);
		NetworkObject=new WWW(GlobeClass.NetworkApi,Form);
		UguiWaitingBox.Show("正在修改密码...",NetworkObject,(WWWResult)=>
		{
			UguiWaitingBox.Close();
			if(string.IsNullOrEmpty(WWWResult.error))
			{
				string[] Result=WWWResult.text.Split(new char[]{'*'});
				switch(Result[0])
				{
					case "1":
						UguiMessageBox.Show("提示",Result[1],UguiMessageButtonStyle.Ok,(Mbtn)=>{ChangePasswordCanel_Click();});
					break;
					case "-1":
						UguiMessageBox.Show("提示",Result[1]);
					break;
				}
			}
			else
			{
				UguiMessageBox.Show("提示","网络错误，请重试");
			}
		});
	}
	#endregion
	/// <summary>
	/// The button's name is the key passed to HelpController.
	/// </summary>
	public void Help_Click(Button Btn)
	{
		HelpController.HelpShowLocal(Btn.name);
	}
}
