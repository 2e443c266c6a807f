// The scene's part for the example host: builds the level as the Unity scene would hold it, from the
// scripts in src/ with blank placeholders for art, plays typed gamepad actions and tells its state.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

public class Level
{
    /// <summary>
    /// Length of one frame in seconds. Wait runs Math.Round(seconds / Step) frames, so half a
    /// second is 25 frames.
    /// </summary>
    public const float Step = 0.02f;
    /// <summary>
    /// Both lists are in creation order. State prints them in that order, and ShootPoints takes the
    /// enemy added last, so an enemy's shoot points must be made right after it.
    /// </summary>
    public readonly List<GameObject> players = new List<GameObject>(), enemies = new List<GameObject>();
    /// <summary>
    /// These are kept only so that State can report whether each one is there, hidden or gone.
    /// </summary>
    public readonly GameObject toRoom2, win, door, key;
    /// <summary>
    /// Room i stands at z 100 * i. Enemy picks its room from here by index, so the rooms must exist
    /// before any enemy is made.
    /// </summary>
    public readonly Room[] rooms = new Room[3];
    public readonly Camera camera;
    public readonly UnityEngine.UI.Text keyText;
    /// <summary>
    /// Every box that is neither a prefab nor hidden goes here, and they are all woken together at
    /// the end of the constructor.
    /// </summary>
    readonly List<GameObject> waking = new List<GameObject>();
    /// <summary>
    /// Seconds run by Wait in this level, summed frame by frame. A new Level starts again from 0.
    /// </summary>
    float time;

    /// <summary>
    /// Start room at z 0, room 1 at z 100, room 2 at z 200, all on the XZ plane.
    /// </summary>
    public Level()
    {
        // Removes whatever an earlier level left behind (objects, coroutines, tweens, contacts)
        // and makes scene 0 active, so a level rebuilt after a reload starts empty.
        Engine.Clear();
        // A null trigger gives the camera no collider. It starts over the start room with that
        // room's size of 20.
        camera = Box("Camera", 0, 0, 1, null).AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 50, 0);
        camera.orthographicSize = 20;
        Box("Scene manager", 0, 0, 1, null).AddComponent<MySceneManager>().mainCamera = camera;
        // One material and one position per player: blue at x -3, then green at x 3.
        Box("Player spawn", 0, 0, 1, null).AddComponent<PlayerSpawn>()
            .Set("materials", new List<Material> { new Material { color = new Color(0, 0, 1) }, new Material { color = new Color(0, 1, 0) } })
            .Set("positions", new List<Vector3> { new Vector3(-3, 0, 0), new Vector3(3, 0, 0) });

        // Prefabs stay out of the scene, with no messages and no contacts. Only the copies that
        // Instantiate makes get them, as triggers tagged "Proyectile".
        var proyectile = Box("Proyectile", 0, 0, 0.5f, true, "Proyectile", true);
        proyectile.AddComponent<ProyectileMovement>();
        var bomb = Box("Bomb", 0, 0, 1, true, "Proyectile", true);
        bomb.transform.rotation = Quaternion.Euler(90, 0, 0);
        bomb.AddComponent<BombBehaviour>();
        var bullet = Box("Bullet", 0, 0, 0.5f, true, "Proyectile", true);
        bullet.AddComponent<BulletBehaviour>();
        for (int i = 0; i < 2; i++)
        {
            // Box adds no collider here because the CharacterController added below is itself a
            // non-trigger Collider, and contact checks find that one.
            var player = Box("Player " + i, 0, 0, 1, null, "Player");
            // Command picks a player by this same index.
            player.AddComponent<PlayerInput>().playerIndex = i;
            player.AddComponent<CharacterController>();
            player.AddComponent<PlayerHealth>();
            // Set stores values by reflection, so each value's type must match its field; hence
            // 60f rather than 60.
            player.AddComponent<PlayerController>().Set("proyectile", proyectile).Set("bomb", bomb).Set("proyectileSpeed", 60f);
            players.Add(player);
        }

        for (int i = 0; i < 3; i++)
        {
            // Rooms 0, 1 and 2 get their camera at z 0, 100 and 200, with sizes 20, 30 and 40.
            rooms[i] = Box("Room " + i, 0, 100 * i, 1, null).AddComponent<Room>()
                .Set("cameraPosition", new Vector3(0, 50, 100 * i)).Set("cameraSize", 20f + 10 * i);
        }
        Entrance("Entrance to room 1", 15, rooms[0], rooms[1]);
        Entrance("Entrance back to the start", 65, rooms[1], rooms[0]);
        // Hidden, so it stays inactive, with no contacts or updates, until something activates it.
        // Room 1 holds it as its reward.
        toRoom2 = Entrance("Entrance to room 2", 125, rooms[1], rooms[2], true);
        var triangle = Enemy<TriangeEnemyBehaviour>("Triangle", 1, 3, 135, 3);
        var explosion = Enemy<ExplosionEnemyBehaviour>("Explosion", 1, 15, 115, 3).Set("originalScale", new Vector3(3, 3, 3));
        // Room 1's elements are the two enemies' game objects, not their scripts.
        rooms[1].Set("roomElements", new List<GameObject> { triangle.gameObject, explosion.gameObject })
            .Set("reward", toRoom2);

