// One test a job of the game (see the README), on the level that the example host builds and plays,
// then the rules the jobs rest on. The engine is one static world, so the tests run one at a time.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    /// <summary>
    /// xUnit makes a new JobTests for each test, so each test gets a freshly built level.
    /// </summary>
    readonly Level level = new Level();

    /// <summary>
    /// Waits one step before any test acts, so the level's objects have run their first update.
    /// </summary>
    public JobTests() => level.Wait(Level.Step);

    PlayerController Controller(int i) => level.players[i].GetComponent<PlayerController>();

    Vector3 Position(GameObject obj) => obj.transform.position;

    /// <summary>
    /// The tests read a player's health from this alpha: 1 when whole, 0.75 after one hit, down to
    /// 0.25 after three.
    /// </summary>
    float Alpha(int i) => level.players[i].GetComponent<MeshRenderer>().material.color.a;

    EnemyHealth Health(int enemy) => level.enemies[enemy].GetComponent<EnemyHealth>();

    static void Near(Vector3 expected, Vector3 actual, float within = 0.1f)
    {
        Assert.True(Vector3.Distance(expected, actual) < within, $"{actual} is not near {expected}");
    }

    /// <summary>
    /// The triangle, standing still at a place.
    /// </summary>
    GameObject StillTriangle(float x, float z)
    {
        var triangle = level.enemies[0];
        triangle.SetActive(true);
        triangle.GetComponent<TriangeEnemyBehaviour>().Set("speed", 0f);
        triangle.transform.position = new Vector3(x, 0, z);
        return triangle;
    }

    [Fact]
    public void PlayersJoinWithTheirMaterialAndSpawnPosition()
    {
        // Player 0 spawns at x = -3 and player 1 at x = 3, and player 1 is the one drawn green.
        Near(new Vector3(-3, 0, 0), Position(level.players[0]));
        Near(new Vector3(3, 0, 0), Position(level.players[1]));
        Assert.Equal(new Color(0, 1, 0), level.players[1].GetComponent<MeshRenderer>().material.color);
        Assert.Equal(new[] { Controller(0), Controller(1) }, MySceneManager.instance.players);
    }

    [Fact]
    public void TheMoveStickMovesAtPlayerSpeedExceptWhileDashing()
    {
        // From x = 3, half a second of moving reaches x = 23, so the move speed is 20 / 0.5 = 40
        // units a second.
        level.Command("1 move 1 0");
        level.Wait(0.5f);
        Near(new Vector3(23, 0, 0), Position(level.players[1]));
        // The dash goes +z while the stick pushes -x, yet after 0.1 s x is still 23 and z is 32:
        // the dash moves about 320 units a second and the stick does nothing meanwhile.
        level.Command("1 dash 0 1");
        level.Command("1 move -1 0");
        level.Wait(0.1f);
        Near(new Vector3(23, 0, 32), Position(level.players[1]));
        // Once the dash is over the stick applies again: 0.4 s at 40 units a second takes x from
        // 23 to 7.
        level.Wait(0.4f);
        Near(new Vector3(7, 0, 32), Position(level.players[1]));
    }

    [Fact]
    public void ShotsFlyInThePlayersColourEveryShootSpeedAndLastThreeSeconds()
    {
        level.Command("1 shoot 1 0");
        level.Wait(Level.Step);
        var shot = Assert.Single(UnityEngine.Object.FindObjectsOfType<ProyectileMovement>());
        // Player 1 stands at x = 3, so one step after the shot appears it is 1 unit ahead along
        // the aim.
        Near(new Vector3(4, 0, 0), Position(shot.gameObject));
        Assert.Equal(new Color(0, 1, 0), shot.GetComponent<MeshRenderer>().material.color);
        level.Wait(0.2f);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<ProyectileMovement>());
        level.Wait(0.1f);
        // The count is checked with no wait, so this command itself adds the second shot once 0.3
        // s have passed.
        level.Command("1 shoot 0 0");
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<ProyectileMovement>().Length);
        level.Wait(3f);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<ProyectileMovement>());
    }

    [Fact]
    public void EachShotThatHitsAnEnemyDealsOneDamageAndEnds()
    {
        // The triangle stands 10 units ahead of player 1 along +z, in the line of fire.
        var triangle = StillTriangle(3, 10);
        level.Command("1 shoot 0 1");
        // The shoot command stays in effect, so shots keep coming. Three points of damage kill the
        // triangle (see the room tests), so it outlasts the first hits and is down by 0.8 s.
        level.Wait(0.5f);
        Assert.True(triangle.active);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<ProyectileMovement>());
        level.Wait(0.3f);
        Assert.False(triangle.active);
    }

    [Fact]
    public void ABombBlinksRedThenGrowsFadesAndGoes()
    {
        level.Command("0 bomb");
        level.Wait(0.3f);
        // Fetched after 0.3 s; the asserts below check a strongly red colour at that point.
        var bomb = Assert.Single(UnityEngine.Object.FindObjectsOfType<BombBehaviour>());
        var colour = bomb.GetComponent<MeshRenderer>().material.color;
        Assert.True(colour.r > 0.9f && colour.b < 0.1f);
        level.Wait(2.2f);
        // After 2.5 s in all the bomb is about 100 wide in x and y but still 1 in z, and about two
        // thirds opaque.
        Near(new Vector3(100, 100, 1), bomb.transform.localScale, 5);
        Assert.Equal(2f / 3, bomb.GetComponent<MeshRenderer>().material.color.a, 0.05);
        level.Wait(1.1f);
        // A destroyed Unity object converts to false, so this checks the bomb is gone by 3.6 s.
        Assert.False(bomb);
    }

    [Fact]
    public void ABombHurtsNothingBeforeItExplodesThenAnEnemyItReaches()
    {
        // The triangle is first parked 30 units away, out of the bomb's reach.
        var triangle = StillTriangle(30, 0);
        level.Command("0 bomb");
        level.Command("0 move 0 -1");
        level.Wait(0.5f);
        // Set beside the bomb at 0.5 s, it is still alive after another second, so the bomb deals
        // no damage before 1.5 s.
        triangle.transform.position = new Vector3(-3, 0, 1);
        level.Wait(1f);
        Assert.True(triangle.active);
        // Moved 9 units from the bomb, it dies within the next second, so the growing explosion
        // reaches at least that far.
        triangle.transform.position = new Vector3(-3, 0, 10);
        level.Wait(1f);
        Assert.False(triangle.active);
    }

    [Fact]
    public void ADashSpeedsUpForItsDurationCoolsDownAndSendsABulletHome()
    {
        level.Command("0 dash 1 0");
        level.Wait(0.2f);
        // From x = -3, 32 units in 0.2 s, the same length as the 0.1 s dash in the move test, so a
        // dash stops after about 0.1 s.
        Near(new Vector3(29, 0, 0), Position(level.players[0]));
        // Sent 0.2 s after the first, this dash leaves the player at x = 29, so dashing has a
        // cooldown longer than 0.2 s.
        level.Command("0 dash 1 0");
        level.Wait(0.4f);
        Near(new Vector3(29, 0, 0), Position(level.players[0]));

        var exagon = level.enemies[2];
        exagon.SetActive(true);
        Controller(0).PlayerTranslate(new Vector3(-15, 0, 205));
        level.Wait(0.9f);
        // A dash with a near-zero direction, made beside the exagon's bullets, turns at least one
        // of them red. The player keeps full alpha, and 0.6 s later the exagon is down.
        level.Command("0 dash 0.01 0");
        level.Wait(0.1f);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<BulletBehaviour>(), b => b.GetComponent<MeshRenderer>().material.color.Equals(Color.red));
        Assert.Equal(1, Alpha(0));
        level.Wait(0.6f);
        Assert.False(exagon.active);
    }

    [Fact]
    public void TouchingAnEnemyPushesThePlayerBackAndTakesAQuarterOfItsHealth()
    {
        // Player 0 is at (-3, 0, 0) and walks -z straight into the triangle 5 units away.
        StillTriangle(-3, -5);
        level.Command("0 move 0 -1");
        level.Wait(0.18f);
        // The player is thrown back to about z = 4.8 and loses a quarter of its health.
        Near(new Vector3(-3, 0, 4.8f), Position(level.players[0]), 0.5f);
        Assert.Equal(0.75f, Alpha(0));
        level.Wait(0.1f);
        // Then the stick takes over again: 0.1 s at 40 units a second brings it back from 4.8 to
        // about 0.8.
        Near(new Vector3(-3, 0, 0.8f), Position(level.players[0]), 0.5f);
    }

    [Fact]
    public void KnockbackDoesNotStackAndTheSceneReloadsOnlyWhenEveryPlayerIsDown()
    {
        Controller(0).KnockBack(Vector2.zero);
        // The second knockback lands during the first, so together they cost only one quarter.
        Controller(0).KnockBack(Vector2.zero);
        level.Wait(0.2f);
        Assert.Equal(0.75f, Alpha(0));
        // Spaced 0.2 s apart, each of these three knockbacks counts, so player 0 takes four hits
        // in all and goes inactive, while its object survives.
        for (int i = 0; i < 3; i++)
        {
            Controller(0).KnockBack(Vector2.zero);
            level.Wait(0.2f);
        }
        Assert.False(level.players[0].active);
        Assert.True(level.players[1]);
        // Once player 1 also takes its four hits the scene reloads, and its object is destroyed
        // with the old scene.
        for (int i = 0; i < 4; i++)
        {
            Controller(1).KnockBack(Vector2.zero);
            level.Wait(0.2f);
        }
        Assert.False(level.players[1]);
    }

    [Fact]
    public void AnAppearingTriangleChasesTheFarthestPlayerTurningAsItGoes()
    {
        // Player 0 stands about 16 units from the triangle's spawn at (3, 0, 135) and player 1
        // about 135 units away. The triangle ends 20 units lower in z, facing -z, so it went for
        // player 1.
        Controller(0).PlayerTranslate(new Vector3(10, 0, 120));
        level.Wait(Level.Step);
        level.rooms[1].ActivateRoom();
        level.Wait(1f);
        Near(new Vector3(3, 0, 115), Position(level.enemies[0]), 0.5f);
        Near(new Vector3(0, 0, -1), level.enemies[0].transform.forward);
    }

    [Fact]
    public void WithPlayerZeroDownAnAppearingTriangleChasesANearPlayer()
    {
        level.players[0].SetActive(false);
        Controller(1).PlayerTranslate(new Vector3(3, 0, 100));
        level.Wait(Level.Step);
        level.rooms[1].ActivateRoom();
        level.Wait(0.5f);
        // From z = 135 toward player 1 at z = 100, 10 units in 0.5 s: the same 20 units a second.
        Near(new Vector3(3, 0, 125), Position(level.enemies[0]), 0.5f);
    }

    [Fact]
    public void TheExplosionEnemySwellsAfterFiveSecondsKillsItselfAndComesBackAtItsSize()
    {
        // Both players stand far off in -z, so nothing reaches them and the explosion enemy's
        // timer alone decides what happens.
        Controller(0).PlayerTranslate(new Vector3(-3, 0, -1000));
        Controller(1).PlayerTranslate(new Vector3(3, 0, -1000));
        level.Wait(Level.Step);
        level.rooms[1].ActivateRoom();
        var explosion = level.enemies[1];
        level.Wait(4.9f);
        Assert.Equal(3, explosion.transform.localScale.x);
        // Still at its scale of 3 after 4.9 s, having travelled from its spawn at z = 115 to below
        // z = 20.
        Assert.True(Position(explosion).z < 20);
        level.Wait(1f);
        Assert.True(explosion.transform.localScale.x > 10);
        level.Wait(2f);
        Assert.False(explosion.active);
        // Leaving and re-entering the room brings it back active and at scale 3 again.
        level.rooms[1].DeactivateRoom();
        level.rooms[1].ActivateRoom();
        Assert.True(explosion.active);
        Assert.Equal(3, explosion.transform.localScale.x);
    }

    [Fact]
    public void TheExagonFiresFromEachShootPointAlongItsFacingAndABulletKnocksAPlayerBack()
    {
        var exagon = level.enemies[2];
        exagon.SetActive(true);
        Controller(0).PlayerTranslate(new Vector3(-15, 0, 205));
        level.Wait(0.6f);
        var bullets = UnityEngine.Object.FindObjectsOfType<BulletBehaviour>();
        // Six bullets after 0.6 s, and each one's forward matches the direction from the exagon to
        // the bullet, so every bullet flies straight out from the centre.
        Assert.Equal(6, bullets.Length);
        foreach (var bullet in bullets)
        {
            Near(bullet.transform.forward, (Position(bullet.gameObject) - Position(exagon)).normalized, 0.01f);
        }
        level.Wait(0.5f);
        // Within half a second a bullet reaches player 0 and costs it a quarter of its health.
        Assert.Equal(0.75f, Alpha(0));
    }

    [Fact]
    public void TheBossSpinsThenFiresThreeAimedShotsAtTheOnlyActivePlayerThenSpinsAgain()
    {
        level.players[0].SetActive(false);
        var boss = level.enemies[3];
        // Player 1 is placed 20 units from the boss at a yaw of 75 degrees.
        var aim = Quaternion.Euler(0, 75, 0) * Vector3.forward;
        Controller(1).PlayerTranslate(Position(boss) + aim * 20);
        boss.SetActive(true);
        level.Wait(2.9f);
        // 58 degrees after 2.9 s is 2.9 × 20, a spin of 20 degrees a second.
        Assert.Equal(58, boss.transform.eulerAngles.y, 0.5);
        level.Wait(1.6f);
        Near(aim, boss.transform.forward, 0.05f);
        level.Wait(2.3f);
        // An alpha of 0.25 is three quarters lost, one for each of the three aimed shots.
        Assert.Equal(0.25f, Alpha(1));
        float angle = boss.transform.eulerAngles.y;
        level.Wait(0.2f);
        // It spins at the same 20 degrees a second again: 0.2 × 20 = 4 degrees.
        Assert.Equal(angle + 4, boss.transform.eulerAngles.y, 0.5);
    }

    [Fact]
    public void ARoomShowsItsRewardWhenItsLastEnemyDies()
    {
        level.rooms[1].ActivateRoom();
        level.Wait(Level.Step);
        // Two points of damage leave the triangle alive and a third kills it, so it has three
        // health.
        Health(0).Damage(2);
        Assert.True(level.enemies[0].active);
        Health(0).Damage(1);
        Assert.False(level.enemies[0].active);
        Assert.False(level.toRoom2.active);
        var log = new StringWriter();
        // Console output is captured so the test can look for the word printed when the room is
        // cleared.
        Console.SetOut(log);
        Health(1).Damage(3);
        Assert.True(level.toRoom2.active);
        Assert.Contains("Win", log.ToString());
    }

    [Fact]
    public void AnUnclearedRoomLeftAndEnteredAgainNeedsEveryEnemyKilledFromFullHealth()
    {
        level.rooms[1].ActivateRoom();
        level.Wait(Level.Step);
        // The triangle dies and the explosion enemy is left with one health before the players
        // leave the room.
        Health(0).Damage(3);
        Health(1).Damage(2);
        level.rooms[1].DeactivateRoom();
        level.rooms[1].ActivateRoom();
        // After re-entry two points do not kill it, so its health went back to three. The triangle
        // came back too, so the reward stays hidden until both are killed again.
        Health(1).Damage(2);
        Assert.True(level.enemies[1].active);
        Health(1).Damage(1);
        Assert.False(level.toRoom2.active);
        Health(0).Damage(3);
        Assert.True(level.toRoom2.active);
    }

    [Fact]
    public void AnEntranceMovesEveryPlayerShowsTheNextRoomHealsAndPutsTheOldRoomBack()
    {
        // Player 1 takes one hit so the test can show the heal on entry.
        Controller(1).KnockBack(Vector2.zero);
        level.Command("0 move 0 1");
        level.Wait(0.3f);
        level.Command("0 move 0 0");
        // Only player 0 walked, yet both players are placed at z = 88, each keeping its own x.
        Near(new Vector3(-3, 0, 88), Position(level.players[0]));
        Near(new Vector3(3, 0, 88), Position(level.players[1]));
        Assert.True(level.enemies[0].active && level.enemies[1].active);
        level.Wait(0.5f);
        Near(new Vector3(0, 50, 100), Position(level.camera.gameObject));
        Assert.Equal(30, level.camera.orthographicSize);
        Assert.Equal(1, Alpha(1));

        level.Command("0 move 0 -1");
        level.Wait(0.6f);
        // Walking back out puts every player at z = -12. Room 1's enemies are turned off and
        // returned to their spawn points.
        Near(new Vector3(3, 0, -12), Position(level.players[1]));
        Assert.False(level.enemies[0].active || level.enemies[1].active);
        Near(new Vector3(3, 0, 135), Position(level.enemies[0]));
        Near(new Vector3(15, 0, 115), Position(level.enemies[1]));
    }

    [Fact]
    public void AKeyShowsItsTextAndOpensItsDoorThenTheTextGoes()
    {
        Controller(0).PlayerTranslate(Position(level.key));
        level.Wait(0.1f);
        Assert.True(level.keyText.gameObject.active);
        // The key and the door are destroyed 0.1 s after a player reaches the key.
        Assert.False(level.door);
        Assert.False(level.key);
        level.Wait(3f);
        // Three seconds later the text object is destroyed as well, with its text left empty.
        Assert.False(level.keyText.gameObject);
        Assert.Equal("", level.keyText.text);
    }

    [Fact]
    public void ClearingTheFinalRoomLoadsSceneOne()
    {
        level.rooms[2].ActivateRoom();
        level.Wait(Level.Step);
        // Enemies 2 and 3, the last of room 2, have three health each. Killing both sets build
        // index 1 as the active scene.
        Health(2).Damage(3);
        Health(3).Damage(3);
        level.Wait(0.1f);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }
}
