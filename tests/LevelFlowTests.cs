/*
 * Follows a level from its arrival to its scoreboard. It covers entry transitions, the reverse
 * page turn and leaving through the exit door after the key. It also covers the scoreboard's
 * rolling counts, circles, badges, stored ranks and icon path. Small static helpers read the
 * scoreboard's digit renderers back into numbers and build the expected sequences. Board writes
 * the recorded and goal scores into GameManager before it spawns a scoreboard for them.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LevelFlowTests : GameTest {
	/// <summary>
	/// A digit d is drawn by a vertical texture offset of d/10, so an offset of 0.7 reads back as
	/// 7. Rounding absorbs float error in the offset.
	/// </summary>
	static int Digit(Renderer r) {
		return Mathf.RoundToInt(r.material.mainTextureOffset.y * 10);
	}

	/// <summary>
	/// Three renderers read as minutes, tens of seconds and seconds, and two read as tens and
	/// units. For example, digits 1, 3, 5 give 60 + 30 + 5 = 95.
	/// </summary>
	static int Shown(Renderer[] digits) {
		return digits.Length == 3 ? Digit(digits[0]) * 60 + Digit(digits[1]) * 10 + Digit(digits[2]) : Digit(digits[0]) * 10 + Digit(digits[1]);
	}

	static bool[] Lit(Renderer[] renderers) {
		return System.Array.ConvertAll(renderers, r => r.enabled);
	}

	/// <summary>
	/// Only changes are kept, so sampling every frame yields the distinct values the display
	/// showed, in order.
	/// </summary>
	static void Record(List<int> shown, Renderer[] digits) {
		int value = Shown(digits);
		if (shown.Count == 0 || shown[shown.Count - 1] != value) {
			shown.Add(value);
		}
	}

	/// <summary>
	/// Lists every integer from one end to the other, both ends included, counting up or down.
	/// Counted(12, 9) gives 12, 11, 10, 9, and equal ends give just that one value.
	/// </summary>
	static List<int> Counted(int from, int to) {
		var values = new List<int>();
		for (int v = from; v != to; v += from < to ? 1 : -1) {
			values.Add(v);
		}
		values.Add(to);
		return values;
	}

	/// <summary>
	/// Level is the scene index, and the other arguments are recorded and goal scores. Shared
	/// assets load only while GameManager.menuList is unset, so repeated calls in one test reuse
	/// them.
	/// </summary>
	static Scoreboard Board(int level, int time, int goalTime, int orbs, int goalOrbs, int flips, int goalFlips) {
		if (!GameManager.menuList) {
			SharedAssets();
		}
		GameManager.currentScene = level;
		GameManager.score_recordedTime = time;
		GameManager.score_goalTime = goalTime;
		GameManager.score_recordedCoins = orbs;
		GameManager.score_goalCoins = goalOrbs;
		GameManager.score_recordedFlips = flips;
		GameManager.score_goalFlips = goalFlips;
		return ((GameObject)Object.Instantiate(GameManager.menuList.scoreBoard)).GetComponent<Scoreboard>();
	}

	[Fact]
	public void FirstLevelAppearsAtOnceAndALaterLevelTurnsInAndWalksThePlayerInThroughItsDoor() {
		// Each Heard result is read back as how many times that message has been broadcast so far.
		var entered = Heard(ListenerNames.TRANSITION_IN);
		var complete = Heard(ListenerNames.TRANSITION_COMPLETE);
		var narration = Heard("StartNarration");
		WorldManager first = FirstLevel(1);
		Assert.Equal(new[] { 1, 1, 1 }, new[] { entered(), complete(), narration() });
		Assert.False(first.page.animation.isPlaying);
		Assert.Equal(Vector3.zero, first.page.transform.position);
		GameObject firstOrb = GameObject.Find("Orb 1");
		Scenes.Register();
		GameManager.transitionOut(2);
		WorldManager next = GameManager.currentWorld;
		Renderer body = next.playerModel.GetComponentInChildren<Renderer>();
		InDoor door = next.page.GetComponentInChildren<InDoor>();
		Assert.Equal(2, next.sceneIndex);
		Assert.Equal(3, next.totalOrbCount);
		Assert.Equal(2, entered());
		// Both pages animate at once while the new level turns in and the old one goes.
		Assert.True(next.page.animation.isPlaying && first.page.animation.isPlaying);
		Assert.Equal(0f, body.material.color.a);
		Engine.Run(2.04f);
		// By now the first level's objects are destroyed, so the orb reference tests false.
		Assert.False(firstOrb);
		Assert.Equal(2, complete());
		Assert.Equal(Vector3.zero, next.page.transform.position);
		Assert.True(door.doorPivot.animation.isPlaying);
		Assert.False(next.playerController.canMove);
		// Steps until the second level's narration starts. The 12 second guard makes a missed
		// broadcast fail the asserts instead of hanging.
		while (narration() < 2 && Time.time < 12) {
			Engine.Step();
		}
		Assert.Equal(1f, body.material.color.a);
		Assert.Equal(door.playerEndPosition.position.x, next.player.position.x, 3);
		Assert.Equal(door.playerEndPosition.position.z, next.player.position.z, 3);
		Assert.True(next.playerController.canMove && next.playerController.isActive);
		Assert.True(GameManager.commonAssets.guiCamera.animation.isPlaying);
		NothingLogged();
	}

	[Fact]
	public void AReverseTurnFoldsThePreviousPageAwayWithItsOpenClipAtTheTransitionRate() {
		WorldManager first = FirstLevel(1);
		Scenes.Register();
		GameManager.reverseTransition = true;
		GameManager.transitionAnimRate = 0.5f;
		GameManager.transitionOut(2);
		Engine.Run(0.4f);
		// With the rate at 0.5, 0.4 seconds of play leave the old page's open clip 0.4 × 0.5 = 0.2
		// seconds in.
		AnimationState open = first.page.animation[first.openAnim.name];
		Assert.True(open.enabled);
		Assert.Equal(0.2f, open.time, 3);
		NothingLogged();
	}

	[Fact]
	public void ExitDoorAfterTheKeyEndsTheLevelAndTheScoreboardCountsMovesTheIconAlongItsPathAndGoesOn() {
		Scenes.Register();
		WorldManager world = FirstLevel(1);
		Transform player = world.player;
		Renderer body = world.playerModel.GetComponentInChildren<Renderer>();
		var left = Heard(ListenerNames.TRANSITION_OUT);
		// Walking right for 0.3 s picks up the key, and right plus down then leads into the exit
		// door.
		Hold(0.3f, "Horizontal=1");
		Assert.True(world.keyFound);
		Hold(0.4f, "Horizontal=1", "Vertical=-1");
		// The body's alpha leaving 1 marks the start of the exit walk's fade. By then the player
		// stands on the door's end point in x and z.
		while (body.material.color.a == 1f) {
			Engine.Step();
		}
		Vector3 end = world.page.GetComponentInChildren<OutDoor>().playerEndPosition.position;
		Assert.Equal(new Vector2(end.x, end.z), new Vector2(player.position.x, player.position.z));
		while (left() == 0 && Time.time < 5) {
			Engine.Step();
		}
		Assert.False(player);
		Assert.True(player.localScale.x < 1);
		Assert.Equal(new[] { 60, 3, 2, 0, 0, 0 }, new[] { GameManager.score_goalTime, GameManager.score_goalCoins, GameManager.score_goalFlips, GameManager.score_recordedTime, GameManager.score_recordedCoins, GameManager.score_recordedFlips });
		Scoreboard board = GameObject.Find("Scoreboard(Clone)").GetComponent<Scoreboard>();
		Menu menu = board.GetComponent<Menu>();
		GameObject icon = board.GetComponent<ScoreboardMap>().moveIcon;
		Vector3[] path = iTweenPath.GetPath("path0");
		var times = new List<int>();
		float highest = -10;
		bool arrived = false;
		// Samples every frame until the scoreboard destroys itself, with a 20 second guard. Along
		// the way it tracks the icon's peak height and whether it reached path point 2.
		while (board && Time.time < 20) {
			Engine.Step();
			Record(times, board.playerScoreTimeRenderers);
			highest = Mathf.Max(highest, icon.transform.position.y);
			arrived |= icon.transform.position == path[2];
		}
		// Time rolls down one unit at a time from 180, three times the 60 goal, to the recorded 0.
		Assert.Equal(Counted(180, 0), times);
		Assert.Equal(path[1].y, highest, 3);
		Assert.True(arrived);
		// A time and flip count at or under their goals light all three circles, while 0 orbs out
		// of 3 light none.
		Assert.Equal(new[] { true, true, true }, Lit(board.timeCircles));
		Assert.Equal(new[] { true, true, true }, Lit(board.flipCircles));
		Assert.Equal(new[] { false, false, false }, Lit(board.coinCircles));
		Assert.False(world.page);
		Engine.Run(0.3f);
		// After the scoreboard the menu's second button is selected. Horizontal moves between the
		// two buttons, and Select on the second loads scene 2.
		Assert.True(menu.menuButtons[1].selected);
		Hold(0.1f, "Horizontal=1");
		Assert.True(menu.menuButtons[0].selected);
		Engine.Run(0.3f);
		Hold(0.1f, "Horizontal=-1");
		Assert.True(menu.menuButtons[1].selected);
		Press("Select");
		Assert.Equal(2, GameManager.currentWorld.sceneIndex);
		NothingLogged();
	}

	[Fact]
	public void ScoreboardRollsDigitsWithCarryAndBorrowLightsCirclesAndBadgesOnlyWhereAllThreeReachAndKeepsTheBetterRank() {
		// Scene 4, with time 95 against a goal of 40, orbs 12 of 15, and flips 9 against 4.
		Scoreboard board = Board(4, 95, 40, 12, 15, 9, 4);
		var times = new List<int>();
		var orbs = new List<int>();
		var flips = new List<int>();
		while (board && Time.time < 10) {
			Engine.Step();
			Record(times, board.playerScoreTimeRenderers);
			Record(orbs, board.playerScoreCoinRenderers);
			Record(flips, board.playerScoreFlipRenderers);
		}
		// Time and flips count down from three times their goals (120 = 3 × 40, 12 = 3 × 4), and
		// orbs count up from 0, each one unit at a time.
		Assert.Equal(Counted(120, 95), times);
		Assert.Equal(Counted(0, 12), orbs);
		Assert.Equal(Counted(12, 9), flips);
		// Only orbs reach a second circle, so only the last badge, whose circle all three share,
		// lights.
		Assert.Equal(new[] { false, false, true }, Lit(board.timeCircles));
		Assert.Equal(new[] { false, true, true }, Lit(board.coinCircles));
		Assert.Equal(new[] { false, false, true }, Lit(board.flipCircles));
		Assert.Equal(new[] { false, false, true }, Lit(board.badgeRenderers));
		// Rank 2 is the index of the lowest lit badge, and it is stored at levelRanks[level - 1].
		Assert.Equal(2, GameManager.levelRanks[3]);
		// A stored 1 already beats the 2 these scores earn, so the 1 is kept.
		GameManager.levelRanks[4] = 1;
		board = Board(5, 95, 40, 12, 15, 9, 4);
		Engine.Run(10);
		Assert.False(board);
		Assert.Equal(1, GameManager.levelRanks[4]);
		// Scene 0 still runs the count and closes the board.
		board = Board(0, 95, 40, 12, 15, 9, 4);
		Engine.Run(10);
		Assert.False(board);
		NothingLogged();
	}

	[Fact]
	public void SelectSkipsTheCountToTheEndAndTheIconToThePathEnd() {
		// Time 30 under 40, all 3 orbs, and 1 flip under 2 reach every circle.
		Scoreboard board = Board(2, 30, 40, 3, 3, 1, 2);
		GameObject icon = board.GetComponent<ScoreboardMap>().moveIcon;
		Engine.Run(1.7f);
		// Select in mid-count jumps each display to its final value and the icon to the last point
		// of path1, the path used for level 2.
		Press("Select");
		Assert.Equal(new[] { 30, 3, 1 }, new[] { Shown(board.playerScoreTimeRenderers), Shown(board.playerScoreCoinRenderers), Shown(board.playerScoreFlipRenderers) });
		Assert.Equal(new[] { true, true, true }, Lit(board.badgeRenderers));
		Assert.Equal(iTweenPath.GetPath("path1")[2], icon.transform.position);
		Engine.Run(0.2f);
		Assert.False(board);
		// With all badges lit the rank is 0.
		Assert.Equal(0, GameManager.levelRanks[1]);
	}
}
