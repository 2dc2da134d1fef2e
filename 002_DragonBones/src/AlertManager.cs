/*
 * Scene-wide access point for pop-up UI. Awake stores the component in the static Instance, so it
 * must run before any caller uses Instance. ShowTips and ShowAlert each take a panel prefab from
 * PoolManager by resource path, place it under this transform with reset scale and position, and
 * pass the text on to that panel's controller. The waiting panel is a fixed scene object that is
 * only switched on and off.
 */
using UnityEngine;

public class AlertManager : MonoBehaviour
{
    public static AlertManager Instance;

    public GameObject waitingPanel;
    string tipsPanelDir = "Prefabs/Alert/TipsPanel";
    string alertPanelDir = "Prefabs/Alert/AlertPanel";
    // Use this for initialization
    void Awake()
    {
        Instance = this;
    }
    public void ShowTips(string tips = "")
    {
        GameObject obj = PoolManager.Instance.GetObject(tipsPanelDir);
        // The panel is detached and then parented here, which reattaches it under this transform
        // each time it leaves the pool; zero offsets make it cover its parent exactly when its
        // anchors stretch.
        obj.transform.SetParent(null);
        obj.transform.SetParent(this.transform);
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        obj.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
        obj.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);

        obj.GetComponent<TipsPanelController>().SetTips(tips);
    }
    public void ShowAlert(string content, AlertType alertType = AlertType.Ok,AlertCallBack okCallBack=null,AlertCallBack cancelCallBack=null)
    {
        GameObject obj = PoolManager.Instance.GetObject(alertPanelDir);
        obj.transform.SetParent(null);
        obj.transform.SetParent(this.transform);
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        obj.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
        obj.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
        obj.GetComponent<AlertPanelController>().SetAlert(content,alertType, okCallBack, cancelCallBack);

    }

    public void ShowWaiting()
    {
        // The waiting panel is not pooled, so calling this twice shows a single panel, and one
        // CloseWaiting hides it.
        waitingPanel.SetActive(true);
    }
    public void CloseWaiting()
    {
        waitingPanel.SetActive(false);
    }
}
