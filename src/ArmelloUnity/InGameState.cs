/*
 * Active while a networked match is played. On entry it hooks remote disconnects and master-client
 * switches, registers for DestroyGame, and launches the game through PlayerSetup. A disconnected
 * remote human is handed to the game's player manager and announced by name. A switch to a known
 * human master is announced and passed to the game, with authority moving along when the old
 * master held it. Destroying the game stops matchmaking.
 */
using UnityEngine;
using RaldeRa.UnityCommon;
using RaldeRa.UnityCommon.InGame;
using RaldeRa.UnityCommon.Matchmaking;
using RaldeRa.ArmelloEngine;
using Player = RaldeRa.ArmelloEngine.Player;
using RaldeRa.Common;

namespace RaldeRa.ArmelloUnity
{
    public class InGameState : MatchmakingState
    {
        public class Message
        {
            /// <summary>
            /// Local notifications: PlayerLeft carries the leaving player's name;
            /// MasterClientSwitched carries the new master's name and id.
            /// </summary>
            public class PlayerLeft : IMessage<PlayerLeft, string> { }
            public class MasterClientSwitched : IMessage<MasterClientSwitched, string, PlayerId> { }
        }

        #region --- Properties ---

        public override bool IsActiveMatchmaking { get { return false; } }

        #endregion

        public InGameState()
        {
        }
        
        public override void StateEnter()
        {
            base.StateEnter();

            Matchmaking.RemotePlayerDisconnected += OnRemotePlayerDisconnected;
            Matchmaking.MasterPlayerSwitched += OnMasterPlayerSwitched;

            MessageRegister.Add<MetaGame.Message.DestroyGame>(HandleDestroyGame);

            MetaGame.Instance.PlayerSetup.LaunchGame();
        }

        public override void StateExit()
        {
            Matchmaking.RemotePlayerDisconnected -= OnRemotePlayerDisconnected;
            Matchmaking.MasterPlayerSwitched -= OnMasterPlayerSwitched;

            base.StateExit();
        }

        #region --- Message Handlers ---

        public void HandleDestroyGame()
        {
            Controller.StopMatchmaking();
        }

        #endregion

        #region --- Network Handlers ---

        protected virtual void OnRemotePlayerDisconnected(NetworkPlayer networkPlayer)
        {
            // When no human player in the setup matches the network id, nothing else is done.
            Player player = MetaGame.Instance.PlayerSetup.FindHumanPlayerById(networkPlayer.Id);
            Log.Trace(LogTag.NetworkGame, "OnRemotePlayerDisconnected, network player: {0}, game player: {1}", networkPlayer, player);
            if (player == null)
            {
                return;
            }
            Game.Instance.PlayerManager.HandlePlayerLeft(player);

            string playerName = player.Info.Name;
            IMessage<Message.PlayerLeft, string>.Send(playerName, LogTag.NetworkGame);
        }

        private void OnMasterPlayerSwitched(NetworkPlayer oldMaster, NetworkPlayer newMaster)
        {
            Log.Trace(LogTag.NetworkGame, "The old masterclient left, we have a new masterclient: {0}", newMaster);
            // The switch is skipped, like a departure, if the new master is not a human in the player setup.
            Player player = Game.HasInstance ? MetaGame.Instance.PlayerSetup.FindHumanPlayerById(newMaster.Id) : null;
            if (player == null)
            {
                return;
            }
            IMessage<Message.MasterClientSwitched, string, PlayerId>.Send(player.Info.Name, player.Info.Id, LogTag.NetworkGame);
            // The authority goes with the master client when the old master held it.
            Player oldMasterPlayer = MetaGame.Instance.PlayerSetup.FindHumanPlayerById(oldMaster.Id);
            // The flag is true only when the old master matches a human whose id equals the
            // current AuthorityPlayerId; an old master that is not a known human gives false.
            Game.Instance.SetMasterClientPlayerId(player.Info.Id, oldMasterPlayer != null && Game.Instance.AuthorityPlayerId == oldMasterPlayer.Info.Id);
        }

        #endregion
    }
}
