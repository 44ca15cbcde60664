/*
 * Once at Start, requests the configured url and broadcasts "OnNetWorkCheck" with true if the
 * request finished without an error, false otherwise.
 */
using UnityEngine;
using System.Collections;
using com.ootii.Messages;

public class NetWorkCheck : MonoBehaviour {

    public string url = "http://google.com";

    IEnumerator checkInternetConnection() {
        WWW www = new WWW(url);
        // Suspends the coroutine until the download completes or fails.
        yield return www;
        if (www.error != null)
        {
            print("no net");
            MessageDispatcher.SendMessage(this, "OnNetWorkCheck", false, 0);
        }
        else
        {
            print("yes net");
            MessageDispatcher.SendMessage(this, "OnNetWorkCheck", true, 0);
        }
       
    }


    void Start()
    {
        StartCoroutine(checkInternetConnection());
    }
}
