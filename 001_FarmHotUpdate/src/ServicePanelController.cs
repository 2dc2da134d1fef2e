/*
 * Shows a pooled popup that scales in each time it is enabled and returns itself to
 * XAssetPoolManager when closed. Awake finds the widgets, and Unity runs it before the first
 * OnEnable that uses them. Each enable plays a DOTween sequence from scale 0.4 up to 1.1 over 0.3,
 * then back to 1 over 0.1. It also resets the scroll content's anchored position to zero, which
 * requires ScrollContent to carry a RectTransform.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace FarmHotUpdate
{
    class ServicePanelController : MonoBehaviour
    {
        private Button buttonClose;
        private Transform content;
        private Transform scrollContent;
        void Awake()
        {
            Debug.LogError("ServicePanelController Awake!!");
            buttonClose = base.transform.GetChildByName("ButtonClose").GetComponent<Button>();

            content = base.transform.GetChildByName("Content");

            scrollContent = base.transform.GetChildByName("ScrollContent");
        }

        void OnEnable()
        {
            content.localScale = new Vector3(0.4f, 0.4f, 0.4f);
            Sequence s = DOTween.Sequence();
            s.Append(content.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.3f));
            s.Append(content.DOScale(new Vector3(1f, 1f, 1f), 0.1f));

            (scrollContent as RectTransform).anchoredPosition = Vector3.zero;
        }

        void Start()
        {
            Debug.LogError("ServicePanelController Start!!");
            buttonClose.onClick.AddListener(OnButtonCloseClick);
        }

        void OnButtonCloseClick()
        {
            XAssetPoolManager.Instance.ReturnObject(gameObject);
        }

        void OnDisable()
        {
            // This value does not persist, because OnEnable sets the scale to 0.4 as soon as the
            // panel is shown again.
            content.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            Debug.LogError("ServicePanelController OnDisable!!");
        }

        void OnDestroy()
        {
            buttonClose.onClick.RemoveListener(OnButtonCloseClick);
            Debug.LogError("ServicePanelController OnDestory!!");
        }
    }
}
