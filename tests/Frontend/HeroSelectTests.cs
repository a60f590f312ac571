using RaldeRa.ArmelloUnity;
using UnityEngine;
using Xunit;

namespace Tests.Frontend
{
	public class HeroSelectTests
	{
		[Fact]
		public void DescriptionAndPlayerListShowTheirTexts()
		{
			Scene.Start();
			Engine.LoadScene("Frontend");
			var description = Object.FindObjectOfType<HeroSelectDescription>();
			description.SetNameDesc("Wolf", "HERO_WOLF_01_DESC");
			Assert.Equal("Wolf", description.Name.text);
			Assert.Equal("Leads the wolves from the front", description.Description.text);

			var list = Object.FindObjectOfType<HeroSelectPlayerList>();
			for (int i = 0; i < 3; i++)
			{
				var entry = new GameObject("entry" + i).AddComponent<UILabel>();
				entry.text = "Player " + i;
				entry.transform.localScale = Vector3.one * 5;
				list.AddItem(entry.transform);
			}
			Assert.Equal(new[] { -100f, 0f, 100f }, list.HeroList.ConvertAll(t => t.localPosition.x));
			Assert.Equal(Vector3.one, list.HeroList[2].localScale);
			Assert.Equal("Player 1", list.transform.GetChild(1).GetComponent<UILabel>().text);

			list.DestroyAll();
			Scene.Frames(1);
			Assert.Empty(list.HeroList);
			Assert.Equal(0, list.transform.childCount);
		}
	}
}
