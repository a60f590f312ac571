using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RaldeRa.ArmelloEngine
{
	/// <summary>
	/// A kind of network message: its class, the types of its arguments, whether it is logged, and
	/// how a received one reaches the class's handlers.
	/// </summary>
	public class NetworkMessageType
	{
		private static readonly Dictionary<Type, NetworkMessageType> _types = new Dictionary<Type, NetworkMessageType>();

		private readonly Action<object[]> _dispatch;

		public NetworkMessageType(Type type, Type[] argumentTypes, Action<object[]> dispatch)
		{
			Type = type;
			ArgumentTypes = argumentTypes;
			_dispatch = dispatch;
			lock (_types) _types[type] = this;
		}

		public Type Type { get; private set; }
		public Type[] ArgumentTypes { get; private set; }
		public bool IsDispatchLogging { get; set; } = true;
		public bool IsNetworkLogging { get; set; } = true;

		public void Dispatch(object[] arguments)
		{
			_dispatch(arguments);
		}

		/// <summary>A message class registers its type when its base class is first used, so that is
		/// done here for a class this program has not sent or handled yet.</summary>
		public static NetworkMessageType Find(Type type)
		{
			for (Type t = type.BaseType; t != null; t = t.BaseType)
			{
				RuntimeHelpers.RunClassConstructor(t.TypeHandle);
			}
			lock (_types) return _types[type];
		}

		public override string ToString()
		{
			return Type.Name;
		}
	}

	/// <summary>
	/// What a network message carries: its type and arguments.
	/// </summary>
	public class MessageData
	{
		public NetworkMessageType MessageType { get; set; }
		public object[] Arguments { get; set; }

		public override string ToString()
		{
			return string.Format("{0}({1})", MessageType, string.Join(", ", Arguments));
		}
	}

	/// <summary>
	/// One network message as it travels: the sender's number for it and what it carries.
	/// </summary>
	public class NetworkMessageData
	{
		public int Id { get; set; }
		public MessageData MessageData { get; set; }

		public string Serialize()
		{
			return new JObject
			{
				["id"] = Id,
				["type"] = MessageData.MessageType.Type.AssemblyQualifiedName,
				["args"] = new JArray(MessageData.Arguments.Select(a => a == null ? JValue.CreateNull() : JToken.FromObject(a))),
			}.ToString(Formatting.None);
		}

		public static NetworkMessageData Deserialize(string text)
		{
			JObject json = JObject.Parse(text);
			NetworkMessageType type = NetworkMessageType.Find(Type.GetType((string)json["type"], true));
			JArray args = (JArray)json["args"];
			return new NetworkMessageData
			{
				Id = (int)json["id"],
				MessageData = new MessageData
				{
					MessageType = type,
					Arguments = type.ArgumentTypes.Select((t, i) => args[i].ToObject(t)).ToArray(),
				},
			};
		}

		public override string ToString()
		{
			return string.Format("#{0} {1}", Id, MessageData);
		}
	}
}