        // Six points, 3 units out at 60° steps. They are made right after the Exagon, so they
        // attach to it.
        var exagon = Enemy<ExagonEnemy>("Exagon", 2, -15, 215, 3).Set("shootPoints", ShootPoints(3, bullet, 0, 60, 120, 180, 240, 300));
        // The receiver is evaluated before the arguments, so the Boss already exists and is
        // enemies.Last() when both ShootPoints calls run. That gives four points at 4 units and
        // one special point 5 units straight ahead.
        var boss = Enemy<FinalBpss>("Boss", 2, 15, 215, 4).Set("shootPoints", ShootPoints(4, bullet, 0, 90, 180, 270))
            .Set("SpecialShoot", ShootPoints(5, bullet, 0)[0]);
        win = Box("Win", 0, 220, 1, null, hidden: true);
        win.AddComponent<Win>();
        rooms[2].Set("roomElements", new List<GameObject> { exagon.gameObject, boss.gameObject }).Set("reward", win);
        // The default trigger of false gives the door a solid collider.
        door = Box("Door", 0, 230, 4);
        var doors = rooms[2].gameObject.AddComponent<Doors>().Set("doors", new List<GameObject> { door });
        var text = Box("Key text", 0, 0, 1, null, hidden: true);
        keyText = text.AddComponent<UnityEngine.UI.Text>();
        keyText.text = "The door is open";
        text.AddComponent<Text2>().Set("text", keyText);
        text.AddComponent<Text>();
        key = Box("Key", 0, 200, 1, true);
        key.AddComponent<Key>().Set("doors", doors).Set("text", text);
        // Each tuple holds the centre x and z and the wall's size along x and z. Together the four
        // walls close the area from x -45 to 45 and from z 160 to 250.
        foreach (var (x, z, width, depth) in new[] { (0f, 160f, 90f, 2f), (0f, 250f, 90f, 2f), (-45f, 205f, 2f, 90f), (45f, 205f, 2f, 90f) })
        {
            // Walls around room 2 end the enemies' bullets.
            Box("Wall", x, z, 1).transform.localScale = new Vector3(width, 4, depth);
        }
        // Waking only now means each Awake and OnEnable runs after every Set above, with all
        // objects already in place. Components added to an inactive object get no messages until
        // then.
        waking.ForEach(o => o.SetActive(true));
    }

    /// <summary>
    /// A blank placeholder, asleep until the level is built: with a collider unless trigger is null,
    /// a prefab if so asked, and left inactive if hidden.
    /// </summary>
    GameObject Box(string name, float x, float z, float size, bool? trigger = false, string tag = "Untagged", bool prefab = false, bool hidden = false)
    {
        var box = new GameObject(name, prefab) { tag = tag };
        // Non-prefabs start inactive, so AddComponent sends them nothing yet. A prefab is never
        // live, so SetActive(true) only keeps it active, which makes Instantiate's copies come out
        // active.
        box.SetActive(prefab);
        box.transform.position = new Vector3(x, 0, z);
        box.transform.localScale = new Vector3(size, size, size);
        // Every box gets its own white material, and State reads its alpha.
        box.AddComponent<MeshRenderer>().material = new Material();
        // Null means no collider at all, as for the camera, the rooms, the arrival points and the
        // shoot points.
        if (trigger != null)
        {
            box.AddComponent<Collider>().isTrigger = trigger.Value;
        }
        if (!prefab && !hidden)
        {
            waking.Add(box);
        }
        return box;
    }

    GameObject Entrance(string name, float z, Room from, Room to, bool hidden = false)
    {
        var entrance = Box(name, 0, z, 8, true, hidden: hidden);
        // Landing points stand 12 units before the destination room's z: 88 for room 1, -12 for
        // room 0 and 188 for room 2. There is one per player, at x -3 and 3.
        float arrival = to.transform.position.z - 12;
        entrance.AddComponent<Entrance>().Set("actualRoom", from).Set("nextRoom", to)
            .Set("playerPostions", new List<Transform> { Box("Arrival", -3, arrival, 1, null).transform, Box("Arrival", 3, arrival, 1, null).transform });
        return entrance;
    }

    T Enemy<T>(string name, int room, float x, float z, float size) where T : MonoBehaviour, new()
    {
        // The enemy is added to enemies before any component, so a ShootPoints call made right
        // after finds it last.
        var enemy = Box(name, x, z, size, false, "Enemy");
        enemies.Add(enemy);
        // EnemyHealth is added before T, so on waking it gets Awake and OnEnable first.
        enemy.AddComponent<EnemyHealth>().Set("room", rooms[room]);
        return enemy.AddComponent<T>().Set("m_Room", rooms[room]);
    }

    /// <summary>
    /// Shoot points facing the given angles, at distance from the last enemy made, and turning with it.
    /// </summary>
    List<ShootPoint> ShootPoints(float distance, GameObject bullet, params float[] angles)
    {
        return angles.Select(angle =>
        {
            var point = Box("Shoot point", 0, 0, 1, null);
            point.transform.rotation = Quaternion.Euler(0, angle, 0);
            // With Unity's axes, angle 90 at distance 4 from the Boss at (15, 0, 215) lands at
            // (19, 0, 215).
            point.transform.position = enemies.Last().transform.position + point.transform.forward * distance;
            // SetParent keeps the world position just set, and from then on the point moves and
            // turns with the enemy.
            point.transform.SetParent(enemies.Last().transform);
            return point.AddComponent<ShootPoint>().Set("bullet", bullet);
        }).ToList();
    }

    /// <summary>
    /// Runs frames of Step seconds; stops early when another scene than 0 becomes active.
    /// </summary>
    public void Wait(float seconds)
    {
        // The scene is checked before every frame. Once a scene other than 0 loads, the rest of
        // the wait is skipped and time stops growing.
        for (int i = 0; i < Math.Round(seconds / Step) && UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 0; i++)
        {
            Engine.Frame(Step);
            time += Step;
        }
    }

    /// <summary>
    /// "P move X Y", "P shoot X Y", "P dash X Y", "P bomb" or "wait S"; false when it can't be read.
    /// </summary>
    public bool Command(string line)
    {
        // Only spaces separate words, and a run of spaces counts as one.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // "wait" is tried first, so a wait line never needs a player number.
        if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], out float seconds))
        {
            Wait(seconds);
            return true;
        }
        // Any other line must start with a player index from 0 to players.Count - 1.
        if (words.Length < 2 || !int.TryParse(words[0], out int p) || p < 0 || p >= players.Count)
        {
            return false;
        }
        var controller = players[p].GetComponent<PlayerController>();
        if (words.Length == 2 && words[1] == "bomb")
        {
            // A bomb carries no value, so ReadValue gives default; only action.triggered is set,
            // to true.
            controller.OnBomb(new InputAction.CallbackContext(null, true));
            return true;
        }
        // For example, "1 dash 0 -1" calls player 1's OnDash with (0, -1). The other three actions
        // need exactly two numbers.
        if (words.Length != 4 || !float.TryParse(words[2], out float x) || !float.TryParse(words[3], out float y))
        {
            return false;
        }
        // The vector is boxed, and ReadValue<Vector2> gets it back. For these three actions,
        // action.triggered stays false.
        var context = new InputAction.CallbackContext(new Vector2(x, y));
        Action<InputAction.CallbackContext> action = words[1] switch
        {
            "move" => controller.OnMove,
            "shoot" => controller.OnShoot,
            "dash" => controller.OnDash,
            _ => null,
        };
        // An unknown verb calls nothing and returns false, just as an unreadable line does.
        action?.Invoke(context);
        return action != null;
    }

    public string State()
    {
        var lines = new List<string> { $"-- {time:0.00} s" };
        // "down" means the player's object is inactive. The alpha is read from the renderer's own
        // material copy.
        lines.AddRange(players.Select((p, i) => $"player {i} {p.transform.position} {(p.active ? "active" : "down")} alpha {p.GetComponent<MeshRenderer>().material.color.a:0.00}"));
        lines.AddRange(enemies.Select(e => $"{e.name} {e.transform.position} {(e.active ? "active" : "hidden")}"));
        // A destroyed object tests false, so it reads "gone". A live one reads "there" when active
        // and "hidden" when not.
        lines.AddRange(new[] { toRoom2, win, door, key, keyText.gameObject }.Select(t => $"{t.name} {(!t ? "gone" : t.active ? "there" : "hidden")}"));
        lines.Add($"key text \"{keyText.text}\"");
        lines.Add($"camera {camera.transform.position} size {camera.orthographicSize:0.0}");
        return string.Join(Environment.NewLine, lines);
    }
}
