/*
 * Collects per-session analytics data. ActiveSessionData charges elapsed Time.time to whichever
 * SessionDurationType is running, adds up the time spent in the public queue, and counts games.
 * SavedSessionData turns those totals into two parallel lists of event names and values, which
 * Json.NET serializes. The enums name the categories used for card, peril, death, settlement and
 * game-result events. Init must run before the timers are used, because it creates the dictionary
 * entries they add to.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RaldeRa.UnityCommon;
using RaldeRa.ArmelloEngine;
using RaldeRa.Common;

namespace RaldeRa.ArmelloUnity
{
	public partial class AnalyticsController : MonoBehaviourSingleton<AnalyticsController>
	{
		public delegate bool CardAnalyticsValidationDelegate(Dictionary<string, object> context);

		private enum CardEventType
		{
			Burned,
			Equipped,
			Equipped_GameEnd,
			Killed_Hero
		}

		private enum PerilEventType
		{
			Encountered,
			Passed,
			Failed,
			KilledBy
		}

		private enum CardPlayedEventType
		{
			ByType,
			AsPeril,
			ToHero,
			ToCreature,
			ToSelf,
			ToTile
		}

		private enum DeathEventType
		{
			Deaths,
			Kills
		}

		private enum AchievableGameState
		{
			Corrupted,
			SpiritWalker,
			ThreeItems,
			ThreeFollowers,
			Prestige5,
			Prestige10,
			Prestige15,
			Prestige20,
			FinalQuestReached,
			FinalQuestComplete
		}

		private enum SettlementVisitType
		{
			Unclaimed,
			Terrorised,
			ClaimedBySelf,
			ClaimedByOtherHero
		}


		private enum SessionDurationType
		{
			Menus,
			Singleplayer,
			PublicMultiplayer,
			PrivateMultiplayer
		}

		private enum GameType
		{
			Singleplayer,
			PrivateMultiplayer,
			PublicMultiplayer
		}

		private enum PlayerResult
		{
			Win,
			Loss,
			Leave
		}

		private enum PlayerExperienceLevel
		{
			Beginner,
			Intermediate,
			Advanced
		}

		private partial class ActiveSessionData
		{
			/// <summary>
			/// Zeroes all counters and adds a 0 entry for every SessionDurationType, so the += in
			/// EndTimedSessionEvent always finds its key. It then starts timing Menus. The timer
			/// type is cleared first so that ChangeSessionTimerType has no earlier segment to
			/// charge.
			/// </summary>
			public void Init()
			{
				_runningTimerType = null;
				// The key is nullable so that _runningTimerType, which can be null, can index the
				// dictionary directly.
				_durationEvents = new Dictionary<SessionDurationType?, float>();
				foreach (SessionDurationType v in Enum.GetValues(typeof(SessionDurationType)))
				{
					_durationEvents.Add(v, 0);
				}
				_publicQueueTotalTime = 0;

				GamesStarted = 0;
				GamesResumed = 0;
				GamesAbandoned = 0;
				GamesWon = 0;
				GamesLost = 0;

				ChangeSessionTimerType(SessionDurationType.Menus);
			}

			/// <summary>
			/// Closes any running segment before switching, so each stretch of time is counted
			/// under exactly one type. Example: Menus started at 10s and a switch at 25s adds 15 to
			/// Menus, then times the new type from 25s.
			/// </summary>
			public void ChangeSessionTimerType(SessionDurationType durationType)
			{
				if (_runningTimerType != null)
				{
					EndTimedSessionEvent();
				}

				_runningTimerType = durationType;
				_runningTimerStartTime = Time.time;
			}

			public void EndTimedSessionEvent()
			{
				float elapsed = Time.time - _runningTimerStartTime;
				// Charges elapsed time to the current type; the timer type stays set and restarts
				// now, so a second call adds only the time since.
				_durationEvents[_runningTimerType] += elapsed;
				_runningTimerStartTime = Time.time;
			}

			public void JoinPublicQueue()
			{
				_publicQueueStartTime = Time.time;
			}

			/// <summary>
			/// Repeated join and leave pairs accumulate. For example, joining at 5s and leaving at
			/// 12s, then joining at 20s and leaving at 23s, gives a total of 10.
			/// </summary>
			public void LeavePublicQueue()
			{
				float elapsed = Time.time - _publicQueueStartTime;
				_publicQueueTotalTime += elapsed;
				_publicQueueStartTime = 0;
			}

			/// <summary>
			/// Reads only time already charged to _durationEvents, so call EndTimedSessionEvent
			/// first if the running segment should be included. It emits one event per duration
			/// type plus their sum. For example, Menus 30 and Singleplayer 90 with the rest at 0
			/// gives a Total Session Time of 120.
			/// </summary>
			public void ConvertToFinishedData(SavedSessionData savedSessionData)
			{
				float totalTime = 0;
				foreach (KeyValuePair<SessionDurationType?, float> kvp in _durationEvents)
				{
					SessionDurationType? durationType = kvp.Key;
					totalTime += kvp.Value;
					savedSessionData.StoreNewEvent(kvp.Value, "Session", "Session Time", durationType.ToString());
				}

				savedSessionData.StoreNewEvent(totalTime, "Session", "Session Time", "Total Session Time");
				savedSessionData.StoreNewEvent(_publicQueueTotalTime, "Session", "Public Queue Time");

				savedSessionData.StoreNewEvent(GamesStarted, "Session", "Games", "Started");
				savedSessionData.StoreNewEvent(GamesResumed, "Session", "Games", "Resumed");
				savedSessionData.StoreNewEvent(GamesAbandoned, "Session", "Games", "Abandoned");

				// The completed total is won plus lost; abandoned games are reported separately
				// and are not part of it.
				savedSessionData.StoreNewEvent(GamesWon + GamesLost, "Session", "Games", "Completed", "Total");
				savedSessionData.StoreNewEvent(GamesWon, "Session", "Games", "Completed", "Victory");
				savedSessionData.StoreNewEvent(GamesLost, "Session", "Games", "Completed", "Loss");
			}
		}

		/// <summary>
		/// With OptIn, only the members marked JsonProperty are serialized, which here means the
		/// two lists.
		/// </summary>
		[JsonObject(MemberSerialization.OptIn)]
		private class SavedSessionData : ISaveGameData
		{
			[JsonProperty]
			public List<string> EventNames;

			[JsonProperty]
			public List<float> EventValues;

			/// <summary>
			/// Leaves both lists null; when Json.NET loads the object through this constructor, it
			/// fills them from the saved data.
			/// </summary>
			public SavedSessionData()
			{

			}

			/// <summary>
			/// The lists must exist before ConvertToFinishedData runs, because that method calls
			/// back into StoreNewEvent.
			/// </summary>
			public SavedSessionData(ActiveSessionData sessionData)
			{
				EventNames = new List<string>();
				EventValues = new List<float>();
				sessionData.ConvertToFinishedData(this);
			}

			/// <summary>
			/// Appends to both lists together, so EventNames[i] always pairs with EventValues[i].
			/// The name is built from args by CreateEventName.
			/// </summary>
			public void StoreNewEvent(float value, params string[] args)
			{
				string eventName = CreateEventName(args);
				EventNames.Add(eventName);
				EventValues.Add(value);
			}

			public void OnSaveGamePreSerialize()
			{ }
			public void OnSaveGameDeserialized()
			{ }
		}
	}
}
