/*
 * Shows a pooled popup over the farmland chosen for acceleration, keeps it placed on that land and
 * shows the crop's remaining growth time every frame. Handlers for the close message and for a new
 * land selection are added in OnEnable and removed in OnDisable, so every reuse from the pool
 * subscribes afresh. Clicking accelerate opens a video reward popup when prop 200 is under 20.
 * Otherwise it finishes the selected crop's growth, syncs the land to the server, charges 20 of
 * prop 200 and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using QFramework;
using TMPro;
using LitJson;

public class AccelerateCropsPanelController : MonoBehaviour
{
    public Transform content;

    private QMsgReceiver qMsgReceiver;

    private Button buttonAccelerate;

    private TextMeshProUGUI textRemainTime;

    private Image imageIcon;

    private void Awake()
    {
        qMsgReceiver = new QMsgReceiver();

        content = transform.GetChildByName("Content");

        buttonAccelerate = transform.GetChildByName("ButtonAccelerate").GetComponent<Button>();

        textRemainTime = transform.GetChildByName("TextRemainTime").GetComponent<TextMeshProUGUI>();

        imageIcon = transform.GetChildByName("ImageIcon").GetComponent<Image>();
    }

    private void OnEnable()
    {
        // Set here and cleared in Close, so other code can check whether this panel is showing.
        UIDataManager.Instance.isAccelerateCropsPanelOpen = true;

        QMsgDispatcher.RegisterLogicMsg(qMsgReceiver, QMsgType.Farm_Close_AccelerateCropsPanel, OnCloseAccelerateCropsPanel);

        QMsgDispatcher.RegisterLogicMsg(qMsgReceiver, QMsgType.Farm_Accelerate_FarmLand_Selected, OnAccelerateFarmLandSelected);

        SoundEffectManager.Instance.PlayOpenPanelAudio();
    }

    // Start is called before the first frame update
    void Start()
    {
        buttonAccelerate.onClick.AddListener(OnButtonAccelerateClick);
    }

    private void OnButtonAccelerateClick()
    {
        SoundEffectManager.Instance.PlayButtonClickAudio();

        // With fewer than 20 of prop 200 this panel stays open and the video reward popup is added
        // on top.
        if (PlayerInfo.Instance.GetPropCount(200) < 20)
        {
            UIDataManager.Instance.watchVideoGetRewardType = WatchVideoGetRewardType.GetDiamond;

            GameObject buyPanel = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/WatchVideo/WatchVideoGetRewardPanel.prefab");

            MainUIManager.Instance.AddPopup(buyPanel);
        }
        else
        {
            // When no land is selected (index below zero), nothing happens and the panel stays
            // open. When a land is selected, the panel closes even if its crop is not in Seed or
            // Plant.
            if (FarmLandManager.Instance.accelerateFarmLandIndex >= 0)
            {
                FarmLandInfo farmLandInfo = FarmLandManager.Instance.farmLandInfoList[FarmLandManager.Instance.accelerateFarmLandIndex];

                if (farmLandInfo.cropState == CropState.Seed || farmLandInfo.cropState == CropState.Plant)
                {
                    CropInfo cropInfo = DataManager.Instance.GetCropInfo(farmLandInfo.cropID);

                    int nowTime = StaticFunction.Instance.ConvertDateTimeToInt(System.DateTime.Now);

                    // Backdates the planting time by the full matureTime so elapsed time equals
                    // maturity: matureTime 15 and now 1005 give cropPlantTime 990, and Update then
                    // shows 15 - (1005 - 990) = 0 remaining.
                    farmLandInfo.cropPlantTime = nowTime - cropInfo.matureTime;

                    QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.Farm_Reset_FarmLand_Crops_Animation);

                    string remarkJson = JsonMapper.ToJson(farmLandInfo);

                    // Sends the updated land state as a JSON remark under prop id 230 plus the
                    // land index, then asks the server to charge 20 of prop 200.
                    HttpManager.Instance.RequestAddProp(230 + farmLandInfo.farmlandIndex, 0, -1, -1, -1, null, remarkJson);
                    HttpManager.Instance.RequestCostProp(200, 20);

                    // Mirrors the server charge locally at once, so the user info refresh sent
                    // next shows the new count.
                    int newDiamondCount = PlayerInfo.Instance.GetPropCount(200) - 20;
                    PlayerInfo.Instance.SetPropCount(200, newDiamondCount);

                    QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, QMsgType.RefreshUserInfo);
                }

                Close();
            }
        }
    }

    private void OnCloseAccelerateCropsPanel(params object[] paramList)
    {
        Close();
    }

    private void OnAccelerateFarmLandSelected(params object[] paramList)
    {
        Debug.LogError("OnAccelerateFarmLandSelected!!!");

        AutoSetPosition();
    }

    private void AutoSetPosition()
    {
        if (FarmLandManager.Instance.accelerateFarmLandIndex >= 0)
        {
            Vector3 farmLandPos = FarmLandManager.Instance.farmLandList[FarmLandManager.Instance.accelerateFarmLandIndex].transform.position;

            // Maps the land's world position into this panel's local UI space; the content is then
            // placed at that point offset by (100, 200).
            Vector2 farmLandUIPos = WorldToUIPosition(farmLandPos);

            (content as RectTransform).anchoredPosition = farmLandUIPos + new Vector2(100, 200);
        }
    }

    /// <summary>
    /// The map camera handles the world-to-screen step and the UI camera handles the
    /// screen-to-panel step.
    /// </summary>
    public Vector2 WorldToUIPosition(Vector3 worldPosition)
    {
        //第一步：世界 到 屏幕
        Vector2 screenPosition = RectTransformUtility.WorldToScreenPoint(MapManager.Instance.mapCamera, worldPosition);

        //第二部：屏幕 到 UGUI
        Vector2 UGUIPosition;
        RectTransformUtility.ScreenPointToLocalPointInRectangle((transform as RectTransform), screenPosition, MainUIManager.Instance.UICamera, out UGUIPosition);
        return UGUIPosition;
    }

    private void Update()
    {
        if (FarmLandManager.Instance.accelerateFarmLandIndex >= 0)
        {
            FarmLandInfo farmLandInfo = FarmLandManager.Instance.farmLandInfoList[FarmLandManager.Instance.accelerateFarmLandIndex];

            if (farmLandInfo.cropState == CropState.Seed || farmLandInfo.cropState == CropState.Plant)
            {
                CropInfo cropInfo = DataManager.Instance.GetCropInfo(farmLandInfo.cropID);

                imageIcon.sprite = XAssetResourceManager.Instance.GetSprite("Sprites/MapImage/CropsIcon/crop" + farmLandInfo.cropID + ".png");

                int nowTime = StaticFunction.Instance.ConvertDateTimeToInt(System.DateTime.Now);

                // Remaining time = matureTime - (now - cropPlantTime): matureTime 15, planted at
                // 1000 and now 1005 give 10.
                int cropGrowupTime = nowTime - farmLandInfo.cropPlantTime;

                int remainTime = cropInfo.matureTime - cropGrowupTime;

                textRemainTime.text = StaticFunction.Instance.GetRemainTimeString2(remainTime);
            }

            // Runs every frame, even when the crop is not growing, so the popup follows the land's
            // current screen position.
            AutoSetPosition();
        }
    }

    private void OnDisable()
    {
        QMsgDispatcher.UnRegisterLogicMsg(qMsgReceiver, QMsgType.Farm_Close_AccelerateCropsPanel, OnCloseAccelerateCropsPanel);

        QMsgDispatcher.UnRegisterLogicMsg(qMsgReceiver, QMsgType.Farm_Accelerate_FarmLand_Selected, OnAccelerateFarmLandSelected);
    }

    /// <summary>
    /// The click listener is added once in Start, so it is removed only here and not on disable.
    /// </summary>
    private void OnDestroy()
    {
        buttonAccelerate.onClick.RemoveListener(OnButtonAccelerateClick);
    }

    /// <summary>
    /// Every close path comes through here, so the open flag is always cleared before the object
    /// goes back to the pool.
    /// </summary>
    private void Close()
    {
        UIDataManager.Instance.isAccelerateCropsPanelOpen = false;

        XAssetPoolManager.Instance.ReturnObject(gameObject);
    }
}
