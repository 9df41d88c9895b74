/*
 * Drives the game through its console host, one xUnit fact per behaviour. Each test calls Load to
 * reset saved prefs and the random seed and load the game, then feeds commands such as start,
 * mouse, wait and upgrade names to Program.Run and checks the printed text or the PlayerController
 * and GameController singletons. Printed captures Console.Out around an action and Play builds on
 * it. Two facts answer the game's web requests from local servers on fixed ports.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Read on every access, so after Load these give whatever Instance is current, not an object
    /// from an earlier test.
    /// </summary>
    PlayerController Player => PlayerController.Instance;
    GameController Game => GameController.Instance;

    // A fresh player and a repeatable dive; no leaderboard answers unless a test starts one.
    static void Load(string apiUrl = "http://localhost:9/leaderboards/", float[] lostAt = null)
    {
        PlayerPrefs.DeleteAll();
        lostAt ??= new float[0];
        // A null lostAt means no losses; the count goes under Deaths and each depth under Death_1,
        // Death_2 and so on, so lostAt { 30 } stores Deaths 1 and Death_1 30.
        PlayerPrefs.SetInt("Deaths", lostAt.Length);
        for (int i = 0; i < lostAt.Length; i++)
        {
            PlayerPrefs.SetFloat("Death_" + (i + 1), lostAt[i]);
        }
        UnityEngine.Random.InitState(1);
        // Set before Program.Load runs; with the default port 9 nothing answers, which the title
        // test expects to show as Error :-(.
        SceneZero.apiUrl = apiUrl;
        Program.Load();
    }

    static string Printed(Action action)
    {
        TextWriter console = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        action();
        Console.SetOut(console);
        return printed.ToString();
    }

    // Runs the example's commands; returns all they printed.
    static string Play(params string[] commands) => Printed(() => Array.ForEach(commands, c => Program.Run(c)));

    static void RemoveEnemies()
    {
        foreach (EnemyController enemy in Object.FindObjectsOfType<EnemyController>())
        {
            Object.Destroy(enemy.gameObject);
        }
    }

    /// <summary>
    /// Clones the first enemy entry of the first WorldSegment found, so a segment with at least one
    /// enemy must exist, then moves the copy to x, y.
    /// </summary>
    static EnemyController Enemy(float x, float y)
    {
        GameObject enemy = Object.Instantiate(Object.FindObjectsOfType<WorldSegment>()[0].enemies[0]);
        enemy.transform.position = new Vector3(x, y, 0);
        return enemy.GetComponent<EnemyController>();
    }

    [Fact]
    public void TitleScreenShowsTheSavedStatsAndStartsTheDive()
    {
        Load();
        string screen = Program.Screen();
        Assert.Contains("Personal best: 0 m\nBathyspheres lost:\n0\nLoading...\nClick to start", screen);
        Assert.Matches("Name: Anonymous[0-9]{5}", screen);
        Assert.Contains("Error :-(", Play("wait 0.1"));
        Assert.DoesNotContain("Click to start", Play("start"));
        Assert.True(Game.gameIsRunning);
    }

    [Fact]
    public void DiveFollowsThePointerAndDrainsOxygen()
    {
        Load();
        // Depth reads 5 m per world unit below zero, so the sphere at y -9 after 2 s shows 45 m;
        // the wreck test uses the same scale.
        Assert.Contains("Depth: 45 m", Play("start", "mouse 3 -5", "wait 2"));
        Assert.Equal(3, Player.transform.position.x);
        Assert.Equal(-9, Player.transform.position.y, 0.1);
        Assert.Equal(118, Player.oxygenBar.value, 0.1);
        Assert.Equal(0.455, Game.globalLight.intensity, 0.01);
        Assert.Equal(-10, Camera.main.transform.position.y, 0.1);
    }

    [Fact]
    public void BeamsDamageTheFirstEnemyBelowAndPlayTheirSound()
    {
        Load();
        RemoveEnemies();
        Play("start", "mouse 0 5");
        EnemyController enemy = Enemy(0, -6);
        Assert.Contains("sound: beam", Play("wait 0.5"));
        // Expects 5 left after half a second, which matches 0.5 s at the 10 per second that
        // GetDamagePerSecond gives at the first weapon level.
        Assert.Equal(5, enemy.healthbar.value, 0.1);
        Assert.True(Player.beamSfxPlayer.isPlaying);
        BeamEmitter beam = Player.GetComponentInChildren<BeamEmitter>();
        Assert.Equal(enemy.transform.position.y + 0.5f, beam.hitParticles.transform.position.y, 0.1);
        Play("wait 1");
        Assert.False(Player.beamSfxPlayer.isPlaying);
    }

    [Fact]
    public void EnemiesChaseHurtDieAndDriftAway()
    {
        Load();
        RemoveEnemies();
        Play("start", "mouse 0 5");
        EnemyController enemy = Enemy(2, 0);
        Play("wait 0.5");
        Assert.True(enemy.sprite.flipX);
        Assert.Contains("sound: whoosh", Play("wait 3"));
        Assert.True(Player.healthBar.value < 50);
        Assert.True(enemy.GetComponentInChildren<Animator>().GetBool("IsDead"));
        Assert.False(enemy.healthbar.gameObject.activeSelf);
        Assert.False(enemy.GetComponent<Collider2D>().enabled);
        float y = enemy.transform.position.y;
        Play("wait 0.5");
        Assert.True(enemy.transform.position.y > y);
        // Both are expected gone after one 0.02 s step: the dead enemy moved 51 units above the
        // player and a new one 5.5 units above the camera.
        enemy.transform.position = Player.transform.position + new Vector3(0, 51, 0);
        EnemyController above = Enemy(0, Camera.main.transform.position.y + 5.5f);
        Play("wait 0.02");
        // A destroyed engine object converts to false, which is what these two asserts check.
        Assert.False(enemy);
        Assert.False(above);
    }

    [Fact]
    public void WorldGrowsDownwardShowingAWreckOncePastALoss()
    {
        Load(lostAt: new[] { 30f });
        Assert.Contains("A lost bathysphere lies here", Play("start", "mouse 2 -5", "wait 20"));
        float[] segments = Object.FindObjectsOfType<WorldSegment>().Select(s => s.transform.position.y).ToArray();
        // No segment may stay at y -5 and every centre must sit 5 off a multiple of 10; C#'s
        // remainder keeps the sign, so -25 % 10 is -5 and Abs makes it 5.
        Assert.DoesNotContain(-5f, segments);
        Assert.All(segments, y => Assert.Equal(5, Math.Abs(y % 10), 3));
        Assert.NotEmpty(Object.FindObjectsOfType<EnemyController>());
    }

    [Fact]
    public void WreckDepthsRoundUpTo100MetresAndShowOnce()
    {
        // Both losses round up to one 1300 m mark: 1201 becomes 1300 and 1300 stays.
        Load(lostAt: new[] { 1201f, 1300f });
        // At 5 m per unit, y -1299/5 = -259.8 is 1299 m, one metre short of the mark.
        Player.transform.position = new Vector3(0, -1299 / 5f, 0);
        Play("wait 0.02");
        Assert.False(Game.HasWreckCurrentDepth());
        Player.transform.position = new Vector3(0, -1300 / 5f, 0);
        Play("wait 0.02");
        Assert.True(Game.HasWreckCurrentDepth());
        // Asked again at the same depth it is false, so the wreck is reported once although two
        // losses share the mark.
        Assert.False(Game.HasWreckCurrentDepth());
    }

    [Fact]
    public void ScrapingAWallHurtsByHullLevel()
    {
        Load();
        RemoveEnemies();
        // The pointer at x -3.5 keeps the sphere pressed to a wall on its left; each pair is a
        // hull level and the health it must lose over the next second.
        Play("start", "mouse -3.5 5", "wait 1.5");
        foreach (var (level, perSecond) in new[] { (0, 5f), (10, 4f), (60, 1f) })
        {
            Player.hullLevel = level;
            float before = Player.healthBar.value;
            Play("wait 1");
            Assert.Equal(before - perSecond, Player.healthBar.value, 0.05);
        }
    }

    [Fact]
    public void LandingOnALedgeOpensTheUpgradeMenuOnce()
    {
        Load();
        Assert.Contains("Upgrade: hull, weapons or oxygen", Play("start", "mouse -2 -5", "wait 4"));
        Assert.True(Player.IsGrounded());
        Assert.Equal(0.1f, Time.timeScale);
        float hull = Player.healthBar.value;
        Play("hull");
        // The hull choice lifts the maximum to 62.5 and adds the same 12.5 to current health, then
        // closes the menu and restores time scale 1.
        Assert.Equal(62.5, Player.healthBar.maxValue);
        Assert.Equal(hull + 12.5, Player.healthBar.value, 0.01);
        Assert.False(Game.upgradeMenu.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        float y = Player.transform.position.y;
        Play("wait 1");
        Assert.Equal(y, Player.transform.position.y);
        Assert.False(Game.upgradeMenu.activeSelf);
        Game.ShowUpgradeMenu();
        Play("oxygen");
        Assert.Equal(120, Player.oxygenBar.value);
    }

    [Fact]
    public void WeaponLevelsSwitchOnBeamsThenRaiseDamage()
    {
        Load();
        GameObject[][] levels = { Player.level1Beams, Player.level2Beams, Player.level3Beams, Player.level4Beams, Player.level5Beams };
        // Each of the first five weapon upgrades switches on the next beam set but leaves damage
        // at 10 per second; only the sixth raises it, to 11.
        foreach (GameObject[] beams in levels)
        {
            Assert.All(beams, beam => Assert.False(beam.activeSelf));
            Game.ShowUpgradeMenu();
            Play("weapons");
            Assert.All(beams, beam => Assert.True(beam.activeSelf));
            Assert.Equal(10, Player.GetDamagePerSecond());
        }
        Game.ShowUpgradeMenu();
        Play("weapons");
        Assert.Equal(11, Player.GetDamagePerSecond(), 0.001);
    }

    [Fact]
    public void LosingTheBathysphereEndsTheDiveAndCountsTheLoss()
    {
        Load();
        string printed = Play("start", "mouse 2 -5", "wait 125");
        Assert.Contains("sound: death", printed);
        Assert.True(Player.GetComponent<Animator>().GetBool("IsDead"));
        Assert.False(Camera.main.GetComponent<FollowPlayer>().follow);
        float depth = PlayerPrefs.GetFloat("MaxDepth");
        Assert.True(depth > 0);
        Assert.Contains("You have reached depth of " + depth + " meters", printed);
        Assert.Equal(depth, PlayerPrefs.GetFloat("Death_1"));
        Assert.Contains("Personal best: " + depth + " m\nBathyspheres lost:\n1", Play("restart"));
        Assert.False(Program.Run("quit"));
        Application.hasQuit = false;
    }

    [Fact]
    public void ANewBestIsUploadedAndListedOnTheTitleScreen()
    {
        // Port 5057 must be free; the Warning level keeps the server's routine log lines out of
        // the output.
        using var server = LeaderboardServer.Start(new[] { "--urls", "http://localhost:5057", "--Logging:LogLevel:Default=Warning" });
        Load("http://localhost:5057/leaderboards/");
        Play("name Ann", "start", "mouse 2 -5", "wait 2");
        Player.TakeDamage(100);
        Play("wait 3.5", "restart");
        Assert.Contains("#1 Ann 45 m", Play("wait 0.1"));
    }

    [Fact]
    public void TheNameIsSavedAtOnceAndShownAtTheNextStart()
    {
        Load();
        // The name is written at once: a fresh Program.Load without clearing prefs shows it, and
        // PlayerPrefs.json in the working directory already holds it.
        Play("name Ann Diver");
        Program.Load();
        Assert.Contains("Name: Ann Diver", Program.Screen());
        Assert.Contains("Ann Diver", File.ReadAllText("PlayerPrefs.json"));
    }

    [Fact]
    public void AmbienceAndBlinkingGoOnInSlowedTime()
    {
        Load();
        // The menu slows time to 0.1, as the ledge test checks; 20 s must still bring an ambient
        // sound and change the blinking text's alpha, compared as bytes.
        Game.ShowUpgradeMenu();
        Blink blink = Object.FindObjectsOfType<Blink>()[0];
        byte alpha = ((Color32)blink.text.color).a;
        Assert.Matches("sound: (creak|whale song)", Play("wait 20"));
        Assert.NotEqual(alpha, ((Color32)blink.text.color).a);
    }

    [Fact]
    public void SoundsInTheGracePeriodAreDropped()
    {
        Load();
        // Right after Load a whoosh is dropped while the death sound passed with false still
        // plays; after 0.1 s one whoosh plays and a second straight after is dropped.
        Assert.Equal("sound: death\n", Printed(() =>
        {
            Game.PlaySfxWhoosh();
            Game.PlayOneShot(Player.deathSfx, false);
        }));
        Play("wait 0.1");
        Assert.Equal("sound: whoosh\n", Printed(() =>
        {
            Game.PlaySfxWhoosh();
            Game.PlaySfxWhoosh();
        }));
    }

    [Fact]
    public void Answers401And403GoToTheSuccessPathOtherErrorsFail()
    {
        Load();
        using var server = new HttpListener();
        server.Prefixes.Add("http://localhost:5058/");
        server.Start();
        foreach (var (status, body, expected) in new[] { (401, "{}", "ok"), (403, "{}", "ok"), (404, "{}", "HTTP/1.1 404 Not Found"), (200, "oops", "Invalid JSON") })
        {
            // GetContextAsync serves only the next request, so one reply is queued per case before
            // the coroutine sends its request; Close with the body bytes writes the body and ends
            // the response.
            server.GetContextAsync().ContinueWith(request =>
            {
                request.Result.Response.StatusCode = status;
                request.Result.Response.Close(System.Text.Encoding.UTF8.GetBytes(body), false);
            });
            string result = null;
            Game.StartCoroutine(Game.FromJSON<LeaderboardsResponse>("http://localhost:5058/", response => result = "ok", error => result = error));
            Play("wait 0.02");
            Assert.Equal(expected, result);
        }
    }
}
