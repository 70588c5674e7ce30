using Xunit;
public class GameTests
{
	[Fact]
	public void Smoke()
	{
		Assert.Contains("[Create Profile]", UnityEngine.Host.Open(Scenes.Build));
	}
}
