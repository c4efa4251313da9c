using UnityEngine;
using Xunit;

public class IntroTests {

	[Fact]
	public void IntroGoesToTitleAfterItsDelay() {
		using (GameFixture game = new GameFixture()) {
			game.Load("Intro");
			game.Step(IntroUI.DELAY);
			Assert.Equal("Intro", game.Scene);
			// The transition covers the screen over IN_DELAY frames, then Title loads.
			Assert.True(game.StepUntilScene("Title", TransitionCanvas.IN_DELAY + 3));
			Assert.Empty(EngineHost.exceptions);
		}
	}
}
