/*
 * Shows the game's UI panels under three container transforms and acts as a singleton for other
 * scripts. Base panels are loaded by name through libx.Assets on first use, cached, and shown one
 * at a time. Popups come from XAssetPoolManager and are stacked in the popup container, while
 * short tips come from PoolManager and go into the alert container. Awake must run before Start,
 * because Start hides everything, shows the Main base panel and subscribes to the network-timeout
 * message, which OnDestroy removes. Reward and tip popups first write their display values into
 * UIDataManager and then fetch and place the pooled prefab.
 */
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using LitJson;
using UnityEngine.EventSystems;
using DG.Tweening;
using QFramework;


public class MainUIManager : MonoBehaviour,IMsgReceiver
{
    /// <summary>
    /// Assigned in Awake, so other scripts can use it from their Start onward; a second manager
    /// would overwrite it.
    /// </summary>
    public static MainUIManager Instance;
    public Camera UICamera;
    public Transform alertContainer;                //强提示父节点
    public Transform basePanelContainer;            //基础界面父节点
    public Transform popupPanelContainer;           //弹窗口界面父节点

    public Vector2 redEnvelopeScreenPosition;   //红包屏幕位置 主界面右上角
    public Vector2 diamondScreenPosition;   //钻石 屏幕位置 主界面右上角
    public Vector2 expScreenPosition;   //经验值屏幕位置 主界面右上角

    //基础界面字典
    private Dictionary<string, GameObject> basePanelDic;

    /// <summary>
    /// Fetched through PoolManager rather than libx or XAssetPoolManager, so unlike the other
    /// prefab paths here it has no ".prefab" suffix.
    /// </summary>
    private string tipsPanelDir  = "Prefabs/Alert/TipsPanel";        //提示界面路径

    private void Awake()
    {
        Instance = this;
        basePanelDic = new Dictionary<string, GameObject>();
    }

    private void Start()
    {
        //初始化所有界面
        CloseAllPopupPanel();
        // Awake has just created an empty cache, so this hides nothing on the first run; the real
        // work is loading MainPanel on the next line.
        CloseAllBasePanel();
        ShowBasePanel(MainBasePanelType.Main);

        QMsgDispatcher.RegisterLogicMsg(this, QMsgType.NetworkTimeOut, OnNetworkTimeOut);
    }

    //关闭所有基础面板
    public void CloseAllBasePanel()
    {
        // Only panels already loaded into the cache are hidden. SetActive does not change the
        // dictionary, so iterating its keys here is allowed.
        foreach (string itemKey in basePanelDic.Keys)
        {
            basePanelDic[itemKey].SetActive(false);
        }
    }

    /// <summary>
    /// Any enum value without a case gives null, which ShowBasePanel treats as "hide all, show
    /// nothing".
    /// </summary>
    string GetBasePanelNameByType(MainBasePanelType type)
    {
        switch(type)
        {
            case MainBasePanelType.Main:
                return "MainPanel";
            case MainBasePanelType.Stage:
                return "StagePanel";
            default:
                break;
        }
        return null;
    }

    /// <summary>
    /// The cache is checked first, so each base panel is instantiated at most once, for example
    /// "Main" becomes "Prefabs/MainUI/MainPanel.prefab" only on its first request. A failed load is
    /// not cached, so the next call tries to load it again.
    /// </summary>
    GameObject GetBasePanelByName(string basePanelName)
    {
        if (basePanelDic.ContainsKey(basePanelName))
        {
            return basePanelDic[basePanelName];
        }
        GameObject basePanelPrefab = libx.Assets.LoadAsset("Prefabs/MainUI/" + basePanelName + ".prefab", typeof(GameObject)).asset as GameObject;
        if (basePanelPrefab == null)
        {
            return null;
        }

        GameObject basePanel = Instantiate(basePanelPrefab);
        // Passing false keeps local values and not the world position, so the reset below is
        // applied relative to the container. The zero offsets then put the panel's edges on its
        // anchors, so with stretched anchors it fills the container.
        basePanel.transform.SetParent(basePanelContainer, false);
        basePanel.transform.localPosition = Vector3.zero;
        basePanel.transform.localScale = Vector3.one;
        (basePanel.transform as RectTransform).offsetMin = Vector2.zero;
        (basePanel.transform as RectTransform).offsetMax = Vector2.zero;
        basePanelDic[basePanelName] = basePanel;
        return basePanel;
    }
    //展示基础面板
    public void ShowBasePanel(MainBasePanelType type)
    {
        CloseAllBasePanel();
        string basePanelName = GetBasePanelNameByType(type);

        ShowBasePanel(basePanelName);
    }

    /// <summary>
    /// Every cached panel is hidden before the lookup, so a null name or a failed load leaves no
    /// base panel visible.
    /// </summary>
    public void ShowBasePanel(string basePanelName)
    {
        CloseAllBasePanel();
        if (basePanelName == null)
        {
            return;
        }
        GameObject basePanel = GetBasePanelByName(basePanelName);
        if(basePanel != null)
        {
            basePanel.SetActive(true);
        }
        
    }

