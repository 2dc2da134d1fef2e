using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

/// <summary>
/// Pooled notice that holds for holdTime seconds from enable, then drifts up and fades, then goes
/// back to the pool.
/// </summary>
public class TipsPanelController : MonoBehaviour
{

    public TMP_Text textTips;
    Transform content;
    float startTime;
    float holdTime = 1.5f;
    int state;
    CanvasGroup canvasGroup;

    private void Awake()
    {
        content = transform.GetChildByName("Content");
        canvasGroup = this.GetComponent<CanvasGroup>();
    }

    private void OnEnable()
    {
        content.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        content.DOScale(new Vector3(1, 1, 1), 1).SetEase(Ease.OutElastic);
        // Reset on every enable, because a pooled instance keeps the state, alpha and position
        // left by its last fade.
        startTime = Time.time;
        state = 0;
        canvasGroup.alpha = 1;
        this.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }
    // Use this for initialization
    void Start()
    {
        
    }
	
	// Update is called once per frame
	void Update () {
        if (state == 0)
        {
            if(Time.time-startTime> holdTime)
            {
                content.localScale = new Vector3(1, 1, 1);
                state = 1;
            }
        }
        else if(state==1)
        {
            // Stepped per frame, not per second: 10 units up and 0.05 alpha each frame, so the
            // fade lasts about 20 frames at any frame rate.
            this.GetComponent<RectTransform>().anchoredPosition = this.GetComponent<RectTransform>().anchoredPosition + new Vector2(0, 10);
            canvasGroup.alpha = canvasGroup.alpha - 0.05f;
            if (canvasGroup.alpha <= 0)
            {
                canvasGroup.alpha = 0;
                PoolManager.Instance.ReturnObject(this.gameObject);
            }
        }
	}

    public void SetTips (string tips)
    {
        textTips.text = tips;
    }
}
