using UnityEngine;

/// <summary>
/// The farm worker on the main panel; its hand points at the next thing to do.
/// </summary>
public class worker : MonoBehaviour
{
    public static worker Instance;

    void Awake()
    {
        Instance = this;
    }

    public void showHand()
    {
        transform.GetChildByName("hand").gameObject.SetActive(true);
    }
}
