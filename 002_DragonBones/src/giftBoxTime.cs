using TMPro;
using UnityEngine;

/// <summary>
/// The main panel's gift box; shows how many boxes are left today.
/// </summary>
public class giftBoxTime : MonoBehaviour
{
    public static giftBoxTime Instance;

    TextMeshProUGUI textCount;

    void Awake()
    {
        Instance = this;
        textCount = transform.GetChildByName("TextCount").GetComponent<TextMeshProUGUI>();
    }

    public void init()
    {
        textCount.text = PlayerInfo.Instance.boxCount.ToString();
    }
}
