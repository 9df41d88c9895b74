/*
 * Builds scene 0 in code when SceneManager calls Build. It makes a GameController holding the
 * title, upgrade and game-over panels and their texts, and a tagged player with bars, lamps,
 * sounds and six groups of beam emitters. It also makes a camera with a trigger strip carrying
 * DestroyEnemies, an ambience player, and inactive prefabs for three enemies and three world
 * segments. Each segment is given all enemy and segment prefabs, and one copy of the first segment
 * is instantiated to start the world. The helpers below attach colliders, labels and clips with
 * fixed sizes and offsets.
 */
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.UI;

/// <summary>
/// Scene 0 in code, the plainest that lets every job run; the art is blank placeholders.
/// </summary>
public static class SceneZero
{
    /// <summary>
    /// Read by each Build; setting it afterwards does not change a scene already built.
    /// </summary>
    public static string apiUrl = "http://localhost:5000/leaderboards/";

    public static void Build()
    {
        // On a fresh run only "Default" is registered before this, so "World" becomes layer 1; the
        // segments' walls and the ledge use it.
        int world = LayerMask.NameToLayer("World");

        GameObject controller = new GameObject("GameController");
        controller.AddComponent<AudioSource>();
        GameController game = controller.AddComponent<GameController>();
        game.apiUrl = apiUrl;
        game.whooshSfx = Clip("whoosh", 1);
        game.globalLight = controller.AddComponent<Light2D>();
        // The depth text hangs straight off the controller, so it prints whatever panel is up; the
        // other texts print only while their panel is active.
        game.depthText = Label(controller, "");
        game.titleSceen = Child(controller, "Title");
        game.maxDepthText = Label(game.titleSceen, "");
        game.attemptsText = Label(game.titleSceen, "");
        game.leaderboards = Label(game.titleSceen, "");
        game.playerNameInput = Child(game.titleSceen, "Name").AddComponent<InputField>();
        Blinking(game.titleSceen, "Click to start");
        game.upgradeMenu = Child(controller, "Upgrades");
        Label(game.upgradeMenu, "Upgrade: hull, weapons or oxygen");
        game.gameOverMenu = Child(controller, "Game over");
        game.gameOverDepth = Label(game.gameOverMenu, "");
        Blinking(game.gameOverMenu, "restart or quit");

        GameObject sphere = new GameObject("Player") { tag = "Player" };
        Box(sphere, 1, 1, false);
        PlayerController player = sphere.AddComponent<PlayerController>();
        player.animator = sphere.AddComponent<Animator>();
        // Local points (-0.5, -0.5) and (0.5, -0.5) are the two bottom corners of the sphere's 1×1
        // box.
        player.groundCheck = new[] { Child(sphere, "Ground check", -0.5f, -0.5f).transform, Child(sphere, "Ground check", 0.5f, -0.5f).transform };
        Child(sphere, "Lamp").AddComponent<Light2D>();
        Child(sphere, "Lamp").AddComponent<Light2D>();
        player.healthBar = Child(sphere, "Hull").AddComponent<Slider>();
        player.oxygenBar = Child(sphere, "Oxygen").AddComponent<Slider>();
        player.deathSfx = Clip("death", 2);
        player.beamSfxPlayer = Child(sphere, "Beam sound").AddComponent<AudioSource>();
        player.beamSfxPlayer.clip = Clip("beam", 1);
        // The straight-down beam is switched on at once and kept in no field; every upgrade beam
        // below starts inactive.
        Beam(sphere, 0, -1).SetActive(true);
        // Level 1 aims 45 degrees below level, level 2 steeper, level 3 sideways, level 4 45
        // degrees up and level 5 straight up.
        player.level1Beams = new[] { Beam(sphere, -1, -1), Beam(sphere, 1, -1) };
        player.level2Beams = new[] { Beam(sphere, -1, -2), Beam(sphere, 1, -2) };
        player.level3Beams = new[] { Beam(sphere, -1, 0), Beam(sphere, 1, 0) };
        player.level4Beams = new[] { Beam(sphere, -1, 1), Beam(sphere, 1, 1) };
        player.level5Beams = new[] { Beam(sphere, 0, 1) };

        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<FollowPlayer>();
        // At 5.5 above the camera centre, its 1-high box spans 5 to 6, just past the top edge of a
        // view of the camera's default half-height 5.
        GameObject remover = Child(camera, "Destroy enemies", 0, 5.5f);
        Box(remover, 7, 1, true);
        remover.AddComponent<DestroyEnemies>();

        GameObject ambience = new GameObject("Ambience");
        ambience.AddComponent<AudioSource>();
        RandomSfxPlayer sounds = ambience.AddComponent<RandomSfxPlayer>();
        sounds.sfx = new[] { Clip("creak", 2), Clip("whale song", 4) };
        sounds.minTimeBetween = 5;
        sounds.maxTimeBetween = 15;

        GameObject[] enemies = { Enemy("Jellyfish", 10, 1), Enemy("Angler", 20, 1.5f), Enemy("Squid", 40, 2) };
        GameObject[] segments = { Segment("Shaft", world), Segment("Ledge", world), Segment("Wreck site", world) };
        // Centred 2 left with width 4, the ledge spans x -4 to 0 and so meets the inner face of
        // the left wall, which spans -5 to -4.
        GameObject ledge = Child(segments[1], "Ledge", -2, 0);
        ledge.layer = world;
        Box(ledge, 4, 0.5f, false);
        // At 0.75 above the ledge's centre, the 1-high zone spans 0.25 to 1.25, resting on the
        // ledge's top face at 0.25.
        GameObject zone = Child(ledge, "Upgrade zone", 0, 0.75f);
        Box(zone, 4, 1, true);
        zone.AddComponent<UpgradeZone>();
        GameObject wreck = Child(segments[2], "Wreck", 2, -2);
        Label(wreck, "A lost bathysphere lies here");
        wreck.SetActive(false);
        segments[2].GetComponent<WorldSegment>().wreck = wreck;
        foreach (GameObject segment in segments)
        {
            segment.GetComponent<WorldSegment>().enemies = enemies;
            segment.GetComponent<WorldSegment>().availableSegments = segments;
        }
        // The copy's centre at y -5 puts its 10-unit span between 0 and -10, and its Next anchor,
        // 10 below the centre, at y -15.
        Object.Instantiate(segments[0]).transform.position = new Vector3(0, -5, 0);
    }

