/*
 * Lists the crops that can be planted. Each enable refreshes the icon, name and remaining plant
 * times for every entry of UIDataManager.cropRenderInfoList, and a tap sends Farm_Plant_Crop with
 * that crop's ID. Other code closes or refreshes the panel by message. During guide step 3 the
 * panel points the hand at the first crop and plants it when the step ends. Its messages are
 * listened to only while the panel is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using QFramework;
using TMPro;

public class PlantCropsPanelController : MonoBehaviour
{
    private QMsgReceiver qMsgReceiver;

    private Button buttonClose;

    private Transform scrollContent;

    private void Awake()
    {
        qMsgReceiver = new QMsgReceiver();

        buttonClose = transform.GetChildByName("ButtonClose").GetComponent<Button>();

        scrollContent = transform.GetChildByName("ScrollContent");
    }

    private void OnEnable()
    {
        UIDataManager.Instance.isPlantCropsPanelOpen = true;

        QMsgDispatcher.RegisterLogicMsg(qMsgReceiver, QMsgType.Farm_Close_PlantCropsPanel, OnClosePlantCropsPanel);

        QMsgDispatcher.RegisterLogicMsg(qMsgReceiver, QMsgType.Farm_Refresh_PlantCropsPanelRender, OnRefreshPlantCropsPanelRender);

        QMsgDispatcher.RegisterLogicMsg(qMsgReceiver, QMsgType.Farm_Newbie_Guide_Get_Hand_Position, OnNewbieGuideGetHandPosition);

        QMsgDispatcher.RegisterLogicMsg(qMsgReceiver, QMsgType.Farm_Goto_Next_Guide_Step, OnGotoNextGuideStep);

        SoundEffectManager.Instance.PlayOpenPanelAudio();

        Refresh();
    }

    void Start()
    {
        buttonClose.onClick.AddListener(OnButtonCloseClick);

        // ScrollContent must have one child per list entry, in the same order.
        for (int i = 0; i < UIDataManager.Instance.cropRenderInfoList.Count; i++)
        {
            // Copies i so each lambda keeps its own index; capturing i itself would give every
            // button the final count.
            int index = i;
            scrollContent.GetChild(i).GetComponent<Button>().onClick.AddListener(() => OnButtonCropClick(index));
        }
    }

    private void Refresh()
    {
        for (int i = 0; i < UIDataManager.Instance.cropRenderInfoList.Count; i++)
        {
            Transform render = scrollContent.GetChild(i);

            CropRenderInfo cropRenderInfo = UIDataManager.Instance.cropRenderInfoList[i];

            // The icon path is built from the crop ID; e.g. ID 3 loads crop3.png.
            render.GetChildByName("ImageIcon").GetComponent<Image>().sprite = XAssetResourceManager.Instance.GetSprite("Sprites/MapImage/CropsIcon/crop" + cropRenderInfo.cropID + ".png");

            render.GetChildByName("TextName").GetComponent<TextMeshProUGUI>().text = DataManager.Instance.GetCropInfo(cropRenderInfo.cropID).cropName;

            render.GetChildByName("TextRemainTimes").GetComponent<TextMeshProUGUI>().text = "剩余" + cropRenderInfo.dailyRemainPlantTimes + "次";

            // A crop with no remaining times today is disabled, so a click on it can't send a
            // plant message.
            render.GetComponent<Button>().interactable = cropRenderInfo.dailyRemainPlantTimes > 0;
        }
    }

    private void OnButtonCropClick(int index)
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        // The crop ID is sent, not the list index.
        QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Plant_Crop, UIDataManager.Instance.cropRenderInfoList[index].cropID);
    }

    private void OnButtonCloseClick()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        Close();
    }

    private void OnClosePlantCropsPanel(params object[] paramList)
    {
        Close();
    }

    private void OnRefreshPlantCropsPanelRender(params object[] paramList)
    {
        Refresh();
    }

    // Guide step 3 points at the first crop and plants it.
    private void OnNewbieGuideGetHandPosition(params object[] paramList)
    {
        if ((int)paramList[0] == 3)
        {
            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(MainUIManager.Instance.UICamera, scrollContent.GetChild(0).position);
            QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Newbie_Guide_Show_Hand, screenPos, 3);
        }
    }

    private void OnGotoNextGuideStep(params object[] paramList)
    {
        if ((int)paramList[0] == 3)
        {
            // Plants through the same click path, sound included, as if the first crop had been
            // tapped.
            OnButtonCropClick(0);
        }
    }

    private void OnDisable()
    {
        QMsgDispatcher.UnRegisterLogicMsg(qMsgReceiver, QMsgType.Farm_Close_PlantCropsPanel, OnClosePlantCropsPanel);

        QMsgDispatcher.UnRegisterLogicMsg(qMsgReceiver, QMsgType.Farm_Refresh_PlantCropsPanelRender, OnRefreshPlantCropsPanelRender);

        QMsgDispatcher.UnRegisterLogicMsg(qMsgReceiver, QMsgType.Farm_Newbie_Guide_Get_Hand_Position, OnNewbieGuideGetHandPosition);

        QMsgDispatcher.UnRegisterLogicMsg(qMsgReceiver, QMsgType.Farm_Goto_Next_Guide_Step, OnGotoNextGuideStep);
    }

    private void OnDestroy()
    {
        buttonClose.onClick.RemoveListener(OnButtonCloseClick);
    }

    private void Close()
    {
        // The open flag is cleared here, and both the button and the close message go through
        // Close.
        UIDataManager.Instance.isPlantCropsPanelOpen = false;

        XAssetPoolManager.Instance.ReturnObject(gameObject);
    }
}
