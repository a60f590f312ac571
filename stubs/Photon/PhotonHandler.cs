// Stand-in for the Photon client library: its handler's quitting flag.
public class PhotonHandler : UnityEngine.MonoBehaviour
{
	public static bool AppQuits;

	protected void OnApplicationQuit()
	{
		AppQuits = true;
	}
}
