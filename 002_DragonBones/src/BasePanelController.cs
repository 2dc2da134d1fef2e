using UnityEngine;

/// <summary>
/// Base of the panels that show and hide themselves.
/// </summary>
public class BasePanelController : MonoBehaviour
{
    public virtual void Show()
    {
    }

    public virtual void Hide()
    {
    }
}
