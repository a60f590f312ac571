using System;
using System.Collections.Generic;
using System.Linq;
using RaldeRa.ArmelloEngine;
using RaldeRa.Serialization;
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
    /// <summary>
    /// Hero selection for a match: the seats the players take, the AI that fills the rest, and the
    /// lock once every choice is made.
    /// </summary>
    public class PlayerSelection : MonoBehaviour
    {
        private class NetworkMessages
        {
            public class HeroChosen : NetworkMessage<HeroChosen, PlayerId, GameDatabaseAssetId> { }
        }

        public bool IsPlayerSelectionLocked { get; set; }

        private void Awake()
        {
            NetworkMessages.HeroChosen.Add(OnHeroChosen);
        }

        /// <summary>
        /// The hero a player is shown first: of the heroes no AI plays, the one at the player's
        /// place among the humans, so that players who keep it never take the same hero.
        /// </summary>
        public GameDatabaseAssetId GetDefaultHero(Player player)
        {
            List<GameDatabaseAssetId> free = EngineDataManager.Instance.GetAll<HeroConfig>().Select(h => h.AssetId)
                .Where(id => !Game.Instance.AIPlayers.Any(p => p.PreGameConfig.ChosenHeroAssetId == id)).ToList();
            return free[Game.Instance.HumanPlayers.OrderBy(p => p.Info.Id).ToList().IndexOf(player) % free.Count];
        }

        /// <summary>A player's hero choice, made here and sent to the other players of a match.</summary>
        public void ChooseHero(Player player, GameDatabaseAssetId heroAssetId)
        {
            OnHeroChosen(player.Info.Id, heroAssetId);
            if (Game.Instance.IsMultiplayer)
            {
                NetworkMessages.HeroChosen.SendToOthers(player.Info.Id, heroAssetId);
            }
        }

        private void OnHeroChosen(PlayerId playerId, GameDatabaseAssetId heroAssetId)
        {
            Player player = Game.HasInstance ? Game.Instance.PlayerManager.GetPlayer(playerId) : null;
            if (player != null)
            {
                player.PreGameConfig.ChosenHeroAssetId = heroAssetId;
                if (FrontendManager.HasInstance)
                {
                    FrontendManager.Instance.StateMachine.GetState<ChooseHeroState>().OnHeroChosen(player, heroAssetId);
                }
            }
        }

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

        /// <summary>Players who have not chosen when time runs out get the hero they were shown.</summary>
        public void ForcePlayerSelection()
        {
            foreach (Player player in Game.Instance.HumanPlayers.Where(p => p.PreGameConfig.ChosenHeroAssetId == GameDatabaseAssetId.Invalid).ToList())
            {
                ChooseHero(player, GetDefaultHero(player));
            }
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
