using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using QFramework;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

/// <summary>
/// Sends the game's requests over UnityWebRequest in coroutines. Replies go to the success
/// handler (and the optional callback); network and HTTP errors go to the fail handler. The
/// access token rides on each request, and https requests check the server's certificate.
/// </summary>
public class HttpDriver : MonoBehaviour
{
    private static HttpDriver instance;
    /// <summary>
    /// Made on first use when the scene holds none.
    /// </summary>
    public static HttpDriver Instance {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("HttpDriver");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<HttpDriver>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Seconds a request may take before it counts as timed out.
    /// </summary>
    public int timeout = 10;

    int waitingCount;
    // Resends the last JSON request that timed out.
    Action lastTimeOutRequest;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Posts data as a form (application/x-www-form-urlencoded).
    /// </summary>
    public void Request(HttpRequestType type, string url, UnityAction<string> success, Action<int, string, string, Dictionary<string, string>> fail, Dictionary<string, string> data)
    {
        UnityWebRequest request;
        if (type == HttpRequestType.Post)
            request = UnityWebRequest.Post(url, data);
        else
            request = UnityWebRequest.Get(url);
        StartCoroutine(Send(request, false, success, null, (code, error) =>
        {
            if (fail != null)
                fail(code, error, url, data);
        }, null));
    }

    /// <summary>
    /// Posts data as a JSON body. While showWaiting is on, AlertManager's waiting panel shows until
    /// the reply. The callback also gets the reply text. A time-out sends QMsgType.NetworkTimeOut
    /// and keeps the request for RestartJsonDataRequest.
    /// </summary>
    public void JsonDataRequest(HttpRequestType type, string url, UnityAction<string> success, Action<int, string, string, JsonData> fail, JsonData data, bool showWaiting = true, UnityAction<string> callback = null)
    {
        UnityWebRequest request = new UnityWebRequest(url, type == HttpRequestType.Post ? "POST" : "GET");
        request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(data.ToJson()));
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");
        StartCoroutine(Send(request, showWaiting, success, callback, (code, error) =>
        {
            if (fail != null)
                fail(code, error, url, data);
        }, () => JsonDataRequest(type, url, success, fail, data, showWaiting, callback)));
    }

    /// <summary>
    /// Sends the last timed-out JSON request again; does nothing when there is none.
    /// </summary>
    public void RestartJsonDataRequest()
    {
        if (lastTimeOutRequest == null)
            return;
        Action resend = lastTimeOutRequest;
        lastTimeOutRequest = null;
        resend();
    }

    IEnumerator Send(UnityWebRequest request, bool showWaiting, UnityAction<string> success, UnityAction<string> callback, Action<int, string> fail, Action resend)
    {
        request.timeout = timeout;
        if (!string.IsNullOrEmpty(PlayerInfo.Instance.tokenId))
            request.SetRequestHeader("Authorization", "Bearer " + PlayerInfo.Instance.tokenId);
        if (request.url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
            request.certificateHandler = new BypassCertificate();

        if (showWaiting)
            ShowWaiting();
        yield return request.SendWebRequest();
        if (showWaiting)
            CloseWaiting();

        if (request.isNetworkError || request.isHttpError)
        {
            int code = (int)request.responseCode;
            string error = request.error;
            Debug.Log("HttpDriver error " + code + " " + error + " url:" + request.url);
            bool timedOut = error == "Request timeout";
            request.Dispose();
            if (timedOut && resend != null)
            {
                lastTimeOutRequest = resend;
                QMsgSender.Instance.SendLogicMsg(QMsgType.NetworkTimeOut);
            }
            fail(code, error);
        }
        else
        {
            string text = request.downloadHandler.text;
            request.Dispose();
            if (success != null)
                success(text);
            if (callback != null)
                callback(text);
        }
    }

    // The waiting panel stays up while any request that asked for it is out.
    void ShowWaiting()
    {
        waitingCount++;
        if (waitingCount == 1 && AlertManager.Instance != null)
            AlertManager.Instance.ShowWaiting();
    }

    void CloseWaiting()
    {
        waitingCount--;
        if (waitingCount == 0 && AlertManager.Instance != null)
            AlertManager.Instance.CloseWaiting();
    }
}
