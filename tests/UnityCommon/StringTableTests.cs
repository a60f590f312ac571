/*
 * Checks StringTable after a started scene: lookups by key and by hashed id, random variants,
 * replacement tags with gender, and sentence formatting. Also checks culture and fonts per
 * language, the Steam language setting, language switching and CSV loading. Started boots the
 * scene each time and returns the table singleton.
 */
using System;
using System.Collections.Generic;
using RaldeRa.UnityCommon;
using UnityEngine;
using Xunit;
using Key = RaldeRa.UnityCommon.StringTable.ReplacementKey;

namespace Tests.UnityCommon
{
	public class StringTableTests
	{
		static StringTable Started()
		{
			Scene.Start();
			Assert.True(StringTable.HasInstance);
			return StringTable.Instance;
		}

		[Fact]
		public void TextByKeyAndByIdWithTheKeyAsFallback()
		{
			StringTable table = Started();
			Assert.Equal("OK", table.GetText("ui_ok"));
			// The id is the hash of the upper-case key, and lookup by key also matches lower case.
			Assert.Equal("OK", table.GetText(StringTable.CalculateIdHash("UI_OK")));
			// An unknown key comes back as itself and doesn't count as text.
			Assert.Equal("NOT_A_KEY", table.GetText("NOT_A_KEY"));
			Assert.False(table.HasText("NOT_A_KEY"));
			Assert.Equal("She finished every quest", StringTable.Strings.ACCOLADE_ALLQUESTSCOMPLETED_FEMALE);
			Assert.Equal("PAUSE_MENU_QUIT", StringTable.Strings.PAUSE_MENU_QUIT);
			Assert.Equal("House rules change how a game plays.\nGames with \"house rules\" on don't count toward progress.", table.GetText("OPTIONS_HOUSE_RULES_FIRST_TIME_WARNING"));
			// Carriage returns are removed so the check holds for either line ending.
			Assert.Equal("Tell us what happened,\nand what you expected instead.", table.GetText("REPORT_BUG_DESCRIPTION_INSTRUCTIONS").Replace("\r", ""));
		}

		[Fact]
		public void RandomVariantComesFromTheGroup()
		{
			StringTable table = Started();
			var variants = new[] { "He finished every quest", "No quest was left undone by him" };
			Assert.Equal(variants, table.GetTextVariantsOrNull("ACCOLADE_ALLQUESTSCOMPLETED_MALE"));
			var seen = new HashSet<string>();
			// Sixty draws from two variants, and the set must hold both of them and nothing else.
			for (int i = 0; i < 60; i++) seen.Add(table.GetRandomTextVariant("ACCOLADE_ALLQUESTSCOMPLETED_MALE"));
			Assert.True(seen.SetEquals(variants));
			// A key with no group gives back the key itself.
			Assert.Equal("NO_GROUP", table.GetRandomTextVariant("NO_GROUP"));
		}

		[Fact]
		public void IdLeadsBackToItsKey()
		{
			StringTable table = Started();
			// The key is formatted first, so 1 with {0:00} gives HERO_WOLF_01_NAME.
			Assert.Equal("HERO_WOLF_01_NAME", table.LookupId(StringTable.CalculateIdHash("HERO_WOLF_{0:00}_NAME", 1)));
			Assert.Null(table.LookupId(StringTable.CalculateIdHash("NOT_A_KEY")));
		}

		[Fact]
		public void ReplacementsFillPlayersHeroesWithTheirGenderAndPerilLinks()
		{
			StringTable table = Started();
			Assert.Equal("Ann joined the room", table.FormatLineReplacement(StringTable.Strings.MP_MSG_LOBBY_PLAYER_JOINED, Key.player, "Ann"));
			// The hero tag names a table key. Its text replaces the tag, and the hero's gender
			// picks he, just as the female hero below gets she.
			string line = table.FormatLineReplacements(table.GetText("STATUS_HERO_FACED_PERIL"),
				Key.hero, "<stringtableid=HERO_WOLF_01_NAME>", Key.format_perilcard_url, "PerilCard01");
			Assert.Equal("The Wolf Captain faced [url=\"card://PerilCard01\"][u]a peril[/u][/url], and he won", line);
		}

		[Fact]
		public void FemaleHeroLineTakesTheFemaleForm()
		{
			StringTable table = Started();
			string line = table.FormatLineReplacement(table.GetText("STATUS_HERO_FACED_PERIL"), Key.hero, "<stringtableid=HERO_RAT_01_NAME>");
			Assert.EndsWith(", and she won", line);
		}