    /// <summary>
    /// 添加弹出界面
    /// </summary>
    /// <param name="Prefab">弹出界面预制体</param>
    public void addPopupPanel(GameObject Prefab)
    {
        // Creates a fresh copy instead of taking one from a pool. SetAsLastSibling makes uGUI draw
        // it above the popups added before it.
        GameObject popupPanel = GameObject.Instantiate(Prefab);
        popupPanel.transform.SetParent(popupPanelContainer, false);
        popupPanel.transform.localPosition = new Vector3(0, 0, 0);
        popupPanel.transform.localScale = new Vector3(1, 1, 1);
        popupPanel.transform.SetAsLastSibling();
    }

    /// <summary>
    /// 将已创建的界面放入弹出界面父节点
    /// </summary>
    /// <param name="popupPanel">已创建的弹出界面</param>
    public  void AddPopup(GameObject popupPanel)
    {
        // Same placement as addPopupPanel but for an instance the caller already created; the caller
        // still owns creating it.
        popupPanel.transform.SetParent(popupPanelContainer, false);
        popupPanel.transform.localPosition = new Vector3(0, 0, 0);
        popupPanel.transform.localScale = new Vector3(1, 1, 1);
        popupPanel.transform.SetAsLastSibling();
    }

    public void CloseAllPopupPanel()
    {
        // Backwards, since a popup returned to the pool leaves the container.
        for (int i = popupPanelContainer.childCount - 1; i >= 0; i--)
        {
            XAssetPoolManager.Instance.ReturnObject(popupPanelContainer.GetChild(i).gameObject);
        }
    }

    public void ShowPopupPanel(string popupPanelName)
    {

    }

    public void HidePopupPanel(string popupPanelName)
    {

    }

 
    /// <summary>
    /// The tip is stretched to fill alertContainer, and its text is handed to
    /// TipsPanelController.SetTips; with no argument the text is an empty string.
    /// </summary>
    public void ShowTips(string tips = "")
    {
        GameObject tipsPanel = PoolManager.Instance.GetObject(tipsPanelDir);
        tipsPanel.transform.SetParent(alertContainer);
        tipsPanel.transform.localScale = Vector3.one;
        tipsPanel.transform.localPosition = Vector3.zero;
        tipsPanel.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
        tipsPanel.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
        tipsPanel.GetComponent<TipsPanelController>().SetTips(tips);
    }

    //网络连接超时
    private void OnNetworkTimeOut(params object[] paramList)
    {
        // The OK button calls OkAlertHander, which asks HttpDriver to restart its JSON data
        // request.
        AlertManager.Instance.ShowAlert("网络连接超时！", AlertType.Ok, OkAlertHander);
    }
    private void OkAlertHander()
    {
        HttpDriver.Instance.RestartJsonDataRequest();
    }
    public void ShowAwardPanel(float num)
    {
        RewardInfo rewardInfo = new RewardInfo();
        // Always tagged as PlayerAttribute.Gold, and that ID then goes through
        // GetGatherCropsRewardTypeFromID.
        rewardInfo.rewardID = PlayerAttribute.Gold;
        rewardInfo.rewardNum = num;
        ShowGatherCropsSuccessPanel(rewardInfo);
    }

    public void ShowGatherCropsSuccessPanel(RewardInfo rewardInfo)
    {
        UIDataManager.Instance.gatherCropsRewardType = GetGatherCropsRewardTypeFromID(rewardInfo.rewardID);
        // The cast truncates toward zero, so a reward of 12.7 is shown as 12.
        UIDataManager.Instance.gatherCropsRewardCount = (int)rewardInfo.rewardNum;
        GameObject popupPanel = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/PlantCrops/GatherCropsSuccessPanel.prefab");
        MainUIManager.Instance.AddPopup(popupPanel);
    }

    //从itemID转换成现金红包、钻石、经验值
    private GatherCropsRewardType GetGatherCropsRewardTypeFromID(int itemID)
    {
        // Reward ID 200 gives Diamond and 1 gives Exp; every other ID falls through to
        // RedEnvelope.
        if(itemID == 200)
        {
            return GatherCropsRewardType.Diamond;
        }else if(itemID == 1)
        {
            return GatherCropsRewardType.Exp;
        }
        return GatherCropsRewardType.RedEnvelope;
    }

    /// <summary>
    /// The title defaults to a fixed greeting when the caller gives none.
    /// </summary>
    public void ShowHappyTipPanel(string tipStr, string titleStr = "温馨提示")
    {
        UIDataManager.Instance.happyTipStr = tipStr;
        UIDataManager.Instance.happyTipTitleStr = titleStr;
        GameObject popupPanel = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/HappyTip/HappyTipPanel.prefab");
        MainUIManager.Instance.AddPopup(popupPanel);
    }

    public void ShowPlantRewardTipPanel(RewardInfo rewardInfo)
    {
        UIDataManager.Instance.plantRewardInfo = rewardInfo;
        GameObject popupPanel = XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/HappyTip/PlantRewardTipPanel.prefab");
        MainUIManager.Instance.AddPopup(popupPanel);
    }

    void updateGold()
    {
    }

    public void closeAwardPanel()
    {
    }
    private void OnDestroy()
    {
        // Removes the subscription that Start made.
        QMsgDispatcher.UnRegisterLogicMsg(this, QMsgType.NetworkTimeOut, OnNetworkTimeOut);
    }
}
