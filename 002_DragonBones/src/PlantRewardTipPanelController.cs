/*
 * Offers a planting bonus. OnEnable reads UIDataManager.plantRewardInfo, picks the icon by reward
 * ID and counts each opening. Get shows the gathered-reward panel, credits the reward through
 * HttpManager and closes; close only returns the object to the pool.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bonus offered after planting; the reward comes from UIDataManager.plantRewardInfo, filled by
/// MainUIManager.ShowPlantRewardTipPanel. Get credits it as the video reward panel credits gold and
/// diamonds.
/// </summary>
public class PlantRewardTipPanelController : MonoBehaviour
{
    Transform content;
    Image imageRedEnvelope;
    Image imageDiamond;
    TextMeshProUGUI textRewardCount;
    Button buttonGet;
    Button buttonClose;

    void Awake()
    {
        this.content = transform.GetChildByName("Content");
        this.imageRedEnvelope = transform.GetChildByName("ImageRedEnvelope").GetComponent<Image>();
        this.imageDiamond = transform.GetChildByName("ImageDiamond").GetComponent<Image>();
        this.textRewardCount = transform.GetChildByName("TextRewardCount").GetComponent<TextMeshProUGUI>();
        this.buttonGet = transform.GetChildByName("ButtonGet").GetComponent<Button>();
        this.buttonClose = transform.GetChildByName("ButtonClose").GetComponent<Button>();
    }

    void OnEnable()
    {
        UIDataManager.Instance.isPlantRewardTipPanelOpen = true;

        content.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        Sequence mySquence = DOTween.Sequence();
        mySquence.Append(content.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.3f));
        mySquence.Append(content.DOScale(new Vector3(1f, 1f, 1f), 0.1f));

        RewardInfo rewardInfo = UIDataManager.Instance.plantRewardInfo;
        // ID 200 shows the diamond image; any other ID shows the red envelope.
        this.imageRedEnvelope.gameObject.SetActive(rewardInfo.rewardID != 200);
        this.imageDiamond.gameObject.SetActive(rewardInfo.rewardID == 200);
        // The count is truncated to an int; e.g. 12.7 shows x12.
        this.textRewardCount.text = "x" + (int)rewardInfo.rewardNum;

        SoundEffectManager.Instance.PlayOpenPanelAudio();

        // Counts every opening, including re-openings of a pooled panel.
        UIDataManager.Instance.plantRewardTipPanelOpenCount++;
    }

    void Start()
    {
        this.buttonGet.onClick.AddListener(OnButtonGetClick);
        this.buttonClose.onClick.AddListener(OnButtonCloseClick);
    }

    void OnDisable()
    {
        UIDataManager.Instance.isPlantRewardTipPanelOpen = false;
    }

    void OnDestroy()
    {
        this.buttonGet.onClick.RemoveListener(OnButtonGetClick);
        this.buttonClose.onClick.RemoveListener(OnButtonCloseClick);
    }

    void OnButtonGetClick()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        RewardInfo rewardInfo = UIDataManager.Instance.plantRewardInfo;
        // Truncated the same way as the label, so the amount sent matches the amount shown.
        int count = (int)rewardInfo.rewardNum;

        // Set to false before the success panel is shown, so that panel sees it cleared.
        UIDataManager.Instance.gatherCropsRewardWithExpFlag = false;
        MainUIManager.Instance.ShowGatherCropsSuccessPanel(rewardInfo);

        // For ID 200 the count is sent under 200; any other reward goes through the five-argument
        // call and is also added to the local gold at once.
        if (rewardInfo.rewardID == 200)
        {
            HttpManager.Instance.RequestAddProp(200, count);
        }
        else
        {
            HttpManager.Instance.RequestAddProp(200, 0, -1, -1, count);
            PlayerInfo.Instance.gold += count;
        }

        // Close runs after the credit, so the panel is gone once Get has been handled.
        Close();
    }

    void OnButtonCloseClick()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        Close();
    }

    void Close()
    {
        XAssetPoolManager.Instance.ReturnObject(gameObject);
    }
}
