using System.Linq;
using RaldeRa.ArmelloEngine;
using RaldeRa.Common;
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
    /// <summary>
    /// The players' way into a match: the local player's pre-game state, and the launch once the
    /// match is set.
    /// </summary>
    public class PlayerSetup : MonoBehaviour
    {
        public class Message
        {
            public class LaunchGame : IMessage<LaunchGame> { }
            public class PlayerChangedGameState : IMessage<PlayerChangedGameState, Player> { }
        }

        private class NetworkMessages
        {
            public class PlayerGameStateChanged : NetworkMessage<PlayerGameStateChanged, PlayerId, PlayerGameState> { }
        }

        private void Awake()
        {
            NetworkMessages.PlayerGameStateChanged.Add(OnPlayerGameStateChanged);
        }

        /// <summary>Every player of a new match starts in setup.</summary>
        public void BeginMatch()
        {
            // The match's game events, which its authority sends, go to its other players.
            NetworkGameEventMessage.Register();
            foreach (Player player in Game.Instance.Players)
            {
                player.PlayerGameState = PlayerGameState.PreGameSetup;
            }
        }

        public void SetPlayerGameState(PlayerGameState state, bool isNetworked)
        {
            Player player = Game.Instance.LocalPlayer;
            OnPlayerGameStateChanged(player.Info.Id, state);
            if (isNetworked && Game.Instance.IsMultiplayer)
            {
                NetworkMessages.PlayerGameStateChanged.SendToOthers(player.Info.Id, state);
            }

            // A match is launched by the matchmaking once its master has seen every player ready.
            if (!Game.Instance.IsMultiplayer && Game.Instance.HumanPlayers.All(p => p.PlayerGameState == PlayerGameState.PreGameReady))
            {
                LaunchGame();
            }
        }

        private void OnPlayerGameStateChanged(PlayerId playerId, PlayerGameState state)
        {
            Player player = Game.HasInstance ? Game.Instance.PlayerManager.GetPlayer(playerId) : null;
            if (player != null)
            {
                player.PlayerGameState = state;
                Message.PlayerChangedGameState.Send(player, LogTag.Game);
            }
        }

        public void SendPlayerReady()
        {
            SetPlayerGameState(PlayerGameState.PreGameReady, true);
        }

        public void LaunchGame()
        {
            Message.LaunchGame.Send(LogTag.Game);
        }

        public Player FindHumanPlayerById(NetworkPlayerId id)
        {
            return Game.Instance.PlayerManager.HumanPlayers.FirstOrDefault(p => p.Info.NetworkPlayerId == id);
        }

        public void DestroyGame()
        {
        }
    }
}
