// Stand-in for the Photon client library (ExitGames.Client.Photon): its Hashtable of properties,
// and the types of the peer listener's callbacks.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	/// <summary>Properties by key; reading a missing key gives null.</summary>
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get { object value; TryGetValue(key, out value); return value; }
			set { base[key] = value; }
		}
	}

	public enum DebugLevel { }

	public enum StatusCode { }

	public class OperationResponse { }
}
