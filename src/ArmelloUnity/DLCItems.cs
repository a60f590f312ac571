using System.Collections.Generic;

namespace RaldeRa.ArmelloUnity
{
    [System.Serializable]
    public class DLCItems
    {
        // dummy container - JSON.NET doesn't serialize lists :/ 
        public List<DLCItem> Items = new List<DLCItem>();
    }

    /// <summary>
    /// A downloadable content item that a player owns.
    /// </summary>
    [System.Serializable]
    public class DLCItem
    {
    }

    /// <summary>
    /// The downloadable content this player owns. No platform store can be asked here, so none is
    /// owned.
    /// </summary>
    public class DLCService
    {
        public List<DLCItem> GetAvailableItems()
        {
            return new List<DLCItem>();
        }
    }
}
