// Enemies and hazards of the second stage.
using UnityEngine;
using Xunit;

public class HazardTests
{
	/// <summary>
	/// Reads Game.Player afresh on each use, so after a scene change the asserts see the player of
	/// the new scene.
	/// </summary>
	static Player3D P { get { return Game.Player; } }


	/// <summary>
	/// The player starts two units left of the boss and aims half a unit above its centre. The
	/// first E tap only enters dash mode, and the second commits the dash and costs 40, so the
	/// gauge goes from 100 to 60. Taking out the boss refills it to 100, at which the bar's x scale
	/// reads 2, and the gate shows its open sprite two frames later.
	/// </summary>
	[Fact]
	public void ADashThroughTheBossTakesItOutRefillsTheComboBarAndOpensTheGate()
	{
		Game.ToStage("Stage02");
		GameObject boss = GameObject.Find("Boss");
		Gate gate = Game.Find<Gate>("Gate");
		// The gate has to start closed, or the later open sprite would prove nothing.
		Assert.Equal(gate.closed, gate.gateSp.sprite);
		Game.Place(boss.transform.position.x - 2f, 0.01f);
		Game.Aim(boss.transform.position + new Vector3(0, 0.5f, 0));
		Game.Tap(KeyCode.E);
		Game.Tap(KeyCode.E);
		Assert.Equal(60, P.currentComboGauge);
		Game.Frames(20);
		Assert.False(boss.activeSelf);
		Assert.False(P.IsDead());
		Assert.Equal(100, P.currentComboGauge);
		Assert.Equal(2f, P.comboBar.transform.localScale.x, 3);
		Game.Frames(2);
		Assert.Equal(gate.opned, gate.gateSp.sprite);
		// Locking again must bring the closed sprite back, so the gate follows its lock both ways.
		gate.SetLock(true);
		Game.Frames(2);
		Assert.Equal(gate.closed, gate.gateSp.sprite);
		Game.NoErrors();
	}

	[Fact]
	public void PlatformsFollowTheirPathsBackAndForthOrRoundAgain()
	{
		Game.ToStage("Stage02");
		Transform plat = GameObject.Find("MovingPlatform").transform;
		Transform monster = GameObject.Find("Monster").transform;
		// What it carries is let go when it jumps from its last point back to the first.
		Transform[] riders = { new GameObject("Rider0").transform, new GameObject("Rider1").transform };
		// Both riders hang under the monster so that the end of the loop can check they were let
		// go.
		foreach (Transform r in riders) r.parent = monster;
		// minX starts at 99 and maxX at 0, so the first real platform position replaces both.
		float maxX = 0f, minX = 99f, monsterMaxY = 0f;
		bool monsterBack = false;
		// 400 frames give the platform time to reach both ends and the monster time to go up and
		// come back.
		for (int i = 0; i < 400; i++)
		{
			Game.Frames(1);
			maxX = Mathf.Max(maxX, plat.position.x);
			minX = Mathf.Min(minX, plat.position.x);
			monsterMaxY = Mathf.Max(monsterMaxY, monster.position.y);
			// The monster counts as back only after it has been above 3.9 and is then below 2.1
			// again and left of 12.1. That means it went round to its start rather than only
			// rising.
			if (monsterMaxY > 3.9f && monster.position.y < 2.1f && monster.position.x < 12.1f) monsterBack = true;
		}
		// The platform turns at x 8 and x 4, to one decimal.
		Assert.Equal(8f, maxX, 1);
		Assert.Equal(4f, minX, 1);
		Assert.True(monsterBack);
		Assert.All(riders, r => Assert.Null(r.parent));
	}

	[Fact]
	public void AHitBossHoldsStillAndEnemiesAndCannonsKillOnContact()
	{
		Game.ToStage("Stage02");
		GameObject boss = GameObject.Find("Boss");
		// With life set to 200, the hit of 100 leaves the boss at 100, so it stays active.
		boss.GetComponent<EnemyObj>().life = 200;
		boss.GetComponent<EnemyObj>().Reaction(100);
		Assert.True(boss.activeSelf);
		float x = boss.transform.position.x;
		// For 60 frames after the hit its x must not change, and by 180 frames it must be moving
		// again.
		Game.Frames(60);
		Assert.Equal(x, boss.transform.position.x, 3);
		Game.Frames(120);
		Assert.NotEqual(x, boss.transform.position.x);

		// With the boss switched off, any cannonball found after 150 frames does not come from the
		// boss.
		boss.SetActive(false);
		Game.Frames(150);
		Assert.NotEmpty(Object.FindObjectsOfType(typeof(CannonBall)));
		// Standing at the monster's x at height 1.6 puts the player in its body, and two frames
		// are enough for the contact to kill.
		Game.Place(GameObject.Find("Monster").transform.position.x, 1.6f);
		Game.Frames(2);
		Assert.True(P.IsDead());
	}

	[Fact]
	public void AMonsterLeavesItsPathForAPlayerWithinItsRadius()
	{
		Game.ToStage("Stage02");
		GameObject monster = GameObject.Find("Monster");
		// Putting the player under the monster at floor height brings it inside the monster's
		// radius, so within 10 frames it stops following its path.
		Game.Place(monster.transform.position.x, 0.01f);
		Game.Frames(10);
		Assert.False(monster.GetComponent<FollowPath>().isMoving);
		// Within a step of its target it stops there, not back at the point it left. It looks from
		// a collider ahead of its pivot, which still sees the player from there.
		BoxCollider eye = monster.GetComponent<BoxCollider>();
		eye.center = new Vector3(0f, -1f, 0f);
		// The monster is put 0.02 beside the player's centre, less than one step, so after one
		// frame it must be within 0.05 of that centre.
		monster.transform.position = P.controller.bounds.center + new Vector3(0.02f, 0f, 0f);
		Game.Frames(1);
		Assert.True((monster.transform.position - P.controller.bounds.center).magnitude < 0.05f);
		// With the eye back at the pivot the monster is left to reach the player, which must die
		// within 150 frames.
		eye.center = Vector3.zero;
		Game.WaitFor(() => P.IsDead(), 150);
	}

