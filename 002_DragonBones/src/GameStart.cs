using UnityEngine;
using QFramework;

/// <summary>
/// The first scene's object: loads the tables, creates the managers and logs in; once the login
/// data that the views read in Awake and Start is in (config, props, tasks, red envelope), it
/// creates UIDataManager, the farm map and the UI root, which shows MainPanel.
/// </summary>
public class GameStart : MonoBehaviour, IMsgReceiver
{
    bool isUserPropIn;
    bool isGameShown;

    void Start()
    {
        DataManager.Instance.Init();
        // The managers live through scene loads; ILRuntimeManager loads the hot-update assembly
        // in its Awake.
        DontDestroyOnLoad(CreateFromPrefab("Prefabs/Root/Managers.prefab"));

        QMsgDispatcher.RegisterLogicMsg(this, QMsgType.user_prop, paramList => isUserPropIn = true);

        MusicManager.Instance.PlayMusic();
        HttpManager.Instance.StartLogin();
    }

    void Update()
    {
        // Task states that come later reach the views through RequestTaskDetailSuccess.
        if (isGameShown || !isUserPropIn || PlayerInfo.Instance.gameCfg == null
            || DataManager.Instance.taskInfoDic.Count == 0 || DataManager.Instance.currentRedEnvelopeInfo == null)
        {
            return;
        }
        isGameShown = true;

        gameObject.AddComponent<UIDataManager>();
        CreateFromPrefab("Prefabs/Root/Map.prefab");
        CreateFromPrefab("Prefabs/Root/UIRoot.prefab");
        XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/NewbieGuide/NewbieGuidePanel.prefab").transform.SetParent(MainUIManager.Instance.alertContainer, false);
        StartCoroutine(ShowServicePanel());
    }

    System.Collections.IEnumerator ShowServicePanel()
    {
        // MainUIManager's Start closes every popup, so the service panel waits a frame.
        yield return null;
        if (DataManager.Instance.lookedServiceAndPolicyFlag == 0)
        {
            MainUIManager.Instance.AddPopup(XAssetPoolManager.Instance.GetObject("Prefabs/MainUI/ServicePanel/ServicePanel.prefab"));
            DataManager.Instance.lookedServiceAndPolicyFlag = 1;
            DataManager.Instance.SaveLookedServiceAndPolicyFlag();
        }
    }

    GameObject CreateFromPrefab(string path)
    {
        return Instantiate(libx.Assets.LoadAsset(path, typeof(GameObject)).asset as GameObject);
    }
}
