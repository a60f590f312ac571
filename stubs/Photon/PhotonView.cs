// Stand-in for the Photon client library: a network view, the address of remote procedure calls.
using UnityEngine;

public class PhotonView : MonoBehaviour
{
	public int viewID { get; set; }

	/// <summary>Calls the [PunRPC] method of this name on the view's object on the targeted
	/// clients; the call goes through the server, a later frame.</summary>
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		string to = target == PhotonTargets.Others ? "others" : target == PhotonTargets.MasterClient ? "master" : "all";
		PhotonNetwork.RPC(this, methodName, to, null, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		PhotonNetwork.RPC(this, methodName, "actor", targetPlayer, parameters);
	}
}
