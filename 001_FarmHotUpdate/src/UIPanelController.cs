/*
 * Turns five button clicks into the cube messages handled by CubeController. Each click sends one
 * HotUpdateQMsgType name through QMsgDispatcher, with QMsgSender.Instance as sender and no
 * parameters. The buttons are found and wired in Start and unwired in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using QFramework;

namespace FarmHotUpdate
{
    class UIPanelController : MonoBehaviour
    {
        private Button buttonShow;
        private Button buttonHide;
        private Button buttonRotate;
        private Button buttonStop;
        private Button buttonDestory;

        void Awake()
        {
            Debug.LogError("UIPanelController Awake!!");
        }

        void Start()
        {
            // Looked up in Start rather than Awake, so these fields stay null until Start has run,
            // and OnDestroy relies on them being set.
            buttonShow = this.transform.GetChildByName("ButtonShow").GetComponent<Button>();
            buttonHide = this.transform.GetChildByName("ButtonHide").GetComponent<Button>();
            buttonRotate = this.transform.GetChildByName("ButtonRotate").GetComponent<Button>();
            buttonStop = this.transform.GetChildByName("ButtonStop").GetComponent<Button>();
            buttonDestory = this.transform.GetChildByName("ButtonDestory").GetComponent<Button>();
            buttonShow.onClick.AddListener(OnButtonShowClick);
            buttonHide.onClick.AddListener(OnButtonHideClick);
            buttonRotate.onClick.AddListener(OnButtonRotateClick);
            buttonStop.onClick.AddListener(OnButtonStopClick);
            buttonDestory.onClick.AddListener(OnButtonDestoryClick);
        }

        private void OnButtonShowClick()
        {
            // No parameters are sent, and CubeController's handlers do not read paramList.
            QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, HotUpdateQMsgType.HotUpdate_Cube_Show.ToString());
        }

        private void OnButtonHideClick()
        {
            QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, HotUpdateQMsgType.HotUpdate_Cube_Hide.ToString());
        }

        private void OnButtonRotateClick()
        {
            QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, HotUpdateQMsgType.HotUpdate_Cube_Rotate.ToString());
        }

        private void OnButtonStopClick()
        {
            QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, HotUpdateQMsgType.HotUpdate_Cube_Stop.ToString());
        }

        private void OnButtonDestoryClick()
        {
            // CubeController destroys itself on this message and unregisters its handlers in
            // OnDestroy, so later clicks on any of these buttons reach no handler of that cube.
            QMsgDispatcher.SendLogicMsg(QMsgSender.Instance, HotUpdateQMsgType.HotUpdate_Cube_Destory.ToString());
        }

        void OnDestroy()
        {
            // Matches the five AddListener calls in Start one for one.
            buttonShow.onClick.RemoveListener(OnButtonShowClick);
            buttonHide.onClick.RemoveListener(OnButtonHideClick);
            buttonRotate.onClick.RemoveListener(OnButtonRotateClick);
            buttonStop.onClick.RemoveListener(OnButtonStopClick);
            buttonDestory.onClick.RemoveListener(OnButtonDestoryClick);
        }

    }
}
