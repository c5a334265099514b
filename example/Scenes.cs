/*
 * Builds the two scenes the host loads by index. Index 0 is a menu: a main panel plus a hidden
 * options panel, with items that link between them. Index 1 is a race with HUD labels, a fader, a
 * hidden pause panel, a game manager, three cameras, a boat prefab and a track of box colliders.
 * Register must run before the first load, because a load calls the builder at the frame's end,
 * after the previous scene's objects are dropped. Every object made here joins the scene through
 * the GameObject constructor.
 */
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// The host's scenes, built in code as the scripts expect them: 0 is the main menu, 1 the race.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        SceneManager.builders[0] = Menu;
        SceneManager.builders[1] = Race;
    }

    public static void Menu()
    {
        manager_menu menu = Manager(false);
        GameObject main = new GameObject("panel_main");
        GameObject options = new GameObject("panel_options");
        // Hidden objects are skipped by FindObjectsOfType and by the frame loop, so the BACK item
        // does nothing while this panel is inactive.
        options.SetActive(false);
        // Items stand 200 apart, from y 200 down to -200, so a cursor moving down meets RACE, then
        // OPTIONS, then EXIT; dest is the panel a nav item links to: options from OPTIONS, main
        // from BACK.
        Item(main, "RACE", "race", 200f, menu, null);
        Item(main, "OPTIONS", "nav", 0f, menu, options);
        Item(main, "EXIT", "exit", -200f, menu, null);
        Item(options, "BACK", "nav", 200f, menu, main);
    }

    public static void Race()
    {
        manager_menu menu = Manager(true);
        // hudMsg[0] is the label that the host and the tests read for race messages.
        menu.hudMsg = new[] { Label("hud_msg") };
        menu.hudTimer = new[] { Label("hud_time"), Label("hud_lap") };
        menu.hudSpeed = new[] { Label("hud_speed"), Label("hud_max") };
        menu.fader = new GameObject("fader").AddComponent<Image>();
        menu.fade = 1f;
        menu.menuPause = new GameObject("panel_pause");
        // The pause items are parented under this panel, so they drop out of the scene's searches
        // along with it.
        menu.menuPause.SetActive(false);
        Item(menu.menuPause, "RESUME", "resume", 200f, menu, null);
        Item(menu.menuPause, "QUIT", "quit", -200f, menu, null);

        manager_game game = new GameObject("game_manager").AddComponent<manager_game>();
        game.gameState = "startup";
        game.isRace = true;
        game.statLap = 1;
        game.statLapMax = 3;
        game.statCheckpointMax = 3;
        // The two managers refer to each other, so both links are set here before the first frame
        // starts them.
        game.menuManager = menu;
        menu.gameManager = game;
        // Only cam_intro starts active; the tests read this array in order and expect only the
        // last camera to be active once the race is under way.
        game.cams = new[] { Cam("cam_intro"), Cam("cam_lineup"), Cam("cam_car") };
        game.cams[1].SetActive(false);
        game.cams[2].SetActive(false);

        // Prefabs wait under an inactive holder, so only their instances run.
        GameObject prefabs = new GameObject("prefabs");
        prefabs.SetActive(false);
        game.carPrefab = new GameObject("car");
        // The parent is set before the local position, so the 0.5 is relative to the holder at the
        // origin, and Instantiate gives the clone the same local position, (0, 0.5, 0).
        game.carPrefab.transform.parent = prefabs.transform;
        game.carPrefab.transform.localPosition = new Vector3(0f, 0.5f, 0f);
        // A box 1 high at y 0.5 puts the keel at y 0, level with the water's top face (-1 + 2 / 2
        // = 0). Resting there gives an overlap depth of 0, which causes no push.
        game.carPrefab.AddComponent<Collider>().size = new Vector3(1f, 1f, 2f);
        CarController car = game.carPrefab.AddComponent<CarController>();
        car.rigidBody = game.carPrefab.AddComponent<Rigidbody>();
        car.maxVel = 30f;
        car.power = 30f;
        // These children hang off the prefab, so Instantiate's field remap points the clone's
        // body, fxEngine and cameraMount at the clone's own children.
        car.body = Child(game.carPrefab, "body", new Vector3(0f, 0f, 0f));
        car.fxEngine = Child(game.carPrefab, "fxEngine", new Vector3(0f, 0f, -1f));
        car.cameraMount = Child(game.carPrefab, "cameraMount", new Vector3(0f, 2f, -5f));

        // The track: water at the keel, the start line and three checkpoints, a ramp with a kill box
        // just beyond it, and a wall.
        Box("water", "Untagged", new Vector3(0f, -1f, 0f), new Vector3(2000f, 2f, 2000f), false).layer = 9;
        // The gates are 1 thick, 6 high and 20 across, set round a loop: gate 0 spans x -10 to 10
        // at z 0, and gate 2 spans x 36 to 56 at z -5.
        Checkpoint(0, new Vector3(0f, 0.5f, 0f), new Vector3(20f, 6f, 1f));
        Checkpoint(1, new Vector3(23f, 0.5f, 18f), new Vector3(1f, 6f, 20f));
        Checkpoint(2, new Vector3(46f, 0.5f, -5f), new Vector3(20f, 6f, 1f));
        Checkpoint(3, new Vector3(23f, 0.5f, -28f), new Vector3(1f, 6f, 20f));
        // The ramp covers z 44 to 46 and is a trigger tagged jump, so the boat gets OnTriggerEnter
        // from it instead of being pushed back.
        Box("ramp", "jump", new Vector3(0f, 0.5f, 45f), new Vector3(10f, 1f, 2f), true);
        // The kill box spans y -1 to 0.1 and z 51 to 61. A boat level on the water overlaps it by
        // 1.05 - 0.95 = 0.1 once the boat's centre passes z 50, unless it is airborne.
        Box("kill", "kill", new Vector3(0f, -0.45f, 56f), new Vector3(10f, 1.1f, 10f), true);
        // The wall's near face is at z 149, so a boat driving straight at it is pushed back along
        // z until its centre is near 148.
        Box("wall", "Untagged", new Vector3(0f, 2f, 150f), new Vector3(40f, 6f, 2f), false);
    }

    static manager_menu Manager(bool isRace)
    {
        manager_menu menu = new GameObject("menu_manager").AddComponent<manager_menu>();
        menu.isRace = isRace;
        menu.timerInputMax = 0.2f;
        menu.cur = new GameObject("cursor").AddComponent<RectTransform>();
        menu.cur.rect = new Rect(0f, 0f, 32f, 32f);
        return menu;
    }

    static void Item(GameObject panel, string title, string action, float y, manager_menu menu, GameObject dest)
    {
        GameObject g = new GameObject("item_" + title.ToLower());
        menu_item item = g.AddComponent<menu_item>();
        // Adding a RectTransform replaces the object's Transform, so the parent and position are
        // set on the transform the item actually uses.
        item.itemRect = g.AddComponent<RectTransform>();
        item.itemRect.parent = panel.transform;
        item.itemRect.localPosition = new Vector3(-200f, y, 0f);
        item.itemRect.rect = new Rect(0f, 0f, 400f, 80f);
        item.img = g.AddComponent<Image>();
        item.txt = g.AddComponent<Text>();
        item.txt.text = title;
        item.title = title;
        item.action = action;
        // Lit items are recognised by img.color equalling colorHover, so the two colours must
        // differ.
        item.colorIdle = new Color(0.2f, 0.2f, 0.2f, 1f);
        item.colorHover = new Color(1f, 0.6f, 0f, 1f);
        item.parentPanel = panel;
        item.dest = dest;
        item.menuManager = menu;
    }

    static Text Label(string name) => new GameObject(name).AddComponent<Text>();

    static GameObject Cam(string name)
    {
        GameObject g = new GameObject(name);
        g.AddComponent<Camera>();
        return g;
    }

    static Transform Child(GameObject parent, string name, Vector3 localPosition)
    {
        Transform t = new GameObject(name).transform;
        t.parent = parent.transform;
        t.localPosition = localPosition;
        return t;
    }

    static GameObject Box(string name, string tag, Vector3 position, Vector3 size, bool isTrigger)
    {
        // Boxes have no parent, so this is their world position.
        GameObject g = new GameObject(name) { tag = tag };
        g.transform.position = position;
        Collider c = g.AddComponent<Collider>();
        c.size = size;
        c.isTrigger = isTrigger;
        return g;
    }

    static void Checkpoint(int val, Vector3 position, Vector3 size)
    {
        // Each gate's val equals its index, which the tests use to pick gates in lap order.
        Box("checkpoint_" + val, "checkpoint", position, size, true).AddComponent<CheckpointTrigger>().val = val;
    }
}
