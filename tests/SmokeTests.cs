using UnityEngine;
using Xunit;

public class SmokeTests : World
{
	[Fact]
	public void MoveTheSelectedCube()
	{
		StartLevel1();
		Press("KeyboardRight");
		Assert.True(new Vector3(2, 2, 0) == GameMaster.instance.playerControllers[0].transform.position);
		Assert.Equal("1", GUIMaster.instance.movesLabel.text);
	}
}
