/*
 * Listens for game launch, game destruction, game end and app quit through one message register,
 * and polls matchmaking for entry to and exit from the public queue. The counters and timer
 * changes go into one ActiveSessionData built at startup, and on quit its running timer is closed
 * before a snapshot is written as JSON.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using RaldeRa.ArmelloEngine;
using RaldeRa.Common;
using RaldeRa.UnityCommon;
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>
	/// Times the session by activity (menus until a game launches, then the kind of game), the time
	/// in the public queue, and counts the games started, resumed, abandoned, won and lost. When
	/// the app quits the session is saved as events to Analytics.json in the persistent data folder.
	/// </summary>
	public partial class AnalyticsController
	{
		private ActiveSessionData _session;
		private MessageRegister _messageRegister;
		private bool _inPublicQueue;

		public static string SavePath { get { return Path.Combine(Application.persistentDataPath, "Analytics.json"); } }

		/// <summary>
		/// Joins the parts with colons: "Session" and "Menus" give "Session:Menus".
		/// </summary>
		private static string CreateEventName(params string[] parts)
		{
			return string.Join(":", parts);
		}

		public override void InitSingletonInstance()
		{
			_session = new ActiveSessionData();
			_session.Init();
			_messageRegister = new MessageRegister();
			_messageRegister.Add<App.Message.AppQuit>(SaveSession);
			_messageRegister.Add<PlayerSetup.Message.LaunchGame>(OnLaunchGame);
			_messageRegister.Add<MetaGame.Message.DestroyGame>(OnDestroyGame);
			_messageRegister.Add<Game.Message.End>(OnGameEnd);
		}

		private void Update()
		{
			MultiplayerController controller = NetworkManager.Instance.MultiplayerController;
			// Only a public match being sought counts; the queue is timed only when this value
			// changes, so repeated calls in one state start and stop nothing.
			bool inPublicQueue = controller.IsMatchmaking && controller.IsPublic;
			if (inPublicQueue != _inPublicQueue)
			{
				_inPublicQueue = inPublicQueue;
				if (inPublicQueue)
				{
					_session.JoinPublicQueue();
				}
				else
				{
					_session.LeavePublicQueue();
				}
			}
		}

		private void OnLaunchGame()
		{
			// Any load state other than Fresh counts as a resume.
			if (Game.Instance.LoadState == GameLoadState.Fresh)
			{
				_session.GamesStarted++;
			}
			else
			{
				_session.GamesResumed++;
			}
			if (MetaGame.Instance.IsSinglePlayer)
			{
				_session.ChangeSessionTimerType(SessionDurationType.Singleplayer);
			}
			else
			{
				// The public or private choice is read from the controller at launch time.
				_session.ChangeSessionTimerType(NetworkManager.Instance.MultiplayerController.IsPublic ? SessionDurationType.PublicMultiplayer : SessionDurationType.PrivateMultiplayer);
			}
		}

		private void OnDestroyGame()
		{
			// Only a game still in Play when destroyed counts as abandoned; HasInstance keeps this
			// from reaching a game that no longer exists.
			if (Game.HasInstance && Game.Instance.State == GameState.Play)
			{
				_session.GamesAbandoned++;
			}
			_session.ChangeSessionTimerType(SessionDurationType.Menus);
		}

		private void OnGameEnd()
		{
			// Any other winner, or none, counts as a loss for the local player.
			if (Game.Instance.Winner == Game.Instance.LocalPlayer)
			{
				_session.GamesWon++;
			}
			else
			{
				_session.GamesLost++;
			}
		}

		public override void DestroySingletonInstance()
		{
			_messageRegister.Clear();
		}

		private void SaveSession()
		{
			// Ends the running timer first so its time is in the saved data.
			_session.EndTimedSessionEvent();
			Directory.CreateDirectory(Application.persistentDataPath);
			// WriteAllText replaces any earlier file, so only the latest session is kept.
			File.WriteAllText(SavePath, JsonConvert.SerializeObject(new SavedSessionData(_session)));
		}

		private partial class ActiveSessionData
		{
			private SessionDurationType? _runningTimerType;
			/// <summary>
			/// Keyed by the nullable timer type, the same type as _runningTimerType.
			/// </summary>
			private Dictionary<SessionDurationType?, float> _durationEvents;
			private float _runningTimerStartTime;
			private float _publicQueueStartTime;
			private float _publicQueueTotalTime;

			public int GamesStarted { get; set; }
			public int GamesResumed { get; set; }
			public int GamesAbandoned { get; set; }
			public int GamesWon { get; set; }
			public int GamesLost { get; set; }
		}
	}
}