	[Fact]
	public void AShooterOnWatchFiresOnlyWhileThePlayerIsNear()
	{
		Game.ToStage("Stage02");
		// Boss and cannon are switched off, so every cannonball counted comes from the watcher.
		GameObject.Find("Boss").SetActive(false);
		GameObject.Find("Cannon").SetActive(false);
		// The object is made inactive before the shooter is added, so all its fields are set
		// before Unity runs the component's Awake and OnEnable on activation.
		GameObject watcher = new GameObject("Watcher");
		watcher.SetActive(false);
		BarrageShooter bs = watcher.AddComponent<BarrageShooter>();
		bs.monitorMode = true;
		bs.monitorRadius = 2f;
		bs.whatIsPlayer = GameScenes.Mask("Player");
		bs.fireCycle = 0.1f;
		bs.fireTerm = 2;
		bs.termSec = 0.1f;
		// At (8, 5) with radius 2, a player at (8, 3.5) is 1.5 away and inside the radius. The
		// first 60 frames give no shot, so the player's starting spot is outside it.
		bs.transform.position = new Vector3(8f, 5f, 0f);
		watcher.SetActive(true);
		System.Func<int> balls = () => Object.FindObjectsOfType(typeof(CannonBall)).Length;
		Game.Frames(60);
		Assert.Equal(0, balls());
		Game.Place(8f, 3.5f);
		Game.Frames(30);
		Assert.True(balls() > 0);
	}

	[Fact]
	public void ACannonballThatTouchesThePlayerKillsIt()
	{
		Game.ToStage("Stage02");
		Game.Place(10f, 0.01f);
		// The ball is spawned at the centre of the player's collider, so it touches the player
		// from its first frame.
		GameObject ball = Object.Instantiate(Game.Find<Cannon>("Cannon").cannonBallPrefab, P.controller.bounds.center, Quaternion.identity);
		ball.GetComponent<CannonBall>().SetInfo(0f, false, 0f, 0f);
		Game.Frames(2);
		// After two frames the ball must have switched itself off and the player must be dead.
		Assert.False(ball.activeSelf);
		Assert.True(P.IsDead());
	}

	[Fact]
	public void AVolleyOfTheBossLeavesTheBossAndFlies()
	{
		Game.ToStage("Stage02");
		Transform boss = GameObject.Find("Boss").transform;
		// Four units left of the boss, the test waits up to 120 frames for a shot.
		Game.Place(boss.position.x - 4f, 0.01f);
		// Cannonballs within 1.5 of the boss count as just fired by it.
		System.Func<CannonBall[]> near = () => System.Array.FindAll((CannonBall[])Object.FindObjectsOfType(typeof(CannonBall)),
			b => (b.transform.position - boss.position).magnitude < 1.5f);
		Game.WaitFor(() => near().Length > 0, 120);
		// The volley is captured once, so the later check follows these same balls and not newer
		// ones.
		CannonBall[] volley = near();
		Game.Frames(30);
		// After 30 frames at least one of them must still be active and farther than 1.5 away, so
		// the shots fly off and don't stay on the boss. The boss itself must stay unrotated.
		Assert.Contains(volley, b => b.gameObject.activeSelf && (b.transform.position - boss.position).magnitude > 1.5f);
		Assert.Equal(0f, boss.eulerAngles.z);
	}

	[Fact]
	public void ACrumblingFloorFallsSlowlyAndASeparatorDropsItsBlocks()
	{
		Game.ToStage("Stage02");
		GameObject.Find("Boss").SetActive(false);
		// Placed at x 24 on the crumbling floor, within 12 frames time slows below 0.1 and the
		// player becomes a child of the floor.
		Game.Place(24f, 1.71f);
		Game.Frames(12);
		Assert.True(Time.timeScale < 0.1f);
		Assert.Equal(GameObject.Find("CrumblingFloor").transform, P.transform.parent);
		// GameObject.Find returns null for destroyed or inactive objects, so the wait ends once
		// the floor is gone, within 600 frames.
		Game.WaitFor(() => GameObject.Find("CrumblingFloor") == null, 600);
		// Once the floor is gone, time runs at 1 again and the player has no parent.
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(P.transform.parent);

		// Three frames at x 30 are enough for the separator to vanish and free its blocks, which
		// then have no parent.
		Game.Place(30f, 0.01f);
		Game.Frames(3);
		Assert.True(GameObject.Find("Separator") == null);
		GameObject debris = GameObject.Find("Debris0");
		Assert.Null(debris.transform.parent);
		// The freed block must itself disappear within 300 frames.
		Game.WaitFor(() => GameObject.Find("Debris0") == null, 300);

		// Walking right from x 26 for 20 frames enables the plants' animator with AnimID 1.
		Game.Place(26f, 0.01f);
		Host.PressKey(KeyCode.D);
		Game.Frames(20);
		Host.ReleaseKey(KeyCode.D);
		Animator plants = Game.Find<Animator>("Plants");
		Assert.True(plants.enabled);
		Assert.Equal(1, plants.GetInteger("AnimID"));
		Game.NoErrors();
	}
}
