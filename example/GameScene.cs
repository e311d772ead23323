/*
 * Builds the game scene in one pass: camera and overlays, the player, wave, enemy and powerup
 * managers, tower prefabs with their grid buttons, the tower manager with its upgrade menu, party
 * hats, the maps parsed from JSON, and the pause screens. Each prefab is made with Prefab, which
 * tags it, puts it on a layer and makes its collider a trigger. Managers are created before the
 * buttons whose click handlers are their methods. Objects that a later Setup refers to, such as
 * the tooltip and the toolbar, are built before that Setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The game: managers, the five maps, tower buttons and prefabs, powerups, party hats and pause
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Shape of one map entry read by JsonUtility in MapStructure; the field names must match the
    /// JSON keys, and Paths holds each enemy route as its list of points.
    /// </summary>
    [Serializable]
    public class MapData
    {
        public Map Type;
        public PathData[] Paths;
        /// <summary>
        /// Centre and size of the no-placement zone and of the table zone, which Zone turns into
        /// box triggers.
        /// </summary>
        public Vector2 NoPlacementCenter, NoPlacementSize, TableCenter, TableSize;
    }

    [Serializable]
    public class PathData
    {
        public Vector2[] Points;
    }

    public static void Build()
    {
        WarningScene.Camera().gameObject.AddComponent<CameraShake>();
        Setup(Ui<Image>("Scanlines", null).gameObject.AddComponent<Scanlines>());
        TooltipUI tooltip = Setup(Ui<RectTransform>("Tooltip", null).gameObject.AddComponent<TooltipUI>());
        Setup(Ui<Image>("DamageOverlay", null).gameObject.AddComponent<DamageOverlay>());
        Ui<Text>("MoneyAlert", null).gameObject.AddComponent<MoneyAlert>();

        PlayerManager player = Setup(Go("PlayerManager", null).AddComponent<PlayerManager>());
        // Both HP bars take maxHp from the player, and it is read only after the player's Setup
        // call.
        foreach (string bar in new[] { "UIPlayerHP", "UIPlayerHPExtra" }) Get<Slider>(player, bar).maxValue = Get<int>(player, "maxHp");

        Setup(Go("WaveManager", null).AddComponent<WaveManager>(),
            new { flashingText = Ui<Text>("WaveManager.flashingText", null, false).gameObject.AddComponent<FlashText>() });

        // The OpulentFreddy asset goes to the enemy manager twice: once as the enemy and once as
        // its Stats object.
        Enemy opulentFreddy = WarningScene.Asset<Enemy>(Data("OpulentFreddy"));
        GameObject enemy = Prefab("Enemy", "Enemy", "Enemies", Go("Enemy", null, typeof(SpriteRenderer), typeof(CircleCollider2D)));
        enemy.GetComponent<CircleCollider2D>().radius = 0.4f;
        Setup(Go("EnemyManager", null).AddComponent<EnemyManager>(), new
        {
            _enemyPrefab = enemy.AddComponent<EnemyLogic>(),
            _opulentFreddy = opulentFreddy,
            _opulentFreddyStats = opulentFreddy.Stats
        });

        PowerupManager powerups = Go("PowerupManager", null).AddComponent<PowerupManager>();
        Transform toolbar = Ui<RectTransform>("Toolbar", null);
        // Powerup data is used by position: entries 0, 1 and 2 of the "Powerups" list go to the
        // double points, insta-kill and shield handlers, so that list needs at least three entries
        // in this order.
        Powerup[] data = DataList("Powerups").Select(WarningScene.Asset<Powerup>).ToArray();
        GameObject pickup = Prefab("Pickup", "Untagged", "Default", Go("Pickup", null, typeof(SpriteRenderer), typeof(CircleCollider2D)));
        Setup(powerups, new
        {
            _pickupPrefab = pickup.AddComponent<PowerupPickup>(),
            _doubleHandler = Handler("DoublePoints", data[0], toolbar),
            _instaHandler = Handler("InstaKill", data[1], toolbar),
            _shieldHandler = Handler("Shield", data[2], toolbar)
        });

        // towers: the buttons in the grid, free ones with a negative shop ID
        Transform grid = Ui<RectTransform>("TowerGrid", null);
        // One shared monochrome material is handed to every tower button.
        Material monochrome = Blank<Material>("Monochrome");
        GameObject waves = Prefab("SpeakerWaves", "Untagged", "Default", Go("SpeakerWaves", null, typeof(SpriteRenderer), typeof(CircleCollider2D)));
        TowerButton(grid, Tower<Cupcake>(), KeyCode.Alpha1, -1, monochrome);
        TowerButton(grid, Tower<Cake>(), KeyCode.Alpha2, -1, monochrome);
        TowerButton(grid, Tower<Fan>(), KeyCode.Alpha3, -1, monochrome);
        // The cannon is the only tower given extra fields: the speaker-waves prefab built just
        // above.
        TowerButton(grid, Tower<Cannon>(new { _waves = waves.AddComponent<SpeakerWaves>() }), KeyCode.Alpha4, 9, monochrome);
        // The flashlight swaps the default 0.8 by 0.8 box collider for a circle of radius 1.5.
        GameObject flashlight = Tower<Flashlight>(collider: typeof(CircleCollider2D));
        flashlight.GetComponent<CircleCollider2D>().radius = 1.5f;
        TowerButton(grid, flashlight, KeyCode.Alpha5, 10, monochrome);
        TowerButton(grid, Tower<Vending>(), KeyCode.Alpha6, 11, monochrome);
        TowerButton(grid, Tower<RegHub>(), KeyCode.Alpha7, 12, monochrome);

        GameObject bullet = Prefab("Bullet", "Untagged", "Default", Go("Bullet", null, typeof(SpriteRenderer), typeof(CircleCollider2D)));
        bullet.GetComponent<CircleCollider2D>().radius = 0.15f;
        TowerManager towers = Go("TowerManager", null).AddComponent<TowerManager>();
        // Sell, CloseUpgrades and Upgrade are children of this menu and call the tower manager
        // made just before it.
        Transform upgrades = Ui<RectTransform>("TowerManager.UpgradesMenu", null, false);
        Button("Sell", upgrades, towers.SellTowerInMenu);
        Button("CloseUpgrades", upgrades, towers.CloseTowerMenu);
        // The button list holds the tower grid and the toolbar, which also carries the powerup and
        // party-hat buttons.
        Setup(towers, new
        {
            TowerGrid = grid,
            UpgradesMenu = upgrades.gameObject,
            upgradeButton = Button("Upgrade", upgrades, towers.UpgradeTower),
            _cancelButton = Ui<Button>("Cancel", null),
            tooltip,
            _bulletPrefab = Setup(bullet.AddComponent<Bullet>(), new { sprites = new[] { Blank<Sprite>("Bullet"), Blank<Sprite>("Wind") } }),
            _regHubHeart = Setup(Ui<Image>("RegHubHeart", null, false).gameObject.AddComponent<RegHubHeart>()),
            _buttonList = new List<GameObject> { grid.gameObject, toolbar.gameObject }
        });

        // party hats (skill 18)
        GameObject hat = Prefab("PartyHat", "Untagged", "Towers", Go("PartyHat", null, typeof(SpriteRenderer), typeof(CircleCollider2D)));
        // The ghost is created before the PartyHats component so that GetChild(0) below finds it.
        Go("Ghost", hat.transform, typeof(SpriteRenderer));
        // Range(1, 4) gives the four level sprites PartyHat1 to PartyHat4.
        Setup(hat.AddComponent<PartyHats>(), new
        {
            _ghost = hat.transform.GetChild(0).GetComponent<SpriteRenderer>(),
            _levels = Enumerable.Range(1, 4).Select(i => Blank<Sprite>("PartyHat" + i)).ToArray()
        });
        GameObject hats = Ui<Button>("PartyHats", toolbar).gameObject;
        Setup(hats.AddComponent<TooltipHolder>());
        Setup(hats.AddComponent<PartyHatsHolder>(), new
        {
            _tooltip = tooltip,
            _prefab = hat.GetComponent<PartyHats>(),
            _description = "<size=1.3em>Party Hats</size>\nHurt the enemies that touch them; right click takes back an untouched one."
        });

        // Each string in the "Maps" list is one MapData JSON, turned into a MapStructure with its
        // nodes and zones.
        Setup(Go("MapManager", null).AddComponent<MapManager>(), new { _maps = DataList("Maps").Select(MapStructure).ToArray() });

        PauseManager pause = Go("PauseManager", null).AddComponent<PauseManager>();
        Transform pauseScreen = Ui<RectTransform>("PauseScreen", null);
        // The are-you-sure panel is a child of the pause screen, and its Yes and No buttons call
        // the pause manager.
        Transform areYouSure = Ui<RectTransform>("AreYouSure", pauseScreen, false);
        Button("Resume", pauseScreen, pause.UnpauseGame);
        Button("BackToMenu", pauseScreen, pause.OpenAreYouSureMenu);
        Setup(pause, new
        {
            _pauseScreen = pauseScreen.gameObject,
            _areYouSureScreen = areYouSure.gameObject,
            _yesButton = Button("Yes", areYouSure, pause.BackToMenu),
            _noButton = Button("No", areYouSure, pause.CloseAreYouSureMenu)
        });
        // Pause and fast-forward have no parent, so they sit outside the pause screen.
        Button("Pause", null, pause.PauseGame);
        Button("FastForward", null, pause.FastForward);
    }

    /// <summary>Marks a new object as a prefab asset, with its tag and layer.</summary>
    private static GameObject Prefab(string name, string tag, string layer, GameObject go)
    {
        // go must already carry a Collider2D, since the last step sets GetComponent<Collider2D>()
        // as a trigger; every caller passes one.
        Engine.MakePrefab(go);
        go.tag = tag;
        // The layer is looked up by name, so "Enemies", "Towers" and "Default" must exist as
        // layers; NameToLayer returns -1 for an unknown name.
        go.layer = LayerMask.NameToLayer(layer);
        go.GetComponent<Collider2D>().isTrigger = true;
        return go;
    }

    /// <summary>A tower prefab: child 0 the placing ghost, child 1 the action point; stats from Data/Towers.json.</summary>
    private static GameObject Tower<T>(object fields = null, Type collider = null) where T : Tower
    {
        // Without a collider type the tower gets a BoxCollider2D sized 0.8 by 0.8; a caller that
        // passes a type sizes that collider itself, as the flashlight does.
        GameObject go = Prefab(typeof(T).Name, "Tower", "Towers", Go(typeof(T).Name, null, typeof(SpriteRenderer), collider ?? typeof(BoxCollider2D)));
        if (collider == null) go.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
        Go("Ghost", go.transform, typeof(SpriteRenderer));
        Go("ActionPoint", go.transform);
        // Setup runs after both children exist, and the stats loop runs after Setup, since it
        // reads TowerStats from the set-up tower.
        T tower = Setup(go.AddComponent<T>(), fields);
        for (int level = 0; level < tower.TowerStats.Length; level++)
        {
            // Each level's icon is a blank sprite named after that level's Name, and its sprite
            // list holds just that icon.
            tower.TowerStats[level].Icon = Blank<Sprite>(tower.TowerStats[level].Name);
            tower.TowerStats[level].Sprites = new[] { tower.TowerStats[level].Icon };
        }
        return go;
    }

    /// <summary>A tower button: child 0 its icon, its tooltip, and its hotkey.</summary>
    private static void TowerButton(Transform grid, GameObject prefab, KeyCode hotkey, int shopID, Material monochrome)
    {
        GameObject button = Ui<Button>("Tower." + prefab.name, grid).gameObject;
        Ui<Image>("Tower." + prefab.name + ".Icon", button.transform);
        Setup(button.AddComponent<TooltipHolder>(), new { text = "<size=1.3em>" + prefab.name + "</size>" });
        // The shop ID goes in as _itemShopID, while hotkey, prefab and monochrome keep their
        // parameter names.
        Setup(button.AddComponent<TowerButton>(), new { hotkey, prefab, monochrome, _itemShopID = shopID });
    }

    /// <summary>A powerup button: child 0 its icon, child 1 the duration panel with its bar.</summary>
    private static PowerupHandler Handler(string name, Powerup data, Transform toolbar)
    {
        GameObject button = Ui<Button>("Powerup." + name, toolbar).gameObject;
        Ui<Image>("Powerup." + name + ".Icon", button.transform);
        Ui<Slider>("Powerup." + name + ".Duration", Ui<RectTransform>("Powerup." + name + ".Panel", button.transform));
        Setup(button.AddComponent<TooltipHolder>());
        // Only the handler is given the powerup data; the tooltip holder is set up with no fields.
        return Setup(button.AddComponent<PowerupHandler>(), new { _data = data });
    }

    /// <summary>A map: its path nodes (behind the towers, z = 1), ending at the table, and its two zones.</summary>
    private static MapStructure MapStructure(string json)
    {
        MapData data = JsonUtility.FromJson<MapData>(json);
        GameObject map = Go("Map." + data.Type, null);
        // Each path is built from its last point back to its first, so every node can be linked to
        // the node after it. For points A, B, C, node C is made first with no NextNode, then B
        // pointing to C, then A pointing to B, and A is returned as the path's start. A path with
        // no points yields a null start.
        PathNode[] starts = data.Paths.Select(path =>
        {
            PathNode next = null;
            for (int i = path.Points.Length - 1; i >= 0; i--)
            {
                PathNode node = Go("Map." + data.Type + ".Node", map.transform).AddComponent<PathNode>();
                node.transform.position = new Vector3(path.Points[i].x, path.Points[i].y, 1f);
                node.NextNode = next;
                next = node;
            }
            return next;
        }).ToArray();

        return new MapStructure
        {
            MapObject = map,
            Type = data.Type,
            startingPathNodes = starts,
            NoPlacementZone = Zone("Map." + data.Type + ".NoPlacementZone", map.transform, data.NoPlacementCenter, data.NoPlacementSize),
            TablePlacementZone = Zone("Map." + data.Type + ".Table", map.transform, data.TableCenter, data.TableSize)
        };
    }

    private static Collider2D Zone(string name, Transform map, Vector2 center, Vector2 size)
    {
        BoxCollider2D zone = Go(name, map, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
        zone.transform.position = center;
        zone.size = size;
        zone.isTrigger = true;
        // The zone's object is left inactive once its position, size and trigger flag are set.
        zone.gameObject.SetActive(false);
        return zone;
    }
}
