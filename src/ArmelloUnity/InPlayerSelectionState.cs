/*
 * Runs hero selection for a networked match. StateEnter destroys any previous game, creates one in
 * standard or custom multiplayer mode, and closes the room and makes it non-public. It then
 * applies gameplay modifiers, begins the match for players, setup and selection, starts network
 * sequence processing and registers handlers. The master may broadcast a hero-select countdown;
 * every client runs it, and at zero the master forces selections. When every human player is
 * PreGameReady, or the countdown forces it, the master makes the AI picks, locks selection and
 * broadcasts AllPlayersReady. That message moves every client to InGameState. A remote disconnect
 * undoes the match and shows the queue screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RaldeRa.UnityCommon;
using RaldeRa.UnityCommon.Matchmaking;
using RaldeRa.ArmelloEngine;
using RaldeRa.Common;

namespace RaldeRa.ArmelloUnity
{
    public class InPlayerSelectionState : MatchmakingState
    {
        #region --- Network Messages ---

        /// <summary>
        /// Sent only by the master client, through SendIfMaster or SendToOthers.
        /// </summary>
        private class NetworkMessages
        {
            public class PlayerSetupCountdown : NetworkMessage<PlayerSetupCountdown, int> { }

            public class AllPlayersReady : NetworkMessage<AllPlayersReady> { }
        }

        #endregion
        #region --- Messages ---

        /// <summary>
        /// Local UI notifications; CountdownTick carries the whole seconds remaining.
        /// </summary>
        public class Message
        {
            public class CountdownStart : IMessage<CountdownStart> { }
            public class CountdownTick : IMessage<CountdownTick, int> { }
            public class CountdownStop : IMessage<CountdownStop> { }
        }

        #endregion

        #region --- Properties ---

        public override bool IsActiveMatchmaking { get { return false; } }

        /// <summary>
        /// True from the start of the countdown coroutine until StopCountdown clears it; the
        /// coroutine's loop runs only while it is set.
        /// </summary>
        public bool IsCountdown { get; private set; }

        public int CountdownRemaining { get; private set; }

        #endregion

        #region --- State Handling ---

        public InPlayerSelectionState()
        {
        }

        public override void StateEnter()
        {
            base.StateEnter();

            Log.Trace(string.Empty);
            Log.Trace("--- Begin Match --------------------------------------------------------------------------------------");
            Log.Trace("--- {0} ---", MetaGame.Instance.MultiplayerGameIsCustom ? "Custom Multiplayer" : "Standard Multiplayer");
            Log.Trace(string.Empty);

            // Any game left from an earlier match is destroyed before the new one is created.
            MetaGame.Instance.DestroyGame();

            MetaGame.Instance.Savegame.CreateGame(MetaGame.Instance.MultiplayerGameIsCustom ? GameMode.CustomMultiplayer : GameMode.Multiplayer, PrologueAct.None);

            // Once selection begins, the room is closed and no longer public.
            Matchmaking.Room.IsOpen = false;
            Matchmaking.Room.IsPublic = false;

            // Custom games keep the modifiers they already have; standard games get the default
            // multiplayer set here.
            if (MetaGame.Instance.MultiplayerGameIsCustom == false)
            {
                // Setup the multiplayer game modifier options
                MetaGame.Instance.SetupStartingGameplayModifiers(GameMode.Multiplayer);
            }

            // This needs to be before setting up player so that player initialization can be affected by game modifiers
            MetaGame.Instance.GameplayModifiersBeginMatch();

            Controller.Players.BeginMatch();
            MetaGame.Instance.PlayerSetup.BeginMatch();

            MetaGame.Instance.PlayerSelection.BeginMatch();

            Game.Instance.NetworkGameSequenceManager.BeginProcessing();

            MessageRegister.Add<MetaGame.Message.DestroyGame>(HandleDestroyGame);

            MessageRegister.Add<PlayerSetup.Message.PlayerChangedGameState, Player>(HandlePlayerChangedGameState);
            MessageRegister.Add<NetworkMessages.PlayerSetupCountdown, int>(OnPlayerSetupCountdown);
            MessageRegister.Add<NetworkMessages.AllPlayersReady>(OnAllPlayersReady);

            IMessage<MultiplayerController.Message.MatchmakingMatchBegun>.Send(LogTag.Matchmaking);

            Matchmaking.RemotePlayerDisconnected += OnRemotePlayerDisconnected;
        }

        public override void StateExit()
        {
            Matchmaking.RemotePlayerDisconnected -= OnRemotePlayerDisconnected;

            base.StateExit();
        }

        #endregion

        #region --- Local Handlers ---

        private void HandlePlayerChangedGameState(Player player)
        {
            CheckReady();
        }

        /// <summary>
        /// AI players are skipped. Selection counts as ready only if every human is PreGameReady,
        /// so with no human players it is ready. Example: with three humans and one AI, a single
        /// human in another state blocks the send. On non-master clients SendAllPlayersReady does
        /// nothing.
        /// </summary>
        private void CheckReady()
        {
            bool isReady = true;
            foreach(var player in Game.Instance.Players)
            {
                if(player.Info.Type == PlayerType.AI)
                {
                    continue;
                }
                if(player.PlayerGameState != PlayerGameState.PreGameReady)
                {
                    isReady = false;
                }
            }
            if(isReady)
            {
                SendAllPlayersReady();
            }
        }

        #endregion

        #region --- Message Handlers ---

        public void HandleDestroyGame()
        {
            Controller.StopMatchmaking();
        }

        #endregion

        #region --- Network Handlers ---

        private void OnRemotePlayerDisconnected(NetworkPlayer networkPlayer)
        {
            // Any remote disconnect during selection abandons the whole match.
            Controller.UndoMatch();

            FrontendManager.Instance.MultiplayerShowQueue();
        }

        public void SendPlayerSetupCountdown()
        {
            if(!enabled)
            {
                return;
            }

            // Only the first active timers modifier is used. With no such modifier, or a duration
            // of 0 or less, no countdown is broadcast.
            var gameplayModifierTimersEngineData = Game.Instance.GetActiveGameplayModifiersOfType<GameplayModifierTimersEngineData>().FirstOrDefault();

            if(gameplayModifierTimersEngineData != null)
            {
                var heroSelectTimerDuration = gameplayModifierTimersEngineData.HeroSelectTimer.Duration;
                if(heroSelectTimerDuration > 0)
                {
                    NetworkMessage<NetworkMessages.PlayerSetupCountdown, int>.SendIfMaster(heroSelectTimerDuration);
                }
            }
        }

        private void OnPlayerSetupCountdown(int time)
        {
            StartCountdownCoroutine(time);
        }

        private void StartCountdownCoroutine(int time)
        {
            // StopCountdown runs first so a countdown being replaced still announces
            // CountdownStop; then the old coroutine and its waits are stopped, and a fresh one
            // starts.
            StopCountdown();
            StopAllCoroutines();
            StartCoroutine(CountdownCoroutine(time));
        }

        public void StopCountdown()
        {
            if(IsCountdown)
            {
                IMessage<Message.CountdownStop>.Send(LogTag.NetworkGame);
                CountdownRemaining = 0;
                IsCountdown = false;
            }
        }

        IEnumerator CountdownCoroutine(int time)
        {
            IsCountdown = true;

            // Wait a frame so scene can startup
            yield return null;

            IMessage<Message.CountdownStart>.Send(LogTag.NetworkGame);

            // The start time is taken after the one-frame wait, so the count is measured from
            // CountdownStart.
            float openedTime = Time.realtimeSinceStartup;

            // StopCountdown clears IsCountdown, which ends this loop at the next tick; a new countdown
            // stops the coroutine outright before starting its own.
            while (IsCountdown)
            {
                float timeSince = Time.realtimeSinceStartup - openedTime;

                // Example: time 30 with 29.2 s elapsed gives 1; at 30.0 s it gives 0 and selection
                // is forced.
                CountdownRemaining = Mathf.CeilToInt(time - timeSince);

                IMessage<Message.CountdownTick, int>.Send(CountdownRemaining, LogTag.NetworkGame);

                // Every client reaches zero; ForceSelectionAndReady announces the stop everywhere
                // but acts only on the master.
                if (CountdownRemaining <= 0)
                {
                    ForceSelectionAndReady();
                    break;
                }

                yield return StartCoroutine(Coroutines.WaitForRealSeconds(1f));
            }
        }

        /// <summary>
        /// Force selection and ready, called when the countdown runs out.
        /// </summary>
        public void ForceSelectionAndReady()
        {
            // IsCountdown stays set here; it is cleared when OnAllPlayersReady calls
            // StopCountdown.
            IMessage<Message.CountdownStop>.Send(LogTag.NetworkGame);
            if (IsMasterClient)
            {
                MetaGame.Instance.PlayerSelection.ForcePlayerSelection();
                SendAllPlayersReady();
            }
        }

        public void SendAllPlayersReady()
        {
            // Does nothing once the state is no longer enabled.
            if(!enabled)
            {
                return;
            }

            if(IsMasterClient)
            {
                // AI picks are made and selection is locked before the broadcast, so other clients
                // receive the final selection state.
                MetaGame.Instance.PlayerSelection.MakeAISelections();
                MetaGame.Instance.PlayerSelection.IsPlayerSelectionLocked = true;

                NetworkMessage<NetworkMessages.AllPlayersReady>.SendToOthers();

                // Also invoke the message locally
                OnAllPlayersReady();
            }
        }

        private void OnAllPlayersReady()
        {
            Log.Trace(LogTag.NetworkGame, "LaunchGame: Photon Network Statistics: {0}", Matchmaking.NetworkStatisticsToString());

            // Any running countdown is stopped before the state changes.
            StopCountdown();

            Controller.StateMachine.ChangeState<InGameState>();
        }

        #endregion
    }
}
