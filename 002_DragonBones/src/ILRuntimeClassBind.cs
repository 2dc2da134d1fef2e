/*
 * Attaches a class from the ILRuntime app domain to this GameObject on Awake. The class named in
 * the inspector is looked up among the loaded types and wrapped in an instance. A
 * MonoBehaviourAdapter component then hosts that instance.
 */
using UnityEngine;
using ILRuntime.CLR.Method;

using ILRuntime.CLR.TypeSystem;
using ILRuntime.Runtime.Intepreter;

/// <summary>
/// 用于热更DLL中的类关联的Prefab上， 进行热更类的确定
/// </summary>
public class ILRuntimeClassBind : MonoBehaviour {

	public string ILRuntimeClassName = "";

	private void Awake() {

		AddILComponent(ILRuntimeClassName);
	}

	private void AddILComponent(string typeName) {

		IType loadedType;
		ILRuntimeManager.Instance.appDomain.LoadedTypes.TryGetValue(typeName, out loadedType);
		ILType type = loadedType as ILType;

		// If the name is missing, or names a type that is not interpreted, an error is logged and
		// nothing is added.
		if (type == null) {
			Debug.LogError("AddILComponent Error: ILRuntimeClassName not find !!!");
			return;
		}

		ILTypeInstance typeInstance = new ILTypeInstance(type, false);
		MonoBehaviourAdapter.Adaptor moAdapter = gameObject.AddComponent<MonoBehaviourAdapter.Adaptor>();
		moAdapter.ILInstance = typeInstance;
		moAdapter.AppDomain = ILRuntimeManager.Instance.appDomain;

		// Links back from the instance to its hosting adapter.
		typeInstance.CLRInstance = moAdapter;

		// Called by hand once ILInstance and AppDomain are assigned.
		moAdapter.Awake();
	}
}
