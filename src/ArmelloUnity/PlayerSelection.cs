using System;
using System.Collections.Generic;
using System.Linq;
using RaldeRa.ArmelloEngine;
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
    /// <summary>
    /// Hero selection for a match: the seats the players take, the AI that fills the rest, and the
    /// lock once every choice is made.
    /// </summary>
    public class PlayerSelection : MonoBehaviour
    {
        public bool IsPlayerSelectionLocked { get; set; }

        public void BeginMatch()
        {
            IsPlayerSelectionLocked = false;
        }

        /// <summary>The lowest seat no player holds yet; Invalid when all are taken.</summary>
        public PlayerId GetNextAvailablePlayerId()
        {
            return Enum.GetValues<PlayerId>().FirstOrDefault(id => id != PlayerId.Invalid && Game.Instance.PlayerManager.GetPlayer(id) == null);
        }

        public void FillInDefaultAIPlayers()
        {
            // Each AI plays a hero no player has chosen, with that hero's AI.
            var aiConfigs = new Queue<AIConfig>(EngineDataManager.Instance.GetAll<AIConfig>().Where(c => !Game.Instance.Players.Any(p => p.PreGameConfig.ChosenHeroAssetId == c.HeroAssetId)));
            for (PlayerId id = GetNextAvailablePlayerId(); id != PlayerId.Invalid && aiConfigs.Count > 0; id = GetNextAvailablePlayerId())
            {
                AIConfig config = aiConfigs.Dequeue();
                AIPlayer player = Game.Instance.PlayerManager.InitAIPlayer(id, config);
                player.PreGameConfig.ChosenHeroAssetId = config.HeroAssetId;
                player.PlayerGameState = PlayerGameState.PreGameReady;
            }
        }

        /// <summary>Players who have not chosen when time runs out keep what they have.</summary>
        public void ForcePlayerSelection()
        {
        }

        public void MakeAISelections()
        {
        }

        public void DestroyGame()
        {
            IsPlayerSelectionLocked = false;
        }
    }
}
