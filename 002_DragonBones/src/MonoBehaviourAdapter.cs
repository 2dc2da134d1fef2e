using System.Collections.Generic;
using UnityEngine;
using ILRuntime.CLR.Method;
using ILRuntime.Runtime.Intepreter;

/// <summary>
/// Lets a hot-update class act as a MonoBehaviour: the engine sends its messages to the Adaptor,
/// which calls the hot-update instance's method of the same name when the class has one.
/// </summary>
public class MonoBehaviourAdapter
{
    public class Adaptor : MonoBehaviour
    {
        public ILTypeInstance ILInstance { get; set; }
        public ILRuntime.Runtime.Enviorment.AppDomain AppDomain { get; set; }

        private Dictionary<string, IMethod> methods = new Dictionary<string, IMethod>();
        private bool isAwaked;

        // The engine calls this and OnEnable inside AddComponent, before ILRuntimeClassBind sets
        // ILInstance; those calls do nothing and ILRuntimeClassBind calls this again once the
        // instance is wired, so an active object's OnEnable is sent from here that once.
        public void Awake()
        {
            if (ILInstance == null || isAwaked)
            {
                return;
            }
            isAwaked = true;
            CallMethod("Awake");
            if (gameObject.activeInHierarchy)
            {
                OnEnable();
            }
        }

        void Start()
        {
            CallMethod("Start");
        }

        void Update()
        {
            CallMethod("Update");
        }

        void OnEnable()
        {
            CallMethod("OnEnable");
        }

        void OnDisable()
        {
            CallMethod("OnDisable");
        }

        void OnDestroy()
        {
            CallMethod("OnDestroy");
        }

        private void CallMethod(string methodName)
        {
            if (ILInstance == null)
            {
                return;
            }
            IMethod method;
            if (!methods.TryGetValue(methodName, out method))
            {
                method = ILInstance.Type.GetMethod(methodName, 0);
                methods[methodName] = method;
            }
            if (method != null)
            {
                AppDomain.Invoke(method, ILInstance, null);
            }
        }
    }
}
