/*
 * Wraps a Photon player. The name, id, local flag and master flag come straight from the
 * PhotonPlayer, and properties are read from and written to its custom properties. The declared
 * type is never used.
 */
namespace RaldeRa.ArmelloUnity
{
    public class NetworkPlayerPhoton : NetworkPlayer
    {
        public NetworkPlayerPhoton(PhotonPlayer p)
        {
            PhotonPlayer = p;
        }
        
        public PhotonPlayer PhotonPlayer { get; private set; }

        public override string Name { get { return PhotonPlayer.name; } }
        public override RaldeRa.ArmelloEngine.NetworkPlayerId Id { get { return (RaldeRa.ArmelloEngine.NetworkPlayerId)PhotonPlayer.ID; } }
        public override bool IsLocal { get { return PhotonPlayer.isLocal; } }
        public override bool IsMaster { get { return PhotonPlayer.isMasterClient; } }
        /// <summary>
        /// The sort order is the Photon player ID.
        /// </summary>
        public override int SortOrder { get { return PhotonPlayer.ID; } }


        protected override void ClearProperty(string key)
        {
            // Clearing writes null under the key through the normal setter.
            SetPropertyObject(key, null, null);
        }

        protected override void SetPropertyObject(string key, object value, System.Type type)
        {
            // Each write sends a table holding only this one key.
            ExitGames.Client.Photon.Hashtable h = new ExitGames.Client.Photon.Hashtable();
            h[key] = value;
            PhotonPlayer.SetCustomProperties(h);
        }

        protected override object GetPropertyObject(string key, System.Type type)
        {
            object value;
            // A missing key gives null, which the base class turns into a default.
            if (PhotonPlayer.customProperties.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }
    }
}
