/*
 * Returns its own panel object to the pool when Close runs.
 */
using UnityEngine;

public class WaitingPanelController : MonoBehaviour
{
    public void Close ()
    {
        PoolManager.Instance.ReturnObject(this.gameObject); 
    }
}
