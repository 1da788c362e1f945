// Stand-in for PhotonView (Photon PUN): a networked object's view id (owner = id / 1000) and its RPCs, which reach the [PunRPC] methods of this client's own components.
using System;
using System.Reflection;
using UnityEngine;

public class PhotonView : MonoBehaviour
{
	int id;

	public int viewID
	{
		get { return id; }
		set { id = value; }
	}

	/// <summary>The player whose actor number is viewID / 1000; null for a scene view (id below 1000) or outside a room.</summary>
	public PhotonPlayer owner
	{
		get { return PhotonNetwork.FindPlayer(id / 1000); }
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (!PhotonNetwork.CanSendRpc(methodName))
			return;

		switch (target)
		{
			case PhotonTargets.All:
				// runs on this client at once, as PUN does, and goes to the others
				ExecuteRpc(methodName, parameters);
				break;
			case PhotonTargets.AllViaServer:
				// comes back from the server with everyone else's copy
				PhotonNetwork.Enqueue(delegate { ExecuteRpc(methodName, parameters); });
				break;
			case PhotonTargets.Others:
				// nobody else is in this process's room
				break;
		}
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (!PhotonNetwork.CanSendRpc(methodName))
			return;

		// only the local player is here; an RPC to it runs at once, as PUN does
		if (targetPlayer == PhotonNetwork.player)
			ExecuteRpc(methodName, parameters);
	}

	void ExecuteRpc(string methodName, object[] parameters)
	{
		if (this == null)
			return;
		if (parameters == null)
			parameters = new object[0];

		bool found = false;
		foreach (MonoBehaviour component in GetComponents<MonoBehaviour>())
		{
			if (component == null)
				continue;
			MethodInfo method = FindRpcMethod(component.GetType(), methodName, parameters);
			if (method == null)
				continue;
			found = true;
			try
			{
				method.Invoke(component, parameters);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		if (!found)
			Debug.LogError(string.Format("PhotonView with ID {0} has no method \"{1}\" marked with the [PunRPC](C#) property! Args: {2}", id, methodName, parameters.Length));
	}

	static MethodInfo FindRpcMethod(Type type, string methodName, object[] parameters)
	{
		const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (MethodInfo method in t.GetMethods(flags))
			{
				if (method.Name == methodName && Attribute.IsDefined(method, typeof(PunRPC), true) && Accepts(method.GetParameters(), parameters))
					return method;
			}
		}
		return null;
	}

	static bool Accepts(ParameterInfo[] declared, object[] parameters)
	{
		if (declared.Length != parameters.Length)
			return false;
		for (int i = 0; i < declared.Length; i++)
		{
			Type type = declared[i].ParameterType;
			if (parameters[i] == null ? (type.IsValueType && Nullable.GetUnderlyingType(type) == null) : !type.IsInstanceOfType(parameters[i]))
				return false;
		}
		return true;
	}
}