		[Fact]
		public void FormatSentenceCapitalisesAndEndsEnglishSentences()
		{
			StringTable table = Started();
			// English adds a full stop, except after existing punctuation such as !.
			Assert.Equal("The end.", table.FormatSentence("the end"));
			Assert.Equal("Go!", table.FormatSentence("Go!"));
			table.SetLanguage(SupportedLanguage.French);
			// In French the first letter is still capitalised, but no full stop is added.
			Assert.Equal("La fin", table.FormatSentence("la fin"));
		}

		[Fact]
		public void CultureAndFontsFollowTheCurrentLanguage()
		{
			StringTable table = Started();
			var bold = new Font { name = "Body-Bold" };
			var regular = new GameObject("ui font").AddComponent<UIFont>();
			Assert.Equal("en-US", table.GetCultureString());
			Assert.Same(bold, table.GetTrueTypeFont(bold));
			// In English the bold font comes back unchanged, while a UIFont has no TrueType
			// counterpart.
			Assert.Null(table.GetTrueTypeFont(regular));
			table.SetLanguage(SupportedLanguage.French);
			Assert.Equal("fr-FR", table.GetCultureString());
			// In French, both fonts map to French fonts by weight.
			Assert.Equal("FrenchBold", table.GetTrueTypeFont(bold).name);
			Assert.Equal("FrenchRegular", table.GetTrueTypeFont(regular).name);
		}

		[Fact]
		public void SanitizeTextEscapesForCsv()
		{
			Started();
			// Quotes are doubled, and curly quotes and apostrophes become straight. The ellipsis
			// becomes three dots, and each line break becomes a backslash followed by n.
			Assert.Equal("He said \"\"hi\"\" \"\"twice\"\"\\nit's done...\\n", StringTable.SanitizeText("He said \"hi\" “twice”\r\nit’s done…\n"));
		}

		[Fact]
		public void DefaultLanguageComesFromTheSteamSetting()
		{
			try
			{
				Environment.SetEnvironmentVariable("STEAM_LANGUAGE", "french");
				// STEAM_LANGUAGE alone is ignored; it only applies once STEAM_INITIALIZED is also
				// set.
				Assert.Equal(SupportedLanguage.English, Started().CurrentLanguage);
				Environment.SetEnvironmentVariable("STEAM_INITIALIZED", "true");
				StringTable table = Started();
				Assert.Equal(SupportedLanguage.French, table.CurrentLanguage);
				Assert.Equal("Valider", StringTable.Strings.UI_OK);
			}
			finally
			{
				Environment.SetEnvironmentVariable("STEAM_INITIALIZED", null);
				Environment.SetEnvironmentVariable("STEAM_LANGUAGE", null);
			}
		}

		[Fact]
		public void SwitchingLanguageLoadsItsTableAndTellsListeners()
		{
			StringTable table = Started();
			var sent = new List<SupportedLanguage>();
			Action<SupportedLanguage> handler = sent.Add;
			StringTable.Message.LanguageChanged.Add(handler);
			try
			{
				// The French table isn't loaded until French is chosen.
				Assert.Null(table.GetTable(SupportedLanguage.French));
				table.SetLanguage(SupportedLanguage.French);
				Assert.Equal("Le Capitaine Loup a rejoint la salle", table.FormatLineReplacement(StringTable.Strings.MP_MSG_LOBBY_PLAYER_JOINED, Key.player, "<stringtableid=HERO_WOLF_01_NAME>"));
				// A key missing from the French table comes back as its name.
				Assert.Equal("UI_ASK_LEAVE_GAME", StringTable.Strings.UI_ASK_LEAVE_GAME);
				table.SetLanguage(SupportedLanguage.English);
				Assert.Equal("Back", StringTable.Strings.UI_BACK);
				// Each switch sends one LanguageChanged message, in order.
				Assert.Equal(new[] { SupportedLanguage.French, SupportedLanguage.English }, sent);
			}
			finally
			{
				StringTable.Message.LanguageChanged.Remove(handler);
			}
		}

		[Fact]
		public void CsvLoadingSkipsAnotherLanguagesFileAndKeepsTheFirstOfTwoRows()
		{
			Started();
			// The header names English, one key appears twice, and the last row has a single
			// field.
			var csv = new TextAsset("Key,English\nA_1,first\nA_1,second\nONE_FIELD\n");
			var french = new StringTable.Table(SupportedLanguage.French, csv);
			french.Load();
			// A French table skips a file whose header names another language.
			Assert.Empty(french.Ids);
			var english = new StringTable.Table(SupportedLanguage.English, csv);
			english.Load();
			Assert.Equal("first", english.GetText("A_1"));
			// Only the first A_1 row is kept, and the one-field row adds nothing.
			Assert.Equal(new[] { "A_1" }, english.Ids);
		}
	}
}
