/*
 * Shows one shared waiting dialog while WWW requests run. The dialog is created from the
 * WaitingBoxCanvas resource and held in the static WaitingBox. The static Show overloads create or
 * reuse that box and forward to the instance ShowBox, which starts one coroutine per request to
 * hand the finished WWW to its completion callback. A timer started alongside it reveals CloseBtn
 * after TimeOutSpeed seconds if a callback is still set. SelfClose runs the close callback, clears
 * the completion callback so pending requests no longer deliver, and destroys the box; Close only
 * destroys it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class UguiWaitingBox : MonoBehaviour
{
    public  UnityAction<WWW> WaitingComplete;
    public  UnityAction WaitingClose;

    public static GameObject WaitingBox;

    public Text Message;

    public GameObject CloseBtn;

    public float TimeOut = 0;

    public float TimeOutSpeed = 30;

    /// <summary>
    /// Keeps at most one ITimer coroutine running; later ShowBox calls reuse the running one.
    /// </summary>
    private Boolean IsStartTimer = false;

    public void ShowBox(String message)
    {
        // Clearing the callback makes any pending IStartWWW skip delivery and keeps the timer from
        // showing CloseBtn.
        WaitingComplete = null;
        Message.text = message;
    }

    public void ShowBox(String message, WWW wwwObject, UnityAction<WWW> _Complete)
    {
        Message.text = message;
        
        // Replaces the previous callback; earlier requests still deliver to the callback they
        // captured as long as this field stays non-null.
        WaitingComplete = _Complete;

        StartCoroutine(IStartWWW(wwwObject));

        if (!IsStartTimer)
        {
            StartCoroutine(ITimer());
        }
    }

    public void ShowBox(String message, WWW wwwObject, UnityAction<WWW> _Complete, UnityAction _WaitingClose)
    {
        Message.text = message;
        
        WaitingComplete = _Complete;
        WaitingClose = _WaitingClose;

        StartCoroutine(IStartWWW(wwwObject));

        if (!IsStartTimer)
        {
            StartCoroutine(ITimer());
        }
    }

    IEnumerator IStartWWW(WWW NetworkObject)
    {
        // Suspends until the WWW request finishes, then hands it to the callback passed with it,
        // unless the box's callback has been cleared meanwhile.
        UnityAction<WWW> Complete = WaitingComplete;

        yield return NetworkObject;

        if (WaitingComplete != null && Complete != null)
        {
            Complete(NetworkObject);
        }
    }

    IEnumerator ITimer()
    {
        IsStartTimer = true;

        // TimeOut grows by frame time until it reaches TimeOutSpeed, e.g. 30 seconds is about 1800
        // frames at 60 fps; the timer never resets it, only Show does.
        while (TimeOut < TimeOutSpeed)
        {
            TimeOut += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        // CloseBtn appears only when a request callback is still set; a plain message box never
        // gets it.
        if (WaitingComplete!=null)
        {
            CloseBtn.SetActive(true);
        }

        IsStartTimer = false;
    }

    public static void Show(String message)
    {
        if (WaitingBox == null)
        {
            GameObject box = Instantiate(Resources.Load("WaitingBoxCanvas")) as GameObject;
            box.name = "WaitingBoxCanvas";
            box.GetComponent<UguiWaitingBox>().ShowBox(message);
            WaitingBox = box;
        }
        else
        {
            WaitingBox.GetComponent<UguiWaitingBox>().WaitingComplete = null;
            WaitingBox.GetComponent<UguiWaitingBox>().Message.text = message;
        }
    }

    public static void Show(String message, WWW wwwObject, UnityAction<WWW> Complete)
    {
        if (WaitingBox == null)
        {
            GameObject box = Instantiate(Resources.Load("WaitingBoxCanvas")) as GameObject;
            box.name = "WaitingBoxCanvas";
            box.GetComponent<UguiWaitingBox>().ShowBox(message, wwwObject, Complete);
            WaitingBox = box;
        }
        else
        {
            WaitingBox.GetComponent<UguiWaitingBox>().Message.text = message;

            // TimeOut is reset only while CloseBtn is hidden, so a box that has already timed out
            // stays with CloseBtn visible.
            if (!WaitingBox.GetComponent<UguiWaitingBox>().CloseBtn.activeSelf)
            {
                WaitingBox.GetComponent<UguiWaitingBox>().TimeOut = 0;
            }

            WaitingBox.GetComponent<UguiWaitingBox>().ShowBox(message, wwwObject, Complete);
        }
    }

    public static void Show(String message, WWW wwwObject, UnityAction<WWW> Complete, UnityAction WaitClose)
    {
        if (WaitingBox == null)
        {
            GameObject box = Instantiate(Resources.Load("WaitingBoxCanvas")) as GameObject;
            box.name = "WaitingBoxCanvas";
            box.GetComponent<UguiWaitingBox>().ShowBox(message, wwwObject, Complete, WaitClose);
            WaitingBox = box;
        }
        else
        {
            WaitingBox.GetComponent<UguiWaitingBox>().Message.text = message;

            if (!WaitingBox.GetComponent<UguiWaitingBox>().CloseBtn.activeSelf)
            {
                WaitingBox.GetComponent<UguiWaitingBox>().TimeOut = 0;
            }

            WaitingBox.GetComponent<UguiWaitingBox>().ShowBox(message, wwwObject, Complete, WaitClose);
        }
    }

    public void SelfClose()
    {
        if (WaitingClose != null)
        {
            WaitingClose();
        }

        IsStartTimer = false;
        WaitingComplete = null;
        // Destroys the shared static box and clears the static, so the next Show creates a new
        // box.
        Destroy(WaitingBox);
        WaitingBox = null;
    }

    public static void Close()
    {
        if (WaitingBox != null)
        {
            // Skips WaitingClose; destroying the GameObject also stops its running coroutines.
            Destroy(WaitingBox);
            WaitingBox = null;
        }
    }
}
