using UnityEngine;
using TMPro;

public class FlyTextController : MonoBehaviour
{
    private TextMeshProUGUI text;
    private TextMeshProUGUI text1; // 黑色文字
    int frameCount = 0;

    /// <summary>
    /// Requires a child named "FlyText1" holding a TextMeshProUGUI.
    /// </summary>
    void Awake()
    {
        text = gameObject.GetComponent<TextMeshProUGUI>();
        text1 = this.transform.GetChildByName("FlyText1").GetComponent<TextMeshProUGUI>();
    }

    // A text taken from the pool again grows from the start.
    void OnEnable()
    {
        frameCount = 0;
    }

    /// <summary>
    /// Both text layers get the same string and colour.
    /// </summary>
    public void SetText(string str, Color textColor)
    {
        text.text = str;
        text.color = textColor;
        
        text1.text = str;
        text1.color = textColor;
    }

    void Update()
    {
        // For frames 0 to 20 the text grows 0.01 per frame, 0.21 in total. After that it rises 1
        // unit and loses 0.01 alpha per frame.
        if (frameCount <= 20)
        {
            transform.localScale += new Vector3(0.01f, 0.01f, 0.01f);
        }
        else {
            (transform as RectTransform).anchoredPosition += new Vector2(0, 1.0f);
            // Starting from alpha 1, both layers take about 100 frames to fade before the text
            // returns to the pool. Only the main text's alpha is checked.
            if (text.color.a > 0)
            {
                text.color = new Color(text.color.r, text.color.g, text.color.b, text.color.a - 0.01f);
                text1.color = new Color(text1.color.r, text1.color.g, text1.color.b, text.color.a);
            }
            else {
                PoolManager.Instance.ReturnObject(gameObject);
            }
        }

        frameCount++;
    }
}
