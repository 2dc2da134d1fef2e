/*
 * Keeps main-screen UI data in one lazily created shared instance: the red envelope's screen
 * position and the daily and target task states as JSON.
 */
using LitJson;
using UnityEngine;


public class MainUIDataManager
{
    private static MainUIDataManager instance;
    public static MainUIDataManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new MainUIDataManager();

            }
            return instance;
        }
    }

    public Vector2 MainPanel_RedEnvelopeScreenPosition; //主页红包的屏幕位置

    public JsonData dayTaskState;//每日任务状态
    public JsonData targetTaskState;//目标任务


    /// <summary>
    /// Private, so Instance is the only way to get an object.
    /// </summary>
    private MainUIDataManager()
    {

    }


}
