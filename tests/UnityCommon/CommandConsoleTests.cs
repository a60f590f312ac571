/*
 * Registers commands with typed arguments in CommandConsole and runs text lines through Execute.
 * Checks parsing, the getter used when no argument is given, help text and unknown commands. Every
 * command is deregistered at the end because the console keeps them between tests.
 */
using RaldeRa.UnityCommon;
using Xunit;

namespace Tests.UnityCommon
{
	public class CommandConsoleTests
	{
		enum Colour { Red, Green }

		[Fact]
		public void TypedCommandsRunWithTheirOutput()
		{
			Colour colour = Colour.Red;
			CommandConsole.RegisterCommand<string, int>("say", "say text times", (string text, int times, ref string o) => { o = text + "*" + times; return true; });
			CommandConsole.RegisterCommand<Colour>("colour", "colour name", (Colour c, ref string o) => { colour = c; return true; }, () => colour);
			CommandConsole.RegisterCommand<bool, float, int, string, Colour>("five", "five args", (bool b, float f, int i, string s, Colour c, ref string o) => { o = $"{b}{f}{i}{s}{c}"; return true; });
			var flag = new SimpleBoolCommandVar();
			CommandConsole.RegisterSimpleBoolCommand("flag", flag);
			try
			{
				string output = null;
				// Names match regardless of case, and a quoted argument keeps its space.
				Assert.True(CommandConsole.Execute("SAY \"hello world\" 3", ref output));
				Assert.Equal("hello world*3", output);
				// x isn't an int, so the line fails.
				Assert.False(CommandConsole.Execute("say hi x", ref output));
				Assert.True(CommandConsole.Execute("colour green", ref output));
				Assert.Equal(Colour.Green, colour);
				// The enum takes a name, not a number.
				Assert.False(CommandConsole.Execute("colour 1", ref output));
				// With no argument, the getter's value becomes the output.
				Assert.True(CommandConsole.Execute("colour", ref output));
				Assert.Equal("Green", output);
				Assert.True(CommandConsole.Execute("five true 1.5 2 x red", ref output));
				Assert.Equal("True1.52xRed", output);
				Assert.True(CommandConsole.Execute("flag true", ref output));
				Assert.True(flag.Value);
				// Passes if the bare command fails or returns the help text as its output.
				Assert.False(CommandConsole.Execute("say", ref output) && output != "say text times");
				Assert.Equal("say text times", CommandConsole.GetHelpDescription("say"));
				Assert.False(CommandConsole.Execute("nothing", ref output));
			}
			finally
			{
				CommandConsole.DeregisterCommand("say");
				CommandConsole.DeregisterCommand("colour");
				CommandConsole.DeregisterCommand("five");
				CommandConsole.DeregisterCommand("flag");
			}
			Assert.False(CommandConsole.IsCommandRegistered("say"));
		}
	}
}
