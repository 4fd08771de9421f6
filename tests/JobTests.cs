using System.Linq;
using Cynevik;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Play;

namespace Tests
{
	/// <summary>
	/// One test a job of the game, through the example's scenes and input.
	/// </summary>
	public class JobTests
	{
		[Fact]
		public void MainMenuButtonsLoadScenesShowComingSoonAndQuit()
		{
			Start();
			Run("wait 0.1", "click comingsoon");
			var services = GameObject.FindWithTag("GlobalServices");
			Assert.NotNull(services);
			Assert.NotNull(Engine.objects.FirstOrDefault(g => g.name == "Coming Soon(Clone)"));
			Assert.True(Playing("menuButtonPress"));
			Run("click start");
			Assert.Equal("Gameplay", Application.loadedLevelName);
			Assert.True(Playing("menuStartGame"));
			Assert.True(services == GameObject.FindWithTag("GlobalServices"));

			Start();
			Run("wait 0.1", "click exit");
			Assert.True(Engine.quit);
			Assert.True(Playing("exitGame"));
			Start();
			Run("press escape");
			Assert.True(Engine.quit);
		}

		[Fact]
		public void CreditsBackReturnsToTheMainMenu()
		{
			Start();
			Run("wait 0.1", "click credits");
			Assert.Equal("Credits", Application.loadedLevelName);
			Run("click back");
			Assert.Equal("MainMenu", Application.loadedLevelName);
			Assert.True(Playing("menuBack"));
		}
	}
}
