/*
 * Shows the withdrawal record popup. It pops in, resets the scroll, requests the records, and
 * draws them when RequestWithDrawRecordSuccess arrives. Refresh returns the previous rows to the
 * pool and builds at most six GetCashRecordRender rows from DataManager.getCashRecordInfoList. The
 * message handler is paired between OnEnable and OnDisable and the button listeners between Start
 * and OnDestroy. Closing returns the panel to XAssetPoolManager.
 */
using DG.Tweening;
using QFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GetCashRecordPanelController : MonoBehaviour
{
    Transform content;
    Transform scrollContent;
    Button buttonLastPage;
    Button buttonNextPage;
    Button buttonClose;

    QMsgReceiver msgReceiver;

    void Awake()
    {
        this.content = transform.GetChildByName("Content");
        this.scrollContent = transform.GetChildByName("ScrollContent");
        this.buttonLastPage = transform.GetChildByName("ButtonLastPage").GetComponent<Button>();
        this.buttonNextPage = transform.GetChildByName("ButtonNextPage").GetComponent<Button>();
        this.buttonClose = transform.GetChildByName("ButtonClose").GetComponent<Button>();

        msgReceiver = new QMsgReceiver();
    }

    void OnEnable()
    {
        this.content.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        Sequence mySquence = DOTween.Sequence();
        mySquence.Append(this.content.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.3f));
        mySquence.Append(this.content.DOScale(new Vector3(1f, 1f, 1f), 0.1f));

        (this.scrollContent as RectTransform).anchoredPosition = Vector2.zero;

        // No rows are built here. They appear only when the success message handled by the
        // registration below calls Refresh.
        HttpManager.Instance.RequestWithDrawRecord();

        QMsgDispatcher.RegisterLogicMsg(msgReceiver, QMsgType.RequestWithDrawRecordSuccess, OnRequestWithDrawRecordSuccess);

        SoundEffectManager.Instance.PlayOpenPanelAudio();
    }

    void OnRequestWithDrawRecordSuccess(params object[] paramList)
    {
        Refresh();
    }

    void Refresh()
    {
        Debug.LogError("GetCashRecordPanel Refresh!!");
        
        // Returning the old rows first means each refresh replaces the list rather than adding to
        // it.
        for (int i = 0; i < this.scrollContent.childCount; i++)
        {
            Transform child = this.scrollContent.GetChild(i);
            XAssetPoolManager.Instance.ReturnObject(child.gameObject);
        }
        
        // Caps the rows at six. With 10 records only indexes 0 to 5 are shown, with 3 records all
        // three are shown, and with none the list stays empty.
        int count = DataManager.Instance.getCashRecordInfoList.Count;
        if (count > 6)
        {
            count = 6;
        }
        for (int i = 0; i < count; i++)
        {
            GetCashRecordInfo getCashRecordInfo = DataManager.Instance.getCashRecordInfoList[i];

            GameObject getCashRecordRender = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/GetCash/GetCashRecordRender.prefab");
            getCashRecordRender.transform.SetParent(this.scrollContent, false);
            getCashRecordRender.GetComponent<GetCashRecordRenderController>().SetData(getCashRecordInfo);
        }
    }

    void Start()
    {
        this.buttonLastPage.onClick.AddListener(OnButtonLastPageClick);
        this.buttonNextPage.onClick.AddListener(OnButtonNextPageClick);
        this.buttonClose.onClick.AddListener(OnButtonCloseClick);
    }

    void OnDestroy()
    {
        this.buttonLastPage.onClick.RemoveListener(OnButtonLastPageClick);
        this.buttonNextPage.onClick.RemoveListener(OnButtonNextPageClick);
        this.buttonClose.onClick.RemoveListener(OnButtonCloseClick);
    }

    /// <summary>
    /// Neither page button changes the rows; each only shows a tip. The list therefore always holds
    /// at most the first six records.
    /// </summary>
    void OnButtonLastPageClick()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        AlertManager.Instance.ShowTips("已经是第一页！");
    }

    void OnButtonNextPageClick()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        AlertManager.Instance.ShowTips("已经是最后一页！");
    }

    void OnButtonCloseClick()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        Close();
    }

    void OnDisable()
    {
        QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, QMsgType.RequestWithDrawRecordSuccess, OnRequestWithDrawRecordSuccess);
    }

    void Close()
    {
        // The popup is returned to the pool rather than destroyed, so its Start listeners persist
        // for the next use.
        XAssetPoolManager.Instance.ReturnObject(gameObject);
    }
}
