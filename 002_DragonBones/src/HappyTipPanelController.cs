/*
 * Shows a notice popup with a scale-in animation. OnEnable reads the title and text from
 * UIDataManager, so they must be set before the object is enabled. isHappyTipPanelOpen is true
 * from OnEnable to OnDisable, and both buttons hand the object back to the pool.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Notice pop-up; its title and text come from UIDataManager, filled by MainUIManager.ShowHappyTipPanel.
/// </summary>
public class HappyTipPanelController : MonoBehaviour
{
    Transform content;
    TextMeshProUGUI textTitle;
    TextMeshProUGUI textTip;
    Button buttonOK;
    Button buttonClose;

    void Awake()
    {
        this.content = transform.GetChildByName("Content");
        this.textTitle = transform.GetChildByName("TextTitle").GetComponent<TextMeshProUGUI>();
        this.textTip = transform.GetChildByName("TextTip").GetComponent<TextMeshProUGUI>();
        this.buttonOK = transform.GetChildByName("ButtonOK").GetComponent<Button>();
        this.buttonClose = transform.GetChildByName("ButtonClose").GetComponent<Button>();
    }

    void OnEnable()
    {
        UIDataManager.Instance.isHappyTipPanelOpen = true;

        // Starts at 0.4 scale, grows to 1.1 in 0.3 s, then settles at 1 in 0.1 s.
        content.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        Sequence mySquence = DOTween.Sequence();
        mySquence.Append(content.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.3f));
        mySquence.Append(content.DOScale(new Vector3(1f, 1f, 1f), 0.1f));

        this.textTitle.text = UIDataManager.Instance.happyTipTitleStr;
        this.textTip.text = UIDataManager.Instance.happyTipStr;

        SoundEffectManager.Instance.PlayHappyTipAudio();
    }

    void Start()
    {
        // OK and close do the same thing: they only close the panel.
        this.buttonOK.onClick.AddListener(OnButtonCloseClick);
        this.buttonClose.onClick.AddListener(OnButtonCloseClick);
    }

    void OnDisable()
    {
        UIDataManager.Instance.isHappyTipPanelOpen = false;
    }

    void OnDestroy()
    {
        this.buttonOK.onClick.RemoveListener(OnButtonCloseClick);
        this.buttonClose.onClick.RemoveListener(OnButtonCloseClick);
    }

    void OnButtonCloseClick()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        // The open flag is cleared by OnDisable, not here.
        XAssetPoolManager.Instance.ReturnObject(gameObject);
    }
}
