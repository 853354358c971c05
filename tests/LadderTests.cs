/*
 * Builds a 2×5×2 ladder volume with a ledge behind its top, then loads the first level. It drives
 * input to check several things: Use mounts the ladder and snaps the player's x, climbing stays
 * inside the volume, and sideways walking keeps control. Climbing past the top leaves the player
 * standing on the ledge.
 */
using UnityEngine;
using Xunit;
using static Scenes;

public class LadderTests : GameTest {
	[Fact]
	public void UseMountsVerticalClimbsWithinTheLadderAndItsTopPutsThePlayerOnTheLedge() {
		GameObject ladder = Root("Ladder", new Vector3(-1, 2.5f, -4));
		ladder.AddComponent<BoxCollider>().size = new Vector3(2, 5, 2);
		ladder.AddComponent<LadderVolume>();
		// The ledge spans y 4 to 5 and z -3 to -1. Its top meets the ladder's top at y 5, and it
		// sits right behind the ladder's back face at z -3.
		GameObject ledge = Root("Ledge", new Vector3(-1, 4.5f, -2));
		ledge.AddComponent<BoxCollider>().size = new Vector3(2, 1, 2);
		ladder.SetActive(true);
		ledge.SetActive(true);
		WorldManager world = FirstLevel();
		Transform player = world.player;
		Engine.Run(0.2f);

		Press("Use");
		Assert.False(world.playerController.canMove);
		Assert.False(world.pageFlip.isActive);
		Assert.Equal(-1, player.position.x);
		Hold(0.1f, "Vertical=1");
		Assert.Equal(2, player.position.y, 2);
		Hold(0.5f, "Vertical=-1");
		Assert.InRange(player.position.y, 0.8f, 1.01f);
		Press("Use");
		Assert.True(world.playerController.canMove);

		Press("Use");
		Hold(0.2f, "Horizontal=-1");
		Assert.True(world.playerController.canMove);
		Hold(0.4f, "Horizontal=1");
		Press("Use");
		Hold(0.5f, "Vertical=1");
		Assert.True(world.playerController.canMove);
		Assert.True(world.playerController.grounded);
		Assert.Equal(6, player.position.y, 2);
		Assert.InRange(player.position.z, -2.5f, -2);
		NothingLogged();
	}
}
