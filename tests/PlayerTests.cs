/*
 * Checks player movement, the orbiting player camera and input-device detection by holding named
 * inputs for set times on the first level. Each test then compares positions, angles, animation
 * states and clip names. The expected camera numbers follow from a turn of 180 deg/s per unit of
 * input, a 12-unit orbit and a tilt that stays between -15 and 80 degrees. InputCheck and After
 * work as a pair: the first starts a ControllerTest, and the second feeds it 0.1 s of input and
 * reads back which device the game now reports.
 */
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest {
	static void InputCheck() {
		// The object is set active so that ControllerTest runs and updates
		// GameManager.inputDevice.
		Scenes.Root("Input Check").AddComponent<ControllerTest>().gameObject.SetActive(true);
	}

	static string After(params string[] held) {
		Hold(0.1f, held);
		return GameManager.inputDevice;
	}

	[Fact]
	public void InputRunsAndJumpsThePlayer() {
		WorldManager w = FirstLevel();
		PlayerController pc = w.playerController;
		Animation a = w.playerModel.animation;
		// The second AudioSource on the model plays both the jump and the landing sounds.
		AudioSource jumpLand = w.playerModel.GetComponents<AudioSource>()[1];
		// Forward for 0.4 s at 5 units/s moves the player from z = -4 to z = -2.
		Hold(0.4f, "Vertical=1");
		Near(new Vector3(0, 1, -2), w.player.position);
		Near(new Vector3(0, 0, 5), pc.targetVelocity);
		Assert.True(pc.grounded && pc.moving && a["run"].enabled);
		Press("Jump");
		Assert.True(pc.jumping && !pc.grounded && a["jump"].enabled);
		Assert.StartsWith("jump_Earth", jumpLand.clip.name);
		Engine.Run(0.5f);
		Assert.True(a["fall"].enabled);
		Engine.Run(0.25f);
		Assert.True(pc.grounded && !pc.jumping && a["land"].enabled && jumpLand.isPlaying);
		Assert.StartsWith("landed_Earth", jumpLand.clip.name);
		// Nothing is held during the jump, so the player lands where it took off.
		Near(new Vector3(0, 1, -2), pc.lastGroundedPosition);
		Engine.Run(0.3f);
		Assert.True(a["idle"].enabled);
		NothingLogged();
	}

	[Fact]
	public void CameraYawSurfaceAndSwitchesRuleTheController() {
		WorldManager w = FirstLevel();
		PlayerController pc = w.playerController;
		Transform p = w.player;
		GameObject stone = Scenes.Root("Stone Path", p.position);
		// The "Stone" tag on a trigger at the player's feet selects the stone footstep clips.
		stone.tag = "Stone";
		stone.AddComponent<BoxCollider>().isTrigger = true;
		stone.SetActive(true);
		// With pan at 90, forward input moves along +x, so 0.2 s at 5 units/s moves the player
		// from x = 0 to x = 1.
		w.playerCamera.pan = 90;
		Engine.Step();
		Hold(0.2f, "Vertical=1");
		Near(new Vector3(1, 1, -4), p.position);
		Assert.StartsWith("footsteps_Walking_Stone", w.playerModel.audio.clip.name);
		// While canMove is false, movement and jump input are both ignored.
		pc.canMove = false;
		Vector3 at = p.position;
		Hold(0.2f, "Vertical=1", "Jump");
		Near(at, p.position);
		Assert.False(pc.moving || pc.jumping);
		pc.canMove = true;
		// Setting isActive to false also freezes the player, even with canMove true.
		pc.isActive = false;
		Hold(0.2f, "Vertical=1");
		Near(at, p.position);
		pc.isActive = true;
		// With gravity off, the player stays 2 units up for 0.3 s; once gravity is back, it falls
		// onto the object named "Ground" within a second.
		pc.gravityEnabled = false;
		p.position = at + Vector3.up * 2;
		Engine.Run(0.3f);
		Near(at + Vector3.up * 2, p.position);
		Assert.False(pc.grounded);
		pc.gravityEnabled = true;
		Engine.Run(1);
		Near(at, p.position);
		Assert.True(pc.grounded);
		Assert.Equal("Ground", pc.ground.name);
	}

	[Fact]
	public void CameraOrbitsBehindThePlayerAndMouseLookPans() {
		WorldManager w = FirstLevel();
		Transform cam = w.playerCamera.transform;
		Engine.Run(0.5f);
		// After settling, the camera sits 12 units behind the player and 1 unit above it.
		Near(w.player.position + new Vector3(0, 1, -12), cam.position);
		// An input of 0.5 for 0.5 s at 180 deg/s gives 45 degrees, and 12 × sin 45° = 8.485 gives
		// the new offset.
		Hold(0.5f, "Mouse X=0.5");
		Assert.Equal(45, w.playerCamera.pan, 2);
		Near(w.player.position + new Vector3(-8.485f, 1, -8.485f), cam.position);
		Near(new Vector3(0.707f, 0, 0.707f), cam.forward);
		NothingLogged();
	}

	[Fact]
	public void TiltIsClampedAndTheJoystickRampsUp() {
		PlayerCamera c = FirstLevel().playerCamera;
		// With the controller device selected, mouse look has no effect.
		GameManager.switchInputDevice(GameManager.CONTROLLER);
		Hold(0.2f, "Mouse X=1");
		Assert.Equal(0, c.pan, 3);
		// Stick look accelerates by 0.05 a frame: 10 frames of 180 deg/s at 0.05..0.5.
		Hold(0.2f, "Joystick X=1");
		Assert.Equal(9.9f, c.pan, 2);
		// Holding the stick up for 2 s stops the tilt at -15, and holding it down for 3 s stops it
		// at 80: the two ends of the allowed range.
		Hold(2, "Joystick Y=1");
		Assert.Equal(-15, c.tilt, 3);
		Hold(3, "Joystick Y=-1");
		Assert.Equal(80, c.tilt, 3);
	}

	[Fact]
	public void SensitivityAndInversionSettersChangeTheLook() {
		PlayerCamera c = FirstLevel().playerCamera;
		Hold(0.2f, "Mouse Y=1");
		float down = c.tilt;
		// A frame without look input lets the tilt acceleration fall back to 0.
		Engine.Step();
		// The tilt goes from down to down/2: after inversion it moves back the other way at half
		// the earlier rate.
		c.setVerticalLook(true);
		c.setVerticalSensitivity(0);
		Hold(0.2f, "Mouse Y=1");
		Assert.True(down < 0);
		Assert.Equal(down / 2, c.tilt, 2);
		// A horizontal sensitivity of 1 gives 1.5 times the default turn: 1.5 × 45 = 67.5 degrees.
		c.setHorizontalSensitivity(1);
		Hold(0.5f, "Mouse X=0.5");
		Assert.Equal(67.5f, c.pan, 2);
		// With horizontal look inverted, the same 0.5 s input turns the pan back from 67.5 to 0.
		c.setHorizontalLook(true);
		Hold(0.5f, "Mouse X=0.5");
		Assert.Equal(0, c.pan, 2);
	}

	[Fact]
	public void AnObstaclePullsTheCameraInAndCloseRangeFadesThePlayer() {
		WorldManager w = FirstLevel();
		PlayerCamera c = w.playerCamera;
		Material body = w.playerModel.GetComponentInChildren<MeshRenderer>().material;
		// Looking along +x puts the left wall (its face at x = -9.5) behind the camera.
		Hold(0.5f, "Mouse X=1");
		Engine.Run(0.5f);
		// The wall pulls the camera in from its 12-unit orbit to about 9 units.
		Assert.InRange(c.currentDistance, 8.5f, 9.5f);
		// At x = -9 the player is half a unit from the wall face, so the camera closes to 0.4
		// units and the body turns transparent at alpha 0.5.
		w.player.position = new Vector3(-9, 1, -4);
		Engine.Step();
		Assert.Equal(0.4f, c.currentDistance, 3);
		Assert.Same(GameManager.commonAssets.transparentShader, body.shader);
		Assert.Equal(0.5f, body.color.a);
		// Away from the wall, the body gets the diffuse shader back at full alpha.
		w.player.position = new Vector3(0, 1, -4);
		Engine.Run(0.5f);
		Assert.Same(GameManager.commonAssets.diffuseShader, body.shader);
		Assert.Equal(1, body.color.a);
	}

	[Fact]
	public void PageFlipsSwingTheCameraAndCenterCameraRecentresIt() {
		PlayerCamera c = FirstLevel().playerCamera;
		// 0.75 s at 180 deg/s gives a pan of 135 degrees before the flip.
		Hold(0.75f, "Mouse X=1");
		Messenger.Broadcast(ListenerNames.PAGEFLIP_RIGHT);
		// The right page flip swings the camera to a pan of 180 and a tilt of 22.5.
		Engine.Run(1);
		Assert.Equal(180, c.pan, 2);
		Assert.Equal(22.5f, c.tilt, 2);
		// Look input hands the camera back; CenterCamera then turns it behind the model (yaw 0).
		Hold(0.02f, "Mouse X=1", "Mouse Y=1");
		Engine.Run(0.2f);
		Press("CenterCamera");
		Engine.Run(0.5f);
		// DeltaAngle counts 360 and 0 as equal.
		Assert.Equal(0, Mathf.DeltaAngle(c.pan, 0), 1);
		Assert.Equal(22.5f, c.tilt, 2);
	}

	[Fact]
	public void StickWithoutKeysSwitchesToControllerAndKeysSwitchBack() {
		InputCheck();
		// Stick input with no key held switches to "controller", and adding the W key switches
		// back to "keyboard".
		Assert.Equal("controller", After("Vertical=1"));
		Assert.Equal("keyboard", After("Vertical=1", "W"));
		NothingLogged();
	}

	[Fact]
	public void EachInputKeepsOrSwitchesTheDevice() {
		InputCheck();
		// Each burst runs for 0.1 s from the device the line before left behind. Mouse input gives
		// "keyboard", and a stick held at 0.4 does not switch away from it.
		Assert.Equal("keyboard", After("Vertical=-1", "DownArrow"));
		Assert.Equal("controller", After("Horizontal=-1"));
		Assert.Equal("controller", After("Vertical=1"));
		Assert.Equal("keyboard", After("Horizontal=1", "D"));
		Assert.Equal("controller", After("Joystick Y=1"));
		Assert.Equal("keyboard", After("Mouse Y=-1"));
		Assert.Equal("keyboard", After("Joystick X=0.4"));
	}
}
