/*
 * Static entry points create a temporary GameObject named "ImageView" and attach an ImagePicker to
 * it, so they can save image data or let the user pick a photo or take a camera shot. For picking,
 * an ImageViewer on that object stores the caller's CallBack and starts the picker. The picker
 * hands back a file path, and a coroutine loads it through WWW, sets trilinear filtering and
 * passes the texture to CallBack. The temporary object is then destroyed, and the camera path also
 * deletes the captured file.
 */
using ElicitIce;
using UnityEngine;
using UnityEngine.Events;
using System.IO;
using System.Collections;

public class ImageViewer : MonoBehaviour
{
	public ImagePickerData data;
	private ImagePicker ImagePickerObject;
	private UnityAction<Texture2D> CallBack;

	/// <summary>
	/// Returns the picker's save result. The notice reads the save path from the picker before the
	/// object is destroyed, and the object is destroyed on both branches.
	/// </summary>
	public static bool SaveImage(byte[] Bytes, string ImageName)
	{
		GameObject obj = new GameObject();
		obj.name = "ImageView";
		var ImagePickerObject = obj.AddComponent<ImagePicker>();
		if (ImagePickerObject.SaveImage(Bytes, ImageName))
        {
            UguiNoticeBox.Show("图片已经保存在'" + ImagePickerObject.GetSavePath() + "'路径下");

			Destroy(obj);

            return true;
		}

		Destroy(obj);

        return false;
	}

	/// <summary>
	/// Saves from a file path rather than bytes and returns nothing, so the user learns the outcome
	/// only from the notice or the message box.
	/// </summary>
	public static void SaveImage(string ImagePath, string ImageName)
	{
		GameObject obj = new GameObject();
		obj.name = "ImageView";

		ImagePicker ImagePickerObject = obj.AddComponent<ImagePicker>();

		if (ImagePickerObject.SaveImage(ImagePath, ImageName))
		{
            UguiNoticeBox.Show("保存成功");
		}
		else
		{
            UguiMessageBox.Show("提示", "保存失败，请重试");
		}

		Destroy(obj);
	}

	/// <summary>
	/// CallBack must be set before GetImage runs, because the picker's result leads to LoadImage,
	/// which invokes it.
	/// </summary>
	public static void GetImageForPhoto (UnityAction<Texture2D> _CallBack,GameObject GO )
	{
		GameObject obj = new GameObject ();
		obj.AddComponent<ImageViewer> ();
		obj.name = "ImageView";
		obj.GetComponent<ImageViewer> ().CallBack = _CallBack;
		obj.GetComponent<ImageViewer> ().GetImage ();
	}

	/// <summary>
	/// The picker is kept in a local, so the ImagePickerObject field stays unset on this path;
	/// LoadImage doesn't need it. The camera is off, and images are fitted within 2048 by 2048.
	/// </summary>
	void GetImage ()
	{
		ImagePicker ImagePickerObject = this.gameObject.AddComponent<ImagePicker> ();

		data = new ImagePickerData ();
		data.loadImage = null;
		data.fileName = null;
		data.bestFit = true;
		data.showCamera = false;
		data.useDefault = false;
		data.maxHeight = 2048;
		data.maxWidth = 2048;

		ImagePickerObject.StartImagePicker (data, this.gameObject, (string result) => {
			StartCoroutine (this.LoadImage (result));
		});
	}

	/// <summary>
	/// A null or empty result shows a failure message, while a load error or null texture ends with
	/// no callback and no message. In every case the object is destroyed, so each viewer serves one
	/// request.
	/// </summary>
	private IEnumerator LoadImage (string result)
	{
		if (!string.IsNullOrEmpty (result)) {

			WWW loadtexture = new WWW ("file://" + result);
			yield return loadtexture;

			if (string.IsNullOrEmpty (loadtexture.error) && loadtexture.texture != null) {

				loadtexture.texture.filterMode = FilterMode.Trilinear;

				if (CallBack != null) {
					CallBack (loadtexture.texture);
				}
			}
		} else {
            UguiMessageBox.Show("提示", "获取图片失败");
        }

		Destroy (this.gameObject);
	}

	public static void GetImageForCamera (UnityAction<Texture2D> _CallBack)
	{
		GameObject obj = new GameObject ();
		obj.AddComponent<ImageViewer> ();
		obj.name = "ImageView";
		obj.GetComponent<ImageViewer> ().CallBack = _CallBack;
		obj.GetComponent<ImageViewer> ().GetCameraImage ();
	}

	void GetCameraImage ()
	{
		// Unlike GetImage, this stores the picker in the field, since LoadCameraImage later calls
		// GetExternalDir on it.
		ImagePickerObject = this.gameObject.AddComponent<ImagePicker> ();

		data = new ImagePickerData ();
		data.loadImage = null;
		data.fileName = null;
		data.bestFit = true;
		data.showCamera = true;
		data.useDefault = true;
		data.maxHeight = 2048;
		data.maxWidth = 2048;
		data.removeReceived = true;

		ImagePickerObject.StartImagePicker (data, this.gameObject, delegate(string result) {
			this.StartCoroutine (this.LoadCameraImage (result));
		});
	}

	private IEnumerator LoadCameraImage (string result)
	{
		if (!string.IsNullOrEmpty (result)) {
			WWW loadtexture = new WWW ("file://" + result);
			yield return loadtexture;

			if (string.IsNullOrEmpty (loadtexture.error) && loadtexture.texture != null) {

				loadtexture.texture.filterMode = FilterMode.Trilinear;

				if (CallBack != null) {
					CallBack (loadtexture.texture);
				}
				//清空相机拍摄缓存 + 截取的
				try {
					
					// Keeps the text after the last slash as the file name, e.g. "/x/y/p.jpg"
					// gives "p.jpg". A failed delete is logged rather than thrown, so the object
					// is still destroyed.
					string[] tmp = result.Split ('/');
					string ImageName = tmp [tmp.Length - 1];
					string path = ImagePickerObject.GetExternalDir ()+ "/" + ImageName;
					File.Delete (path);

				}catch(System.Exception ex)
				{
					WriteDebug.WriteLog (ex.Message +"\n"+ result);
				}

			}
		} else {
            UguiMessageBox.Show("提示", "获取图片失败");
        }

		Destroy (this.gameObject);
	}
}
