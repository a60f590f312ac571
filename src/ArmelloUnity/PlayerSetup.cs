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

        /// <summary>Every player of a new match starts in setup.</summary>
        public void BeginMatch()
        {
            foreach (Player player in Game.Instance.Players)
            {
                player.PlayerGameState = PlayerGameState.PreGameSetup;
            }
        }

        public void SetPlayerGameState(PlayerGameState state, bool isNetworked)
        {
            Player player = Game.Instance.LocalPlayer;
            player.PlayerGameState = state;
            Message.PlayerChangedGameState.Send(player, LogTag.Game);

            if (Game.Instance.HumanPlayers.All(p => p.PlayerGameState == PlayerGameState.PreGameReady))
            {
                LaunchGame();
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
