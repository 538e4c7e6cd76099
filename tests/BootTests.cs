/*
 * Starts a fresh session and checks that launch prints its launch line, loads scene 1 onto the
 * MainMenu node and logs no error.
 */
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootLoadsTheMenuWithItsMainPage()
	{
		using (Session game = new Session())
		{
			Assert.Contains("adjust: launched", game.Output);
			Assert.Contains("scene 1 loaded", game.Output);
			Assert.Equal(1, Application.loadedLevel);
			Assert.Equal("MainMenu", Transition.manager.active_node);
			Assert.Equal(0, Host.ErrorCount);
		}
	}
}