    static GameObject Child(GameObject parent, string name, float x = 0, float y = 0)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        child.transform.localPosition = new Vector3(x, y, 0);
        return child;
    }

    static Text Label(GameObject parent, string text)
    {
        Text label = Child(parent, "Text").AddComponent<Text>();
        label.text = text;
        return label;
    }

    static void Blinking(GameObject parent, string text)
    {
        Blink blink = Child(parent, "Blink").AddComponent<Blink>();
        blink.text = Label(blink.gameObject, text);
        blink.min = 0.2f;
    }

    static void Box(GameObject owner, float width, float height, bool trigger)
    {
        Collider2D box = owner.AddComponent<Collider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
    }

    static AudioClip Clip(string name, float length) => new AudioClip { name = name, length = length };

    static GameObject Beam(GameObject sphere, float x, float y)
    {
        GameObject beam = Child(sphere, "Beam");
        beam.SetActive(false);
        // Scaling by the inverse length makes the direction a unit vector: (1, -2) has length
        // about 2.236 and becomes about (0.447, -0.894).
        beam.transform.up = new Vector2(x, y) * (1f / new Vector2(x, y).magnitude);
        beam.AddComponent<LineRenderer>().startWidth = 0.1f;
        BeamEmitter emitter = beam.AddComponent<BeamEmitter>();
        emitter.targetLayers = LayerMask.GetMask("World", "Enemy");
        emitter.hitParticles = Child(beam, "Hit").AddComponent<ParticleSystem>();
        return beam;
    }

    // Prefabs are kept inactive; Instantiate makes active copies.
    static GameObject Prefab(string name)
    {
        GameObject prefab = new GameObject(name);
        // Inactive from birth, so AddComponent wakes nothing, and FindObjectsOfType and the frame
        // loop skip its behaviours until a copy is instantiated.
        prefab.SetActive(false);
        return prefab;
    }

    static GameObject Enemy(string name, float hitpoints, float speed)
    {
        GameObject enemy = Prefab(name);
        enemy.tag = "Enemy";
        enemy.layer = LayerMask.NameToLayer("Enemy");
        Box(enemy, 1, 1, true);
        EnemyController controller = enemy.AddComponent<EnemyController>();
        controller.initialHitpoints = hitpoints;
        controller.moveSpeed = speed;
        controller.sprite = Child(enemy, "Sprite").AddComponent<SpriteRenderer>();
        controller.healthbar = Child(enemy, "Health", 0, 0.7f).AddComponent<Slider>();
        Child(enemy, "Body").AddComponent<Animator>();
        controller.sparks = Child(enemy, "Sparks").AddComponent<ParticleSystem>();
        return enemy;
    }

    // 10 units high around its centre, walls at both sides.
    static GameObject Segment(string name, int world)
    {
        GameObject segment = Prefab(name);
        // This 10×10 size is the box the camera tests for visibility, so OnBecameVisible reaches
        // the segment once any part of it enters the view.
        segment.AddComponent<SpriteRenderer>().size = new Vector2(10, 10);
        WorldSegment builder = segment.AddComponent<WorldSegment>();
        // Walls at x ±4.5, 1 wide and 10 high, fill -5 to -4 and 4 to 5, leaving 8 units open
        // between them.
        foreach (float x in new[] { -4.5f, 4.5f })
        {
            GameObject wall = Child(segment, "Wall", x, 0);
            wall.layer = world;
            Box(wall, 1, 10, false);
        }
        builder.spawnPoints = new[] { Child(segment, "Spawn", -1, -3).transform, Child(segment, "Spawn", 1.5f, 2).transform };
        builder.nextSegmentAnchor = Child(segment, "Next", 0, -10).transform;
        return segment;
    }
}
