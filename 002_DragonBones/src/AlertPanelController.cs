/*
 * Controls one pooled alert dialog. Each time the pool enables it, OnEnable replays a pop-in scale
 * tween. SetAlert then fills in the text, chooses which buttons are visible and stores the
 * callbacks. Any visible button runs the matching callback and then returns the dialog to the
 * pool. OK, the second OK and Yes all lead to okCallBack, while Cancel and No lead to
 * cancelCallBack.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class AlertPanelController : MonoBehaviour
{
    public TMP_Text textContent;
    public Button buttonOK;
    public Button buttonOK2;
    public Button buttonCancel;
    public Button buttonYes;
    public Button buttonNo;

    /// <summary>
    /// Cached once in Awake from the child named "Content"; OnEnable depends on it already being
    /// set.
    /// </summary>
    Transform content;
    AlertCallBack okCallBack;
    AlertCallBack cancelCallBack;

    private void Awake()
    {
        content = transform.GetChildByName("Content");
    }

    private void OnEnable()
    {
        content.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        // Starts at 80% size and springs to full size over one second, so a reused panel pops in
        // again every time it is shown.
        content.DOScale(new Vector3(1, 1, 1), 1).SetEase(Ease.OutElastic);
        this.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }
    // Use this for initialization
    void Start()
    {
        // Listeners are added in Start, which runs once per object, so a pooled panel that is
        // reused does not collect duplicate handlers.
        buttonOK.onClick.AddListener(onButtonOKClick);
        buttonOK2.onClick.AddListener(onButtonOKClick);
        buttonCancel.onClick.AddListener(onButtonCancelClick);

        buttonYes.onClick.AddListener(onButtonOKClick);
        buttonNo.onClick.AddListener(onButtonCancelClick);
    }

    /// <summary>
    /// The callback runs before the panel goes back to the pool, so it can still read the panel's
    /// state.
    /// </summary>
    void onButtonOKClick()
    {
        if (okCallBack != null)
        {
            okCallBack();
        }
        Hide();
    }
    void onButtonCancelClick()
    {
        if (cancelCallBack != null)
        {
            cancelCallBack();
        }
        Hide();
    }

    void Hide ()
    {
        PoolManager.Instance.ReturnObject(this.gameObject);
    }

    /// <summary>
    /// Any earlier buttons are hidden first, so a reused panel shows only the set for this
    /// alertType. An alertType not listed in the switch leaves every button hidden.
    /// </summary>
    public void SetAlert(string content, AlertType alertType, AlertCallBack okCallBack, AlertCallBack cancelCallBack)
    {
        this.textContent.text = content;
        buttonOK.gameObject.SetActive(false);
        buttonOK2.gameObject.SetActive(false);
        buttonCancel.gameObject.SetActive(false);
        buttonYes.gameObject.SetActive(false);
        buttonNo.gameObject.SetActive(false);
        switch(alertType)
        {
            case AlertType.Ok:
                buttonOK.gameObject.SetActive(true);
                break;
            case AlertType.OkCancel:
                buttonOK2.gameObject.SetActive(true);
                buttonCancel.gameObject.SetActive(true);
                break;
            case AlertType.YesNo:
                buttonYes.gameObject.SetActive(true);
                buttonNo.gameObject.SetActive(true);
                break;
        }
        // Both callbacks are overwritten on every call, including with null, so callbacks from a
        // previous use of the pooled panel cannot fire.
        this.okCallBack = okCallBack;
        this.cancelCallBack = cancelCallBack;
    }

    private void OnDestroy()
    {
        buttonOK.onClick.RemoveListener(onButtonOKClick);
        buttonOK2.onClick.RemoveListener(onButtonOKClick);
        buttonCancel.onClick.RemoveListener(onButtonCancelClick);

        buttonYes.onClick.RemoveListener(onButtonOKClick);
        buttonNo.onClick.RemoveListener(onButtonCancelClick);
    }
}
