/*
 * Animates pooled reward icons from this object to a target point in its UI space, and can later
 * float a value text at that point. The public reward methods convert a screen position to local
 * coordinates, pick a sprite, and call one of two flights. FlyIcon releases icons one after
 * another along a bent path. FlyIcon2 bursts them all outward at once, then curves each one to the
 * target. Every icon comes from PoolManager, is parented to FlyIconContainer, is moved with
 * DOTween and goes back to the pool on arrival. The shared AudioSource plays at both launch and
 * arrival.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

// 移动飞行图标
public class FlyIconManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the manager that woke most recently is the one reached here.
    /// </summary>
    public static FlyIconManager Instance;

    private string flyIconDir = "Prefabs/FlyIcon/FlyIcon";
    private string flyTextDir = "Prefabs/FlyIcon/FlyText";

    /// <summary>
    /// Found by child name in Start. Every icon and text is parented to it, so it must be resolved
    /// before the first flight.
    /// </summary>
    private RectTransform flyIconContainer;
    public Camera uiCamera;
    /// <summary>
    /// Replaced in Awake by the AudioSource on this GameObject, whatever the Inspector held.
    /// </summary>
    public AudioSource diamondAudio;

    /// <summary>
    /// Each end position is written by a reward call and read by its delayed text method 1.5 s
    /// later. A second call of the same kind within that time replaces both values before the first
    /// text appears.
    /// </summary>
    private Vector2 flyRedEnvelopeEndPosition = Vector2.zero;
    private Vector2 flyStarEndPosition = Vector2.zero;
    private Vector2 flyDiamondEndPosition = Vector2.zero;

    private float flyRedEnvelopeCount = 0;
    private float flyStarCount = 0;
    private float flyDiamondCount = 0;

    void Awake()
    {
        Instance = this;
        diamondAudio = gameObject.GetComponent<AudioSource>();
    }

    void Start()
    {
        flyIconContainer = this.transform.GetChildByName("FlyIconContainer") as RectTransform;
    }

    /// <summary>
    /// Schedules iconNum single flights 0.05 s apart, so 5 icons launch at 0, 0.05, 0.1, 0.15 and
    /// 0.2 s. An iconNum of 0 or less flies nothing.
    /// </summary>
    public void FlyIcon(Sprite iconSprite, Vector2 iconSize, Vector2 startPosition, Vector2 endPosition, float duration, int iconNum, float range = 0.3f, bool isRotating = true)
    {
        // The offsets cycle through 3r, -r, r and -3r. With range 0.1 they are 0.3, -0.1, 0.1 and
        // -0.3, which puts the path's middle point at 65%, 45%, 55% and 35% of the x distance.
        for (int i = 0; i < iconNum; i++) {
            float offset = 0.5f;
            if (i % 4 == 0) {
                offset = range * 3;
            } else if (i % 4 == 1) {
                offset = -range;
            } else if (i % 4 == 2) {
                offset = range;
            } else if (i % 4 == 3) {
                offset = -range * 3;
            }
            // The handle and offset are declared inside the loop, so each delayed closure keeps
            // the values of its own iteration.
            vp_Timer.Handle Timer = new vp_Timer.Handle();
            vp_Timer.In(0.05f * i, () => {
                Timer.Cancel();
                FlySingleIcon(iconSprite,iconSize,startPosition,endPosition,duration,offset,isRotating);
            }, Timer);
        }
    }

    private void FlySingleIcon(Sprite iconSprite, Vector2 iconSize, Vector2 startPosition, Vector2 endPosition, float duration, float offset, bool isRotating = true)
    {
        PlayDiamondAudio();

        // A pooled object may keep the state of its last flight, so parent, position, scale,
        // sprite and spin flag are all set again here.
        GameObject flyIcon = PoolManager.Instance.GetObject(flyIconDir);
        flyIcon.transform.SetParent(flyIconContainer);
        flyIcon.transform.localPosition = Vector3.zero;
        flyIcon.transform.localScale = Vector3.one;
        flyIcon.GetComponent<Image>().sprite = iconSprite;
        flyIcon.GetComponent<FlyIconController>().isRotate = isRotating;

        (flyIcon.transform as RectTransform).sizeDelta = iconSize;
        (flyIcon.transform as RectTransform).anchoredPosition = startPosition;

        // The path runs from this manager's local position, through the bent middle point, to the
        // target. It uses Catmull-Rom at resolution 10 with a linear ease.
        Vector3[] waypoints = new Vector3[3];
        waypoints[0] = this.transform.localPosition;
        float randomRange = UnityEngine.Random.Range(-offset, offset);
        // The curve's middle point sits (1 + offset) / 2 of the way along x, and halfway along y.
        // With offset 0.9 it is at 95% of x; with -0.9 it is at 5%.
        waypoints[1] = new Vector3(this.transform.localPosition.x + (endPosition.x - this.transform.localPosition.x) * (1 +  offset) / 2, (endPosition.y + this.transform.localPosition.y) / 2, 0);
        waypoints[2] = new Vector3(endPosition.x, endPosition.y, 0);

        flyIcon.transform.DOLocalPath(waypoints, duration, PathType.CatmullRom, PathMode.Full3D, 10, null).SetEase(Ease.Linear).OnComplete(() => {
            FlyIconEnd(flyIcon);
        });
    }

    /// <summary>
    /// Plays the sound a second time, on arrival, and hands the icon back to the pool.
    /// </summary>
    private void FlyIconEnd(GameObject flyIcon)
    {
        PlayDiamondAudio();
        PoolManager.Instance.ReturnObject(flyIcon);
    }

    // 偏离式飞行
    public void FlyIcon2(Sprite iconSprite, Vector2 iconSize, Vector2 startPosition, Vector2 endPosition, float duration, int iconNum, float range = 0.3f, bool isRotating = true)
    {
        // All icons launch in the same frame. The spread comes only from each icon's random burst
        // point and random bend.
        for (int i = 0; i < iconNum; i++) {
            FlySingleIcon2(iconSprite, iconSize, startPosition, endPosition, duration, range, isRotating);
        }
    }

    private void FlySingleIcon2(Sprite iconSprite, Vector2 iconSize, Vector2 startPosition, Vector2 endPosition, float duration, float range, bool isRotating = true)
    {
        PlayDiamondAudio();

        GameObject flyIcon = PoolManager.Instance.GetObject(flyIconDir);
        flyIcon.transform.SetParent(flyIconContainer);
        flyIcon.transform.localPosition = Vector3.zero;
        flyIcon.transform.localScale = Vector3.one;
        flyIcon.GetComponent<Image>().sprite = iconSprite;
        flyIcon.GetComponent<FlyIconController>().isRotate = isRotating;

        (flyIcon.transform as RectTransform).sizeDelta = iconSize;
        (flyIcon.transform as RectTransform).anchoredPosition = startPosition;

        //飞爆炸范围
        int randomRotation = UnityEngine.Random.Range(0, 360);
        // Unity's integer Random.Range excludes its maximum. The burst therefore goes 10–299 units
        // at an angle of 0–359 degrees from this manager's position.
        int randomDistance = UnityEngine.Random.Range(10, 300);
        Vector3 step1EndPosition = this.transform.localPosition + new Vector3(randomDistance * Mathf.Cos(randomRotation * Mathf.Deg2Rad), randomDistance * Mathf.Sin(randomRotation * Mathf.Deg2Rad), 0);

        //飞出爆炸轨迹
        flyIcon.transform.localPosition = this.transform.localPosition;

        // The sequence plays a fixed 0.3 s burst, then the curved path, then the arrival callback.
        Sequence tween = DOTween.Sequence();

        //默认0.3s爆出，速度一致
        tween.Append(flyIcon.transform.DOLocalMove(step1EndPosition, 0.3f));

        //计算正确的轨迹
        float randomRange = UnityEngine.Random.Range(-range, range);
        // The second leg's time is scaled by how much distance is left. If the burst point is 300
        // units from the target and the manager is 600, a duration of 0.5 gives 0.25 s.
        float flyTime = duration * Vector3.Distance(step1EndPosition, endPosition) / Vector3.Distance(this.transform.localPosition, endPosition);

        // The middle point lies (1 + randomRange) / 2 of the way along x from the burst point.
        // With range 0.8 that is anywhere from 10% to 90%.
        Vector3 step2EndPosition = new Vector3(step1EndPosition.x + (endPosition.x - step1EndPosition.x) * (1 + randomRange) / 2, (endPosition.y + step1EndPosition.y) / 2, 0);
        Vector3[] waypoints = new Vector3[3];
        waypoints[0] = step1EndPosition;
        waypoints[1] = step2EndPosition;
        waypoints[2] = endPosition;

        var tweenStep2 = flyIcon.transform.DOLocalPath(waypoints, flyTime, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.Linear);
        tween.Append(tweenStep2);

        // Runs only after both the burst and the path have finished.
        tween.AppendCallback(() =>
        {
            FlyIconEnd2(flyIcon);
        });
    }

    private void FlyIconEnd2(GameObject flyIcon)
    {
        PlayDiamondAudio();
        PoolManager.Instance.ReturnObject(flyIcon);
    }

    /// <summary>
    /// 将世界坐标转换为UGUI的局部坐标系下的坐标
    /// </summary>
    /// <param name="worldPosition"></param>
    /// <returns></returns>
    public Vector2 WorldToUIPosition(Vector3 worldPosition)
    {
        // Projects the world point to the screen through uiCamera. The screen point is then mapped
        // into this object's RectTransform space, relative to its pivot.
        Vector2 screenPosition = RectTransformUtility.WorldToScreenPoint(this.uiCamera, worldPosition);

        Vector2 position;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(this.transform as RectTransform, screenPosition, this.uiCamera, out position);

        return position;
    }

    /// <summary>
    /// 将屏幕坐标转换为UGUI的局部坐标系下的坐标
    /// </summary>
    /// <param name="screenPosition"></param>
    /// <returns></returns>
    public Vector2 ScreenToUIPosition(Vector2 screenPosition)
    {
        Vector2 position;
        // The boolean result is ignored, so the out value is returned as it stands.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(this.transform as RectTransform, screenPosition, this.uiCamera, out position);

        return position;
    }

    /// <summary>
    /// 飞红包图标
    /// </summary>
    /// <param name="targetScreenPosition"> 屏幕坐标</param>
    /// <param name="redEnvelopeCount"> 获得多少红包</param>
    public void FlyRedEnvelopeIcon(Vector2 targetScreenPosition, float redEnvelopeCount = 0)
    {
        // Keeps the target and count for the delayed text, then flies 30 icons of 69×78 units with
        // range 0.8 and no spin.
        Vector2 targetPosition = Instance.ScreenToUIPosition(targetScreenPosition);

        flyRedEnvelopeEndPosition = targetPosition;
        flyRedEnvelopeCount = redEnvelopeCount;

        Sprite redEnvelopeSprite = ResourceManager.Instance.GetSprite("Texture/Icon/redPacket");
        this.FlyIcon2(redEnvelopeSprite, new Vector2(69, 78), Vector2.zero, targetPosition, 0.5f, iconNum:30, 0.8f, false);

        // Invoke finds the method by its name string, so renaming ShowRedEnvelopeIconFlyText would
        // silently stop the text from appearing.
        Invoke("ShowRedEnvelopeIconFlyText", 1.5f);
    }

    /// <summary>
    /// 奖励的红包数值文本飘动
    /// </summary>
    void ShowRedEnvelopeIconFlyText()
    {
        // The default count of 0 shows no text. A float count is written as it converts, so 2.5
        // shows "+2.5".
        if (flyRedEnvelopeCount > 0) {
            ShowFlyText(flyRedEnvelopeEndPosition, "+" + flyRedEnvelopeCount, new Color(1,1,1,1));
        }
    }

    private void PlayDiamondAudio()
    {
        // There is only one AudioSource, and Play restarts its clip. Thirty icons launched in one
        // frame therefore sound as a single play.
        diamondAudio.Play();
    }

    /// <summary>
    /// Places a pooled text at the given local position. Its FlyTextController then handles the
    /// growth, the drift, the fade and the return to the pool.
    /// </summary>
    public void ShowFlyText(Vector2 position, string text, Color textColor)
    {
        Debug.LogError("ShowFlyText");
        GameObject flyText = PoolManager.Instance.GetObject(flyTextDir);
        flyText.transform.SetParent(flyIconContainer);
        flyText.transform.localPosition = Vector3.zero;
        (flyText.transform as RectTransform).anchoredPosition = position;
        flyText.transform.localScale = Vector3.one;
        flyText.GetComponent<FlyTextController>().SetText(text, textColor);
    }

    /// <summary>
    /// 飞经验图标
    /// </summary>
    /// <param name="targetScreenPosition"> 屏幕坐标</param>
    public void FlyExpIcon(Vector2 targetScreenPosition)
    {
        Vector2 targetPosition = Instance.ScreenToUIPosition(targetScreenPosition);

        Sprite expSprite = ResourceManager.Instance.GetSprite("Texture/Icon/expIcon");
        // Uses FlyIcon with 5 icons and range 0.1. It stores no count and shows no text.
        this.FlyIcon(expSprite, new Vector2(80, 78), Vector2.zero, targetPosition, 0.8f, 5, 0.1f, false);
    }


    /// <summary>
    /// 飞五星图标
    /// </summary>
    /// <param name="targetScreenPosition"> 屏幕坐标</param>
    public void FlyStarIcon(Vector2 targetScreenPosition, float starCount = 0)
    {
        Vector2 targetPosition = Instance.ScreenToUIPosition(targetScreenPosition);

        flyStarEndPosition = targetPosition;
        flyStarCount = starCount;

        Sprite expSprite = ResourceManager.Instance.GetSprite("Texture/Icon/expIcon");
        // Same burst flight and delayed text as the red envelope, with an 80×78 sprite.
        this.FlyIcon2(expSprite, new Vector2(80, 78), Vector2.zero, targetPosition, 0.5f, iconNum:30, 0.8f, false);

        Invoke("ShowStarIconFlyText", 1.5f);
    }

    /// <summary>
    /// “五星提升”数值文本飘动
    /// </summary>
    void ShowStarIconFlyText()
    {
        if (flyStarCount > 0)
        {
            ShowFlyText(flyStarEndPosition, "+" + flyStarCount, new Color(1, 1, 1, 1));
        }
    }

    /// <summary>
    /// 飞60小时天道酬勤的钻石的数值文本飘动
    /// </summary>
    /// <param name="targetScreenPosition"> 屏幕坐标</param>
    public void FlyDiamondIcon(Vector2 targetScreenPosition, float diamondCount = 0)
    {
        Vector2 targetPosition = Instance.ScreenToUIPosition(targetScreenPosition);

        flyDiamondEndPosition = targetPosition;
        flyDiamondCount = diamondCount;

        Sprite diamondSprite = ResourceManager.Instance.GetSprite("Texture/Icon/smallDiamondIcon");
        // Same burst flight as the other reward methods, with a 78×65 diamond sprite.
        this.FlyIcon2(diamondSprite, new Vector2(78, 65), Vector2.zero, targetPosition, 0.5f, iconNum:30, 0.8f, false);

        Invoke("ShowDiamondIconFlyText", 1.5f);
    }

    /// <summary>
    /// Reads the values last stored by FlyDiamondIcon. A count of 0 shows nothing.
    /// </summary>
    void ShowDiamondIconFlyText()
    {
        if (flyDiamondCount > 0)
        {
            ShowFlyText(flyDiamondEndPosition, "+" + flyDiamondCount, new Color(1, 1, 1, 1));
        }
    }
}
