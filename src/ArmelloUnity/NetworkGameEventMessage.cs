using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RaldeRa.ArmelloEngine;

namespace RaldeRa.ArmelloUnity
{
	/// <summary>
	/// Carries the game events the authority sends to the other players of a match, as a network
	/// message: the event's kind, its number and its arguments as the engine's serializer writes
	/// them. A receiver queues the event on its game's sequence manager.
	/// </summary>
	public class NetworkGameEventMessage : NetworkMessage<NetworkGameEventMessage, string, int, string>
	{
		/// <summary>Started for each match; a second start changes nothing.</summary>
		public static void Register()
		{
			NetworkGameEvent.Transmit = Transmit;
			Remove(OnReceived);
			Add(OnReceived);
		}

		private static void Transmit(NetworkGameEvent networkGameEvent)
		{
			if (Game.Instance.IsMultiplayer)
			{
				JsonSerializer serializer = Game.CreateJsonSerializer();
				string args = new JArray(networkGameEvent.Args.Select(a => a == null ? JValue.CreateNull() : JToken.FromObject(a, serializer))).ToString(Formatting.None);
				SendToOthers(networkGameEvent.Name, networkGameEvent.Index, args);
			}
		}

		private static void OnReceived(string name, int index, string args)
		{
			if (!Game.HasInstance)
			{
				return;
			}
			JsonSerializer serializer = Game.CreateJsonSerializer();
			JArray array = JArray.Parse(args);
			System.Type[] types = NetworkGameEvent.GetArgTypes(name) ?? new System.Type[0];
			object[] values = types.Select((type, i) => array[i].ToObject(type, serializer)).ToArray();
			Game.Instance.NetworkGameSequenceManager.Receive(new NetworkGameEvent { Name = name, Index = index, Args = values });
		}
	}
}
