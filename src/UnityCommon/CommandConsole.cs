/*
 * A static registry of text console commands. Each Register overload wraps a typed setter in a
 * parser delegate that checks the token count, converts each token to its parameter type and calls
 * the setter. The delegate is stored with its help text under the lowercased command name. Execute
 * splits the input into tokens, looks up the first one and either reports the command's value or
 * help text, or hands the tokens to the stored parser. outputStr carries the message back through
 * every layer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using System.ComponentModel;

namespace RaldeRa.UnityCommon
{
	public static class CommandConsole
	{
		/// <summary>
		/// Setters return true on success. On false, the wrapper replaces outputStr with the help
		/// text; outputStr is passed by ref so a successful setter can leave its own message.
		/// </summary>
		public delegate bool CommandSetter(ref string outputStr);
		public delegate bool CommandSetter<TParam0>(TParam0 param0, ref string outputStr);
		public delegate bool CommandSetter<TParam0, TParam1>(TParam0 param0, TParam1 param1, ref string outputStr);
		public delegate bool CommandSetter<TParam0, TParam1, TParam2>(TParam0 param0, TParam1 param1, TParam2 param2, ref string outputStr);
		public delegate bool CommandSetter<TParam0, TParam1, TParam2, TParam3>(TParam0 param0, TParam1 param1, TParam2 param2, TParam3 param3, ref string outputStr);
		public delegate bool CommandSetter<TParam0, TParam1, TParam2, TParam3, TParam4>(TParam0 param0, TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4, ref string outputStr);

		/// <summary>
		/// Receives every token, with the command name at index 0 and the arguments after it.
		/// </summary>
		public delegate bool CommandSetterParser(MatchCollection matches, ref string outputStr);

		/// <summary>
		/// Returns the current value; Execute calls ToString on it when a command with parameters
		/// is entered bare.
		/// </summary>
		public delegate object CommandValueStringGetter();

		private struct CommandInfo
		{
			public readonly string HelpDescription;
			/// <summary>
			/// Number of arguments the command expects; a non-zero value makes a bare command act
			/// as a query.
			/// </summary>
			public readonly int ParameterCount;
			public readonly CommandSetterParser SetterParser;
			public readonly CommandValueStringGetter ValueStringGetter;

			public CommandInfo(string helpDescription, int parameterCount, CommandSetterParser setterParser, CommandValueStringGetter valueStringGetter)
			{
				HelpDescription = helpDescription;
				ParameterCount = parameterCount;
				SetterParser = setterParser;
				ValueStringGetter = valueStringGetter;
			}
		}

		/// <summary>
		/// Keys are lowercased command names.
		/// </summary>
		private static Dictionary<string, CommandInfo> _commands = new Dictionary<string, CommandInfo>();

		static CommandConsole()
		{
			CommandNames = new List<string>();
		}

		#region Public
		public static List<string> CommandNames { get; private set; }

		/// <summary>
		/// The key is used as given, without lowercasing, so only lowercase names match registered
		/// commands.
		/// </summary>
		public static bool IsCommandRegistered(string command)
		{
			return _commands.ContainsKey(command);
		}

		public static string GetHelpDescription(string command)
		{
			CommandInfo info;
			if(_commands.TryGetValue(command, out info))
			{
				return info.HelpDescription;
			}
			return null;
		}

		/// <summary>
		/// Returns 0 both for zero-parameter commands and for unknown names.
		/// </summary>
		public static int GetCommandParameterCount(string command)
		{
			CommandInfo info;
			if (_commands.TryGetValue(command, out info))
			{
				return info.ParameterCount;
			}
			return 0;
		}

		public static void RegisterCommand(string command, string helpDescription, CommandSetter setter)
		{
			AddCommand(command.ToLower(), new CommandInfo(helpDescription,
				0, 
				delegate(MatchCollection matches, ref string outputStr)
				{

					// A zero-parameter command accepts only the bare name; any extra token returns
					// the help text and false.
					if (matches.Count != 1) // just the command
					{
						outputStr = helpDescription;
						return false;
					}
					if (setter(ref outputStr))
					{
						return true;
					}
					outputStr = helpDescription;
					return false;
				},
				null));
		}

		public static void RegisterCommand<TParam0>(string command, string helpDescription, CommandSetter<TParam0> setter, CommandValueStringGetter valueStringGetter = null) where TParam0 : IConvertible
		{
			AddCommand(command.ToLower(), new CommandInfo(helpDescription, 
                1, 
                delegate(MatchCollection matches, ref string outputStr)
                {
                    if (matches.Count != 2) // command + 1 param
                    {
                        outputStr = helpDescription;
                        return false;
                    }
                    TParam0 param0;

                    // A failed conversion returns false and leaves outputStr as the caller passed
                    // it; only a wrong token count or a refused setter sets the help text.
                    if (!ParseCommandArgument(matches[1].Value, out param0))
                    {
                        return false;
                    }

                    if (setter(param0, ref outputStr))
                    {
                        return true;
                    }
                    outputStr = helpDescription;
                    return false;
                },
                valueStringGetter));
		}

		public static void RegisterCommand<TParam0, TParam1>(string command, string helpDescription, CommandSetter<TParam0, TParam1> setter, CommandValueStringGetter valueStringGetter = null) where TParam0 : IConvertible where TParam1 : IConvertible
		{
			AddCommand(command.ToLower(), new CommandInfo(helpDescription, 
                2,
                delegate(MatchCollection matches, ref string outputStr)
                {
                    if (matches.Count != 3) // command + 2 params
                    {
                        outputStr = helpDescription;
                        return false;
                    }

                    TParam0 param0;
                    TParam1 param1;

                    // Arguments are converted left to right, and the first one that fails stops
                    // the command before the setter runs; the three-, four- and five-parameter
                    // forms work the same way.
                    if (!ParseCommandArgument(matches[1].Value, out param0))
                    {
                        return false;
                    }

                    if (!ParseCommandArgument(matches[2].Value, out param1))
                    {
                        return false;
                    }

                    if (setter(param0, param1, ref outputStr))
                    {
                        return true;
                    }
                    outputStr = helpDescription;
                    return false;
                },
                valueStringGetter));
		}

		public static void RegisterCommand<TParam0, TParam1, TParam2>(string command, string helpDescription, CommandSetter<TParam0, TParam1, TParam2> setter, CommandValueStringGetter valueStringGetter = null) where TParam0 : IConvertible where TParam1 : IConvertible where TParam2 : IConvertible
		{
			AddCommand(command.ToLower(), new CommandInfo(helpDescription,
                3,
                delegate(MatchCollection matches, ref string outputStr)
                {
                    if (matches.Count != 4) // command + 3 params
                    {
                        outputStr = helpDescription;
                        return false;
                    }

                    TParam0 param0;
                    TParam1 param1;
                    TParam2 param2;


                    if (!ParseCommandArgument(matches[1].Value, out param0))
                    {
                        return false;
                    }

                    if (!ParseCommandArgument(matches[2].Value, out param1))
                    {
                        return false;
                    }

                    if (!ParseCommandArgument(matches[3].Value, out param2))
                    {
                        return false;
                    }

                    if (setter(param0, param1, param2, ref outputStr))
                    {
                        return true;
                    }
                    outputStr = helpDescription;
                    return false;
                },
                valueStringGetter));
		}

		public static void RegisterCommand<TParam0, TParam1, TParam2, TParam3>(string command, string helpDescription, CommandSetter<TParam0, TParam1, TParam2, TParam3> setter, CommandValueStringGetter valueStringGetter = null) where TParam0 : IConvertible where TParam1 : IConvertible where TParam2 : IConvertible where TParam3 : IConvertible
		{
			AddCommand(command.ToLower(), new CommandInfo(helpDescription, 
                4, 
                delegate(MatchCollection matches, ref string outputStr)
                {
                    if (matches.Count != 5) // command + 4 params
                    {
                        outputStr = helpDescription;
                        return false;
                    }

                    TParam0 param0;
                    TParam1 param1;
                    TParam2 param2;
                    TParam3 param3;

                    if (!ParseCommandArgument(matches[1].Value, out param0))
                    {
                        return false;
                    }

                    if (!ParseCommandArgument(matches[2].Value, out param1))
                    {
                        return false;
                    }

                    if (!ParseCommandArgument(matches[3].Value, out param2))
                    {
                        return false;
                    }

                    if (!ParseCommandArgument(matches[4].Value, out param3))
                    {
                        return false;
                    }

                    if (setter(param0, param1, param2, param3, ref outputStr))
                    {
                        return true;
                    }
                    outputStr = helpDescription;
                    return false;
                },
                valueStringGetter));
		}

		public static void RegisterCommand<TParam0, TParam1, TParam2, TParam3, TParam4>(string command, string helpDescription, CommandSetter<TParam0, TParam1, TParam2, TParam3, TParam4> setter, CommandValueStringGetter valueStringGetter = null) where TParam0 : IConvertible where TParam1 : IConvertible where TParam2 : IConvertible where TParam3 : IConvertible where TParam4 : IConvertible
		{
			AddCommand(command.ToLower(), new CommandInfo(helpDescription, 
                5,
                delegate(MatchCollection matches, ref string outputStr)
                {
                    if (matches.Count != 6) // command + 5 params
                    {
                        outputStr = helpDescription;
                        return false;
                    }

                    TParam0 param0;
                    TParam1 param1;
                    TParam2 param2;
                    TParam3 param3;
                    TParam4 param4;

                    if (!ParseCommandArgument(matches[1].Value, out param0))
                    {
                        return false;
                    }

                    if (!ParseCommandArgument(matches[2].Value, out param1))
                    {
                        return false;
                    }

                    if (!ParseCommandArgument(matches[3].Value, out param2))
                    {
                        return false;
                    }

                    if (!ParseCommandArgument(matches[4].Value, out param3))
                    {
                        return false;
                    }

                    if (!ParseCommandArgument(matches[5].Value, out param4))
                    {
                        return false;
                    }

                    if (setter(param0, param1, param2, param3, param4, ref outputStr))
                    {
                        return true;
                    }
                    outputStr = helpDescription;
                    return false;
                },
                valueStringGetter));
		}

		public static void RegisterSimpleBoolCommand(string command, SimpleBoolCommandVar var)
		{
            // The help text is the name followed by "[true|false]", and the getter lets a bare
            // command print the current value.
            RegisterCommand<bool>(command, string.Format("{0} [true|false]", command), 
                var.SetValue, var.GetValue);
		}

		public static void DeregisterCommand(string command)
		{
			// Removes by the exact key given, so the lowercase form must be passed. Log.Assert
			// reports the case where no command had that key.
			Log.Assert(_commands.Remove(command), "Couldn't remove command: {0}", command);
			CommandNames.Remove(command);
		}

		public static bool Execute(string inputStr, ref string outputStr)
		{
			// Quoted runs are tried before space-separated runs. For example, 'say "hi there" 3'
			// gives the tokens say, "hi there" and 3. An unclosed quote such as '"hi there' gives
			// the tokens "hi and there.
			MatchCollection matches = Regex.Matches(inputStr, @"[\""].+?[\""]|[^ ]+"); // Break into command parameters, maintain quotes
			int count = matches.Count;
			// Empty or all-space input yields no tokens and returns false, leaving outputStr
			// unchanged.
			if (count == 0)
			{
				return false;
			}

			// Lowercased so that command names are matched without regard to case.
			string command = matches[0].Value.ToLower();

			CommandInfo info;
			if (!_commands.TryGetValue(command, out info))
			{
				return false;
			}

			// A command that takes parameters, entered with none, returns true and shows its value
			// if it has a getter, or its help text otherwise; zero-parameter commands skip this
			// and run their setter.
			if(count == 1 && info.ParameterCount > 0)
			{
				if(info.ValueStringGetter != null)
				{
					outputStr = info.ValueStringGetter().ToString();
				}
				else
				{
					outputStr = info.HelpDescription;
				}
				return true;
			}

			return info.SetterParser(matches, ref outputStr);
		}
		#endregion Public

		#region Private
		private static bool ParseCommandArgument<T>(string str, out T value) where T : IConvertible
		{
			// On any failure, value is left at the type's default.
			value = default(T);
			if (typeof(T) == typeof(string))
			{
				// Strips the surrounding quotes that the tokenizer keeps, so "hi there" becomes hi
				// there.
				str = str.Trim('"');
			}
			else if (typeof(T) == typeof(int))
			{
				int tryVal;
				// TryParse here only validates the token; the converter below produces the actual
				// value.
				if (!int.TryParse(str, out tryVal))
				{
					return false;
				}
			}
			else if (typeof(T) == typeof(bool))
			{
				bool tryVal;
				if (!bool.TryParse(str, out tryVal))
				{
					return false;
				}
			}
			else if (typeof(T) == typeof(float))
			{
				float tryVal;
				if (!float.TryParse(str, out tryVal))
				{
					return false;
				}
			}
			else if (typeof(T).IsEnum)
			{
				// Enum names are compared case-insensitively. Numeric strings such as "2" are
				// rejected because only names are checked.
				if (!Array.Exists(Enum.GetNames(typeof(T)), n => string.Equals(n, str, StringComparison.OrdinalIgnoreCase)))
				{
					return false;
				}
			}
			else
			{
				// Any other parameter type, such as double, logs a fatal error and returns false.
				Log.FatalError("type not supported");
				return false;
			}

			TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
			value = (T)converter.ConvertFromString(str);

			return true;
		}

		private static void AddCommand(string name, CommandInfo info)
		{
			// Dictionary.Add throws on a duplicate name before CommandNames is touched, so the two
			// collections stay in step.
			_commands.Add(name, info);
			CommandNames.InsertInOrder(name);
		}
		#endregion Private
	}
}
