/*
 * Builds the main menu in one pass: seven submenu screens with only Home opened, navigation
 * buttons between them, home read-outs, map and gamemode items, and the shop with tabs and one
 * item per purchase. It also builds a 20-button skill tree and the custom-night editor with its
 * profile prefab. Screens and managers are created first, because the buttons' handlers and the
 * holders' fields refer to them. Shop item IDs tie the menu to ShopManager: maps use their enum
 * value, and gamemodes use 4 plus theirs.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The main menu: maps, gamemodes, shop, skill tree, custom night, settings and read-outs
/// </summary>
public static class MenuScene
{
    public static void Build()
    {
        WarningScene.Camera();
        Setup(Ui<Image>("Scanlines", null).gameObject.AddComponent<Scanlines>());

        MainMenuManager menu = Go("MainMenuManager", null).AddComponent<MainMenuManager>();
        Submenu home = Screen("Home", true), maps = Screen("Maps"), modes = Screen("Gamemodes"), shop = Screen("Shop"),
            skills = Screen("Skills"), customNight = Screen("CustomNight"), settings = Screen("SettingsScreen");
        // The menu starts with Home as its open submenu and is given the custom-night screen.
        Setup(menu, new { _openSubmenu = home, _customNightScreen = customNight });

        Button("Play", home.transform, () => menu.OpenSubmenu(maps));
        Button("ShopButton", home.transform, () => menu.OpenSubmenu(shop));
        Button("SkillsButton", home.transform, () => menu.OpenSubmenu(skills));
        Button("SettingsButton", home.transform, () => menu.OpenSubmenu(settings));
        // Maps, Shop, Skills and Settings go back to Home, while Gamemodes goes back to Maps and
        // CustomNight back to Gamemodes.
        foreach (Submenu submenu in new[] { maps, shop, skills, settings })
            Button(submenu.name + ".Back", submenu.transform, () => menu.OpenSubmenu(home));
        Button("Gamemodes.Back", modes.transform, () => menu.OpenSubmenu(maps));
        Button("CustomNight.Back", customNight.transform, () => menu.OpenSubmenu(modes));

        // read-outs and effects of the home screen
        foreach (Gamemode mode in new[] { Gamemode.Classic, Gamemode.Fun, Gamemode.Rush, Gamemode.Nightmare })
            Setup(Ui<TextMeshProUGUI>("Highscore." + mode, home.transform).gameObject.AddComponent<GetHighscore>(), new { gamemode = mode });
        Setup(Ui<RectTransform>("Level", home.transform).gameObject.AddComponent<GetLevel>());
        Ui<TextMeshProUGUI>("FazCoins", home.transform).gameObject.AddComponent<GetFazCoins>();
        Setup(Ui<RectTransform>("Ticker", home.transform).gameObject.AddComponent<ScrollingText>());
        Ui<RectTransform>("Star", home.transform).gameObject.AddComponent<StarSpinTween>();

        // maps, then gamemodes: shop items 0-4 are the maps, 5-8 the paid gamemodes
        foreach (Map map in Enum.GetValues(typeof(Map)))
            Setup(Ui<Button>("Map." + map, maps.transform).gameObject.AddComponent<MapShopItemHolder>(),
                new { _itemID = (int)map, _map = map, _gamemodesSubmenu = modes });

        TextMeshProUGUI description = Ui<TextMeshProUGUI>("Gamemodes.Description", modes.transform, false);
        // Classic has no shop item: it sets the mode and goes straight to the game, with a fixed
        // description.
        Button classic = Button("Mode.Classic", modes.transform, () => { menu.SetClassic(); menu.GotoGame(); });
        Describe(classic.gameObject, "Survive as many rounds as you can.", description);
        foreach (Gamemode mode in new[] { Gamemode.Fun, Gamemode.Rush, Gamemode.Nightmare, Gamemode.Custom })
        {
            GameObject button = Ui<Button>("Mode." + mode, modes.transform).gameObject;
            // The item ID is 4 plus the mode's enum value, and the same ID fetches the
            // description, so ShopManager.Instance is already read while the menu is built.
            Setup(button.AddComponent<GamemodeShopItemHolder>(), new { _itemID = 4 + (int)mode, _gamemode = mode });
            Describe(button, ShopManager.Instance.GetShopItem(4 + (int)mode).Description, description);
        }

        // shop
        Ui<TextMeshProUGUI>("Shop.FazCoins", shop.transform).gameObject.AddComponent<GetFazCoins>();
        // Three tabs in the order maps, modes, towers; the TabMaster gets this array, and each tab
        // is then given the master.
        Tab[] tabs = { Ui<Image>("Tab.Maps", shop.transform).gameObject.AddComponent<Tab>(),
            Ui<Image>("Tab.Modes", shop.transform).gameObject.AddComponent<Tab>(),
            Ui<Image>("Tab.Towers", shop.transform).gameObject.AddComponent<Tab>() };
        TabMaster tabMaster = Setup(Go("TabMaster", shop.transform).AddComponent<TabMaster>(), new { tabs });
        // Setup returns the tab, so a click sound is added to its onClick after the master is set.
        foreach (Tab tab in tabs) Setup(tab, new { master = tabMaster }).onClick.AddListener(() => menu.PlaySound("ButtonClick1"));
        // Makes one shop entry for each element of GetShopPurchases, with index i as its item ID;
        // each entry's Buy button has a Label text child.
        for (int i = 0; i < ShopManager.Instance.GetShopPurchases().Length; i++)
        {
            Transform item = Ui<RectTransform>("Shop." + i, shop.transform);
            Button buy = Ui<Button>("Shop." + i + ".Buy", item);
            Ui<TextMeshProUGUI>("Shop." + i + ".Buy.Label", buy.transform);
            Setup(item.gameObject.AddComponent<ShopItemHolder>(), new { _itemID = i, _button = buy });
        }

        // skill tree
        SkillMenuManager skillMenu = Setup(Go("SkillMenuManager", skills.transform).AddComponent<SkillMenuManager>(),
            new { _learnButton = Ui<Button>("Learn", skills.transform), _forgetButton = Ui<Button>("Forget", skills.transform) });
        // The skill count is fixed at 20, with IDs 0 to 19, and each button points at the skill
        // menu manager made just above.
        for (int i = 0; i < 20; i++)
        {
            Image button = Ui<Image>("Skill." + i, skills.transform);
            Ui<Image>("Skill." + i + ".Icon", button.transform);
            Setup(button.gameObject.AddComponent<SkillButton>(), new { _skillMenuManager = skillMenu, _skillID = i });
        }

        // custom night: one profile for each enemy, made from the profile prefab
        GameObject profile = Ui<Button>("Profile", null).gameObject;
        // The profile is built as an ordinary UI object and marked as a prefab before its
        // component is set up. The custom-night manager gets it as _profilePrefab, together with
        // the holder for the profiles.
        Engine.MakePrefab(profile);
        CustomNightManager customNightManager = Setup(customNight.gameObject.AddComponent<CustomNightManager>(), new
        {
            _profilePrefab = Setup(profile.AddComponent<CustomNightEnemyProfile>()),
            _profileHolder = Ui<RectTransform>("CustomNight.Profiles", customNight.transform),
            _nameText = Ui<TextMeshProUGUI>("CustomNight.Name", customNight.transform),
            _healthField = Ui<TextMeshProUGUI>("CustomNight.Health", customNight.transform),
            _damageField = Ui<TextMeshProUGUI>("CustomNight.Damage", customNight.transform),
            _speedField = Ui<TextMeshProUGUI>("CustomNight.Speed", customNight.transform),
            _pointField = Ui<TextMeshProUGUI>("CustomNight.Point", customNight.transform),
            _startField = Ui<TextMeshProUGUI>("CustomNight.Start", customNight.transform)
        });
        // Reset and Save call the manager on the screen itself, and Play uses the menu's GotoGame
        // as Classic does.
        Button("CustomNight.Reset", customNight.transform, customNightManager.ResetAll);
        Button("CustomNight.Save", customNight.transform, customNightManager.Save);
        Button("CustomNight.Play", customNight.transform, menu.GotoGame);
    }

    /// <summary>
    /// Each screen is a Submenu on a root UI object, and open is passed to Ui as its third
    /// argument.
    /// </summary>
    private static Submenu Screen(string name, bool open = false)
    {
        return Ui<RectTransform>(name, null, open).gameObject.AddComponent<Submenu>();
    }

    /// <summary>
    /// Ties a button to the shared description text: the holder gets the button's own text as
    /// description and the shared text object as text.
    /// </summary>
    private static void Describe(GameObject target, string text, TextMeshProUGUI description)
    {
        Setup(target.AddComponent<DescriptionHolder>(), new { description = text, text = description });
    }
}
