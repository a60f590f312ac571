/*
 * Stores the per-copy state of a card: its instance id, whether it is temporary, its current and
 * previous dice symbol, its source and its skin index. Json.NET writes only the members marked
 * [JsonProperty].
 */
using RaldeRa.ArmelloUnity;
using Newtonsoft.Json;

namespace RaldeRa.ArmelloEngine
{
    /// <summary>
    /// Because serialization is opt-in, any property added later is saved only if it also gets
    /// [JsonProperty].
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CardInstanceData
    {
        // Don't want to generate random card ID on an empty one, so prevent people from generating one outside of this class 
        private CardInstanceData()
        {}

        public CardInstanceData(InstanceId instanceId, bool temporary, DiceSymbol symbol)
        {
            InstanceId = instanceId;
            IsTemporary = temporary;
            Symbol = symbol;
            // A new card starts with no symbol change, so PreviousSymbol equals Symbol.
            PreviousSymbol = symbol;
            // New cards start with a SkinIndex of -1, and Source keeps its default value.
            SkinIndex = -1;
        }

        /// <summary>
        /// Copies all six serialized properties, including Source and SkinIndex.
        /// </summary>
        public CardInstanceData(CardInstanceData instanceData)
        {
            InstanceId = instanceData.InstanceId;
            IsTemporary = instanceData.IsTemporary;
            Symbol = instanceData.Symbol;
            PreviousSymbol = instanceData.PreviousSymbol;
            SkinIndex = instanceData.SkinIndex;
            Source = instanceData.Source;
        }

        [JsonProperty]
        public InstanceId InstanceId { get; set; }

        [JsonProperty]
        public bool IsTemporary { get; set; }

        [JsonProperty]
        public DiceSymbol Symbol { get; set; }

        [JsonProperty]
        public DiceSymbol PreviousSymbol { get; set; }

        [JsonProperty]
        public CardSource Source { get; set; }

        [JsonProperty]
        public int SkinIndex { get; set; }
    }
}
