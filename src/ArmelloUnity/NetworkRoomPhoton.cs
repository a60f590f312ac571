/*
 * Adapts a Photon Room. The name, player limit, player count, open flag and visible flag map
 * straight onto the Room. The version and other properties live in its custom properties and are
 * written one key per update. The declared type is not used, because Photon holds the objects
 * themselves.
 */
namespace RaldeRa.ArmelloUnity
{
    public class NetworkRoomPhoton : NetworkRoom
    {
        public NetworkRoomPhoton(Room photonRoom)
        {
            PhotonRoom = photonRoom;
        }
        
        public Room     PhotonRoom          { get; private set; }

        /// <summary>
        /// The empty setter means assigning Name leaves the Photon room name unchanged.
        /// </summary>
        public override string  Name        { get { return PhotonRoom.name; }           set { } }
        public override int     MaxPlayers  { get { return PhotonRoom.maxPlayers; }     set { PhotonRoom.maxPlayers = value; } }
        public override int     NumPlayers  { get { return PhotonRoom.playerCount; } }
        public override bool    IsOpen      { get { return PhotonRoom.open; }           set { PhotonRoom.open = value; } }
        /// <summary>
        /// IsPublic maps onto the room's visibility.
        /// </summary>
        public override bool    IsPublic    { get { return PhotonRoom.visible; }        set { PhotonRoom.visible = value; } }
        public override string  Version     { get { return GetProperty<string>(PropertyVersion); }      set { SetProperty(PropertyVersion, value); } }


        public const string PropertyVersion = "version";
        
        public override bool HasProperty(string key)
        {
            return PhotonRoom.customProperties.ContainsKey(key);
        }

        public override object GetPropertyObject(string key, System.Type type)
        {
            object value;
            if (PhotonRoom.customProperties.TryGetValue(key, out value))
            {
                return value;
            }
            // A missing key yields null, which the base class turns into a default.
            return null;
        }

        public override void SetPropertyObject(string key, object value, System.Type type)
        {
            ExitGames.Client.Photon.Hashtable h = new ExitGames.Client.Photon.Hashtable();
            h[key] = value;
            PhotonRoom.SetCustomProperties(h);
        }


    }
}
