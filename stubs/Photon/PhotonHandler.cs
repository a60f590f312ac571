// Stand-in for the Photon client library: its handler, which hands what the server sent to the
// game every frame, and its quitting flag.
public class PhotonHandler : UnityEngine.MonoBehaviour
{
	public static bool AppQuits;

	protected void Update()
	{
		PhotonNetwork.Dispatch();
	}

	protected void OnApplicationQuit()
	{
		AppQuits = true;
	}
}
