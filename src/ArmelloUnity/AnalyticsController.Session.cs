using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using RaldeRa.Common;
using RaldeRa.UnityCommon;
using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>
	/// Times the session by activity and counts its games; when the app quits the session is saved
	/// as events to Analytics.json in the persistent data folder.
	/// </summary>
	public partial class AnalyticsController
	{
		private ActiveSessionData _session;
		private MessageRegister _messageRegister;

		public static string SavePath { get { return Path.Combine(Application.persistentDataPath, "Analytics.json"); } }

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
		}

		public override void DestroySingletonInstance()
		{
			_messageRegister.Clear();
		}

		private void SaveSession()
		{
			_session.EndTimedSessionEvent();
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(SavePath, JsonConvert.SerializeObject(new SavedSessionData(_session)));
		}

		private partial class ActiveSessionData
		{
			private SessionDurationType? _runningTimerType;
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
