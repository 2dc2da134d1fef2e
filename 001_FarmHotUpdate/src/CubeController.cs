/*
 * Drives a cube from string messages. Awake creates the QMsgReceiver, Start registers five
 * handlers on QMsgDispatcher keyed by the HotUpdateQMsgType names, and OnDestroy removes the same
 * five. Show and Hide toggle the GameObject, Rotate and Stop flip the flag that Update reads, and
 * the last message destroys the object. Registration is removed only in OnDestroy and not in
 * OnDisable, so the handlers stay registered while the cube is hidden.
 */
using UnityEngine;
using QFramework;
using UnityEngine.UI;

namespace FarmHotUpdate
{
    /// <summary>
    /// Each member's ToString() is the message key, so sender and receiver stay matched only while
    /// both build their keys from this enum.
    /// </summary>
    public enum HotUpdateQMsgType
    {
        HotUpdate_Cube_Show,
        HotUpdate_Cube_Hide,
        HotUpdate_Cube_Rotate,
        HotUpdate_Cube_Stop,
        HotUpdate_Cube_Destory,
    }

    class CubeController : MonoBehaviour
    {

        /// <summary>
        /// True by default, so the cube spins from its first frame until a stop message arrives.
        /// </summary>
        private bool isRotating = true;
        private QMsgReceiver msgReceiver = null;
        void Awake()
        {
            isRotating = true;

            // Created in Awake because Start passes it to every registration, and Unity runs Awake
            // before Start.
            msgReceiver = new QMsgReceiver();
            Debug.LogError("CubeController Awake!");
        }
        void Start()
        {
            Debug.LogError("CubeController Start!");

            QMsgDispatcher.RegisterLogicMsg(msgReceiver, HotUpdateQMsgType.HotUpdate_Cube_Show.ToString(), OnCubeShow);
            QMsgDispatcher.RegisterLogicMsg(msgReceiver, HotUpdateQMsgType.HotUpdate_Cube_Hide.ToString(), OnCubeHide);
            QMsgDispatcher.RegisterLogicMsg(msgReceiver, HotUpdateQMsgType.HotUpdate_Cube_Rotate.ToString(), OnCubeRotate);
            QMsgDispatcher.RegisterLogicMsg(msgReceiver, HotUpdateQMsgType.HotUpdate_Cube_Stop.ToString(), OnCubeStop);
            QMsgDispatcher.RegisterLogicMsg(msgReceiver, HotUpdateQMsgType.HotUpdate_Cube_Destory.ToString(), OnCubeDestroy);
        }

        private void OnCubeShow(params object[] paramList)
        {
            this.gameObject.SetActive(true);
        }
        private void OnCubeHide(params object[] paramList)
        {
            this.gameObject.SetActive(false);
        }
        private void OnCubeRotate(params object[] paramList)
        {
            isRotating = true;
        }
        private void OnCubeStop(params object[] paramList)
        {
            isRotating = false;
        }
        private void OnCubeDestroy(params object[] paramList)
        {
            // OnDestroy unregisters the handlers.
            Destroy(this.gameObject);
        }


        void Update()
        {
            if (isRotating == true)
            {
                // Turns 2 degrees about the local up axis on each frame.
                this.transform.Rotate(Vector3.up, 2);
            }
        }

        void OnEnable()
        {
            Debug.LogError("CubeController OnEnable!");
        }

        void OnDisable()
        {
            Debug.LogError("CubeController OnDisable!");
        }
        void OnDestroy()
        {
            // Must list the same key and handler pairs as Start so that none stays registered
            // after the cube is destroyed.
            QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, HotUpdateQMsgType.HotUpdate_Cube_Show.ToString(), OnCubeShow);
            QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, HotUpdateQMsgType.HotUpdate_Cube_Hide.ToString(), OnCubeHide);
            QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, HotUpdateQMsgType.HotUpdate_Cube_Rotate.ToString(), OnCubeRotate);
            QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, HotUpdateQMsgType.HotUpdate_Cube_Stop.ToString(), OnCubeStop);
            QMsgDispatcher.UnRegisterLogicMsg(msgReceiver, HotUpdateQMsgType.HotUpdate_Cube_Destory.ToString(), OnCubeDestroy);
            Debug.LogError("CubeController OnDestroy!");
        }
    }

}
