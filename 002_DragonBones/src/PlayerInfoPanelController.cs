/*
 * Shows the player's name, ID, level and gold balance in a popup that scales in on each enable.
 * The values are read from PlayerInfo only in OnEnable, so they don't update while the panel stays
 * open. isPlayerInfoPanelOpen is true from OnEnable to OnDisable, and the close button hands the
 * object back to the pool.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's name, id, level and balance, opened from the farm HUD's photo.
/// </summary>
public class PlayerInfoPanelController : MonoBehaviour
{
    Transform content;
    TextMeshProUGUI textName;
    TextMeshProUGUI textID;
    TextMeshProUGUI textLevel;
    TextMeshProUGUI textRedEnvelope;
    Button buttonClose;

    void Awake()
    {
        this.content = transform.GetChildByName("Content");
        this.textName = transform.GetChildByName("TextName").GetComponent<TextMeshProUGUI>();
        this.textID = transform.GetChildByName("TextID").GetComponent<TextMeshProUGUI>();
        this.textLevel = transform.GetChildByName("TextLevel").GetComponent<TextMeshProUGUI>();
        this.textRedEnvelope = transform.GetChildByName("TextRedEnvelope").GetComponent<TextMeshProUGUI>();
        this.buttonClose = transform.GetChildByName("ButtonClose").GetComponent<Button>();
    }

    void OnEnable()
    {
        UIDataManager.Instance.isPlayerInfoPanelOpen = true;

        // Restarts at 0.4 scale on every enable, grows to 1.1 in 0.3 s, then settles at 1 in 0.1
        // s.
        content.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        Sequence mySquence = DOTween.Sequence();
        mySquence.Append(content.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.3f));
        mySquence.Append(content.DOScale(new Vector3(1f, 1f, 1f), 0.1f));

        this.textName.text = PlayerInfo.Instance.fullName;
        this.textID.text = "ID:" + PlayerInfo.Instance.user_uid;
        this.textLevel.text = "LV." + PlayerInfo.Instance.playerLevel;
        // The gold balance is shown through StaticFunction.ConvertFloatToKString rather than as
        // the raw float.
        this.textRedEnvelope.text = StaticFunction.Instance.ConvertFloatToKString(PlayerInfo.Instance.gold);

        SoundEffectManager.Instance.PlayOpenPanelAudio();
    }

    void Start()
    {
        this.buttonClose.onClick.AddListener(OnButtonCloseClick);
    }

    void OnDisable()
    {
        UIDataManager.Instance.isPlayerInfoPanelOpen = false;
    }

    void OnDestroy()
    {
        this.buttonClose.onClick.RemoveListener(OnButtonCloseClick);
    }

    void OnButtonCloseClick()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        // The open flag is cleared by OnDisable, not here.
        XAssetPoolManager.Instance.ReturnObject(gameObject);
    }
}
