/*
 * Exercises the warning screen, menu, shop, skill tree, custom night editor, settings and menu
 * animations through the Play runner. State is seeded directly on the ShopManager, SkillManager,
 * GameManager and LevelManager singletons before or during the scripted steps. Restart is used to
 * check what carries over to the next start. Every helper finds UI by object name through
 * Host.Find.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests
{
    private static GameObject Find(string name) => Host.Find(name);

    private static Color Colour(string name) => Find(name).GetComponent<Image>().color;

    private static string Text(string name) => Find(name).GetComponent<TextMeshProUGUI>().text;

    /// <summary>
    /// Returns the signed shortest turn from one angle to the other, in the range -180 to 180. From
    /// 350 to 10: (10-350+540) % 360 - 180 = 20. From 10 to 350 it is -20. The +540 keeps the left
    /// side positive for angles in 0–360, so % never sees a negative value.
    /// </summary>
    private static float Turn(float from, float to) => (to - from + 540f) % 360f - 180f;

    private static Skill Skill(int id) => SkillManager.Instance.GetSkill(id);

    /// <summary>Owns the given shop items and Party Room.</summary>
    private static void Own(params int[] items) =>
        ShopManager.Instance.LoadPurchases(Enumerable.Range(0, 13).Select(i => i == 0 || items.Contains(i)).ToArray());

    /// <summary>
    /// Owns only Party Room and item 8, then opens Custom on Party Room.
    /// </summary>
    private static void ToCustomNight(Play play)
    {
        play.ToMenu();
        Own(8);
        play.Run("press Play", "press Map.PartyRoom", "press Mode.Custom");
    }

    /// <summary>
    /// Single throws if no entry, or more than one, has that name.
    /// </summary>
    private static EnemyStats Custom(string enemy) => EnemyDataHolder.Instance.CustomData.Single(kv => kv.Key.Name == enemy).Value;

    /// <summary>The warning opens on each start until DontShowAgain; then starts go straight to the Menu.</summary>
    [Fact]
    public void WarningShowsUntilDontShowAgain()
    {
        using Play play = new Play();
        // After 1 s the curtains are fully transparent.
        Assert.Contains("alpha 0", play.Run("wait 1", "show UICurtains"));
        Assert.Contains("scene Menu", play.Run("press Continue", "wait 1.2", "show"));

        play.Restart();
        Assert.Contains("scene Warning", play.Run("wait 1.2", "show"));
        // Once DontShowAgain is pressed, the next start goes straight to the Menu.
        play.Run("press DontShowAgain", "press Continue", "wait 1.2");

        play.Restart();
        Assert.Contains("scene Menu", play.Run("wait 1.2", "show"));
        Assert.Contains("alpha 0", play.Run("show UICurtains"));
    }

    /// <summary>Owned maps open the modes and set the map, owned modes start the game, locked ones play Error;
    /// custom night stats are not played outside Custom.</summary>
    [Fact]
    public void OwnedMapsAndModesStartTheGameLockedOnesPlayError()
    {
        using Play play = new Play();
        play.ToMenu();
        Own(1, 6, 8);
        play.Run("press Play");

        // An unowned map plays Error, keeps the mode list hidden and leaves the map at Party Room.
        Assert.Contains("sound: Error", play.Run("press Map.Bedroom"));
        Assert.Equal((false, Map.PartyRoom), (Find("Gamemodes").activeSelf, GameManager.Instance.Map));

        Assert.Contains("sound: ButtonClick1", play.Run("press Map.Fright"));
        Assert.Equal((true, Map.Fright), (Find("Gamemodes").activeSelf, GameManager.Instance.Map));

        // An unowned mode plays Error and leaves the mode at Classic.
        Assert.Contains("sound: Error", play.Run("press Mode.Fun"));
        Assert.Equal(Gamemode.Classic, GameManager.Instance.Gamemode);

        play.Run("press Mode.Custom", "wait 1.2");
        Assert.Contains("CustomNight: active", play.Run("show CustomNight"));
        // Sets health 99 for the selected profile and again for profile 1.
        play.Run("call CustomNightManager.SetHealth 99", "press CustomNight.Profiles/1", "call CustomNightManager.SetHealth 99");

        play.Run("press CustomNight.Back", "press Mode.Rush", "wait 1.2");
        Assert.Contains("scene Game | Rush on Fright", play.Run("show"));
        EnemyManager enemies = Object.FindObjectOfType<EnemyManager>();
        play.Until(() => enemies.Enemies.Count >= 2, 20);
        // In a Rush game every enemy has its base health, so the 99 edits do not apply outside
        // Custom.
        Assert.All(enemies.Enemies, e => Assert.Equal(e.BaseData.Stats.Health, Build.Get<int>(e, "_health")));
    }

    /// <summary>Buying takes the price, marks the item and unlocks its map and tower; too few coins play Error.</summary>
    [Fact]
    public void ShopBuysWhatTheFazCoinsPayForAndUnlocksIt()
    {
        using Play play = new Play();
        play.ToMenu();
        play.Run("press Play", "press Maps.Back", "press ShopButton");
        Assert.Contains("sound: Error", play.Run("press Shop.1.Buy"));

        ShopManager.Instance.LoadFazCoins(1500);
        // From 1500 coins, Fright (500, as BuyItemChargesTheExactPriceOnce shows) and item 9 leave
        // 200. That puts item 9 at 800.
        string bought = play.Run("press Shop.1.Buy", "press Shop.9.Buy");
        Assert.Contains("sound: BuyItem", bought);
        Assert.Equal("ITEM PURCHASED", Text("Shop.1.Buy.Label"));
        Assert.False(Find("Shop.9.Buy").GetComponent<Button>().interactable);
        Assert.Equal("200", Text("Shop.FazCoins"));
        Assert.Equal("200", Text("FazCoins"));

        // At 200 coins item 5 cannot be bought. It stays unpurchased and the coins are not
        // touched.
        Assert.Contains("sound: Error", play.Run("press Shop.5.Buy"));
        Assert.Equal((false, 200), (ShopManager.Instance.GetShopItem(5).Purchased, ShopManager.Instance.FazCoins));

        play.Run("press Shop.Back", "press Play");
        Assert.Contains("sound: ButtonClick1", play.Run("press Map.Fright"));
        play.Run("press Mode.Classic", "wait 1.2");
        // Item 9 unlocks the Cannon, while the Flashlight stays locked.
        Assert.False(Find("Tower.Cannon._lockedObj").activeSelf);
        Assert.True(Find("Tower.Flashlight._lockedObj").activeSelf);
        Assert.Contains("sound: BuyTower", play.Run("key Alpha4"));
    }

    /// <summary>Left click learns, right click refunds, the next tier opens, colours and text follow.</summary>
    [Fact]
    public void SkillTreeLearnsUnlearnsAndOpensTheNextTier()
    {
        using Play play = new Play();
        play.ToMenu();
        SkillManager skills = SkillManager.Instance;
        skills.LoadSkillPoints(4);
        play.Run("press SkillsButton");

        // Skill 2's tier is not open yet, so the press plays Error.
        Assert.Contains("sound: Error", play.Run("press Skill.2"));
        // Two presses take skill 0 to Mastered using 2 of the 4 points.
        Assert.Contains("sound: LearnSkill", play.Run("press Skill.0", "press Skill.0"));
        Assert.Equal(skills.MasteredSkillColor, Colour("Skill.0"));
        Assert.Equal(skills.LockedSkillColor, Colour("Skill.2"));
        // A third press on a Mastered skill, or a press on skill 3, plays Error.
        Assert.Contains("sound: Error", play.Run("press Skill.0", "press Skill.3"));

        // A right click refunds one level. Skill 0 drops to Basic and skill 2 closes again,
        // leaving 3 points (4 - 2 + 1).
        Assert.Contains("sound: UnlearnSkill", play.Run("press Skill.0 right"));
        Assert.Equal(skills.BasicSkillColor, Colour("Skill.0"));
        Assert.Equal(skills.InaccessibleSkillColor, Colour("Skill.2"));
        Assert.Equal("Skill Points: <color=#34a4eb>3</color>", Text("SkillMenuManager._skillPointsText"));

        play.Run("hover Skill.5");
        Assert.Equal("SECOND LIFE", Text("SkillMenuManager._skillNameText"));
        Assert.Contains("Come back with 20 HP once.", Text("SkillMenuManager._skillDescText"));
    }

    /// <summary>On a mobile platform, a skill click selects and Learn/Forget act; a bought tower has the cancel button.</summary>
    [Fact]
    public void OnAMobilePlatformClicksSelectAndButtonsAct()
    {
        using Play play = new Play(mobile: true);
        play.ToMenu();
        SkillManager.Instance.LoadSkillPoints(1);
        // On mobile, pressing a skill only selects it; Learn and Forget do the change.
        play.Run("press SkillsButton", "press Skill.0");
        Assert.Equal(SkillProficiency.Locked, Skill(0).Proficiency);
        Assert.Contains("sound: LearnSkill", play.Run("press Learn"));
        Assert.Equal((SkillProficiency.Basic, 0), (Skill(0).Proficiency, SkillManager.Instance.SkillPoints));
        play.Run("press Forget");
        Assert.Equal((SkillProficiency.Locked, 1), (Skill(0).Proficiency, SkillManager.Instance.SkillPoints));

        // While a bought tower is held, Cancel is shown and the tower grid hidden. Cancel restores
        // the grid and places nothing.
        play.Run("press Skills.Back", "press Play", "press Map.PartyRoom", "press Mode.Classic", "wait 1.2", "press Tower.Cupcake");
        Assert.Contains("Cancel: active", play.Run("show Cancel"));
        Assert.Contains("TowerGrid: inactive", play.Run("show TowerGrid"));
        play.Run("press Cancel");
        Assert.Contains("TowerGrid: active", play.Run("show TowerGrid"));
        Assert.Contains("no object named 'Cupcake (Clone)'", play.Run("show Cupcake (Clone)"));
    }

    /// <summary>Selecting fills the fields, edits reach CustomData, reset and save; the next start's Custom game uses them.</summary>
    [Fact]
    public void CustomNightStatsAreSavedAndPlayedInACustomGame()
    {
        using Play play = new Play();
        ToCustomNight(play);
        Assert.Equal(5, EnemyDataHolder.Instance.CustomData.Count);

        play.Run("press CustomNight.Profiles/3");
        Assert.Equal("Foxy", Text("CustomNight.Name"));
        Assert.Equal("5", Text("CustomNight.Start"));
        // Each edit reaches CustomData at once. The unparsable "x" is ignored, so health stays at
        // 9.
        play.Run("call CustomNightManager.SetStart 1", "call CustomNightManager.SetDamage 50", "call CustomNightManager.SetHealth 9",
            "call CustomNightManager.SetHealth x");
        Assert.Equal("9", Text("CustomNight.Health"));
        Assert.Equal(50, Custom("Foxy").Damage);

        // Profiles 0 and 1 get starting round 9, which leaves Foxy with starting round 1 as the
        // first enemy.
        foreach (int profile in new[] { 0, 1 })
            play.Run($"press CustomNight.Profiles/{profile}", "call CustomNightManager.SetStart 9");
        // Reset restores the defaults in memory (Foxy starts at 5, Freddy at 1). The values saved
        // just before are what the next start loads back.
        play.Run("press CustomNight.Save", "press CustomNight.Reset");
        Assert.Equal(5, Custom("Foxy").StartingRound);
        Assert.Equal(1, Custom("Freddy").StartingRound);
        Assert.Equal("1", Text("CustomNight.Start"));

        play.Restart();
        ToCustomNight(play);
        play.Run("press CustomNight.Profiles/3");
        Assert.Equal("50", Text("CustomNight.Damage"));
        Assert.Equal(9, Custom("Bonnie").StartingRound);

        // With Foxy the only enemy whose start has come, every enemy in the Custom game is a Foxy
        // with the saved 9 health.
        play.Run("press CustomNight.Play", "wait 1.2");
        EnemyManager enemies = Object.FindObjectOfType<EnemyManager>();
        play.Until(() => enemies.Enemies.Count >= 2, 20);
        Assert.All(enemies.Enemies, e => Assert.Equal(("Foxy", 9), (e.BaseData.Name, Build.Get<int>(e, "_health"))));
    }

    /// <summary>A custom round before every enemy's starting round leaves no enemy out.</summary>
    [Fact]
    public void CustomRoundBeforeEveryStartingRoundSpawnsNoEnemy()
    {
        using Play play = new Play();
        ToCustomNight(play);
        // With every enemy starting at round 2, round 1 spawns nothing, so the pooled enemy stays
        // inactive.
        for (int profile = 0; profile < 5; profile++)
            play.Run($"press CustomNight.Profiles/{profile}", "call CustomNightManager.SetStart 2");
        play.Run("press CustomNight.Play", "wait 12");
        Assert.Contains("Enemy (Clone): inactive", play.Run("show Enemy (Clone)"));
    }

    /// <summary>The home screen shows each mode's high score, the level and XP bar, and the FazCoins.</summary>
    [Fact]
    public void MenuShowsHighScoresLevelAndFazCoins()
    {
        using Play play = new Play();
        GameManager game = GameManager.Instance;
        (game.ClassicHighScore, game.FunHighScore, game.RushHighScore, game.NightmareHighScore) = (12, 7, 3, 5);
        (LevelManager.PlayerLevel, LevelManager.PlayerXP) = (3, 150);
        // Coins and scores are set before ToMenu, so the menu reads them when it opens.
        ShopManager.Instance.LoadFazCoins(1234);
        play.ToMenu();

        Assert.Equal(new[] { "12", "7", "3", "5" }, new[] { "Classic", "Fun", "Rush", "Nightmare" }.Select(m => Text("Highscore." + m)));
        Assert.Equal("3", Text("Level._amount"));
        Assert.Equal(0.5f, Find("Level._levelSlider").GetComponent<Image>().fillAmount);
        Assert.Equal("1234", Text("FazCoins"));
    }

    /// <summary>Volumes reach the mixer in dB, the scanlines toggle, and the sources act on PlaySFX and music calls.</summary>
    [Fact]
    public void SettingsReachTheMixerAndAudioActsOnItsSources()
    {
        using Play play = new Play();
        play.ToMenu();
        AudioManager audio = AudioManager.Instance;
        // These are the starting levels in dB.
        Assert.Contains("MasterVol 0 dB, SoundVol 0 dB, MusicVol -1.94 dB", play.Run("show AudioManager"));

        // The settings at indices 8, 9 and 10 set the master, sound and music volumes. The dB
        // values fit 20·log10(v): 0.5 gives -6.02, 0.1 gives -20 and 1 gives 0.
        play.Run("call Settings.SetFloatingPoint 8 0.5", "call Settings.SetFloatingPoint 9 0.1", "call Settings.SetFloatingPoint 10 1");
        Assert.Contains("MasterVol -6.02 dB, SoundVol -20 dB, MusicVol 0 dB", play.Run("show AudioManager"));
        Assert.Same(audio.MusicMix, audio.musicPlayer.outputAudioMixerGroup);

        Image scanlines = Find("Scanlines").GetComponent<Image>();
        // Setting toggle 11 turns the scanline image off and on.
        play.Run("call Settings.SetToggle 11 false");
        Assert.False(scanlines.enabled);
        play.Run("call Settings.SetToggle 11 true");
        Assert.True(scanlines.enabled);

        // Unknown sound or music names only log a warning.
        Assert.Contains("warning: No sound with name: Nope found.", play.Run("call AudioManager.PlaySFX Nope"));
        Assert.Contains("warning: No music file with name: Nope found.", play.Run("call AudioManager.PlayMusic Nope 1"));
        Assert.Contains("music: GameMusic", play.Run("call AudioManager.PlayMusic GameMusic 0.7"));
        Assert.Contains("clip GameMusic, volume 0.7, playing True", play.Run("show Music"));

        // After a 1 s fade the music volume is 0 and finishedFading is set. StopMusic then stops
        // playback.
        play.Run("call AudioManager.FadeOutMusic 1", "wait 1");
        Assert.Equal((0f, true), (audio.musicPlayer.volume, audio.finishedFading));
        Assert.Contains("playing False", play.Run("call AudioManager.StopMusic GameMusic", "show Music"));
    }

    /// <summary>Tabs, descriptions on hover, ticker and star loops, the warning's pulse, the RegHub heart.</summary>
    [Fact]
    public void MenuEffectsAnimateAndReactToThePointer()
    {
        using Play play = new Play();
        Image warning = Find("WarningText").GetComponent<Image>();
        Outline outline = Find("WarningOutline").GetComponent<Outline>();
        play.Run("wait 0.7");
        // 0.7 s after start, the warning's alpha and its outline's alpha add up to between 0.88
        // and 1.2. By 1.2 s the warning's alpha has fallen to between 0.6 and 0.9.
        Assert.InRange(warning.color.a + outline.effectColor.a, 0.88f, 1.2f);
        play.Run("wait 0.5");
        Assert.InRange(warning.color.a, 0.6f, 0.9f);

        play.ToMenu();
        TabMaster tabs = Find("TabMaster").GetComponent<TabMaster>();
        play.Run("press ShopButton", "hover Tab.Modes");
        // A hovered tab takes the highlighted colour, and with no pointer it returns to normal.
        // Pressing it selects it and returns the other tab to normal.
        Assert.Equal(tabs.colors.highlightedColor, Colour("Tab.Modes"));
        play.Run("hover");
        Assert.Equal(tabs.colors.normalColor, Colour("Tab.Modes"));
        Assert.Contains("sound: ButtonClick1", play.Run("press Tab.Modes"));
        Assert.Equal(tabs.colors.selectedColor, Colour("Tab.Modes"));
        Assert.Equal(tabs.colors.normalColor, Colour("Tab.Maps"));

        play.Run("press Shop.Back", "press Play", "press Map.PartyRoom", "hover Mode.Rush");
        // Hovering a mode shows its description, and leaving hides it.
        Assert.Equal("Enemies never stop coming: a new round every 15 seconds.", Text("Gamemodes.Description"));
        play.Run("hover");
        Assert.False(Find("Gamemodes.Description").activeSelf);

        play.Run("press Gamemodes.Back", "press Maps.Back");
        Transform ticker = Find("Ticker").transform, star = Find("Star").transform;
        float x = ((RectTransform)ticker).anchoredPosition.x, angle = star.eulerAngles.z;
        play.Run("wait 1");
        // In 1 s the ticker moves about 200 units left and the star turns about 60°. Turn keeps
        // the angle check right when the rotation wraps past 360°.
        Assert.InRange(((RectTransform)ticker).anchoredPosition.x, x - 205f, x - 195f);
        Assert.InRange(Mathf.Abs(Turn(angle, star.eulerAngles.z)), 55f, 65f);
        play.Run("wait 11");
        // After 12 s in all, both are back near where they started.
        Assert.InRange(((RectTransform)ticker).anchoredPosition.x, x - 10f, x + 10f);
        Assert.InRange(Turn(angle, star.eulerAngles.z), -5f, 5f);

        Own(12);
        // Item 12 unlocks the RegHub, and the Alpha7 hot key places it at (-2, 0).
        play.Run("press Play", "press Map.PartyRoom", "press Mode.Classic", "wait 1.2", "key Alpha7", "mouse -2 0", "click");
        GameObject heart = Find("RegHubHeart");
        play.Until(() => heart.activeSelf, 8);
        play.Run("wait 0.2");
        // 0.2 s after the heart appears it is larger than 1.2× and below 0.8 alpha. It is gone
        // within about a second more.
        Assert.True(heart.transform.localScale.x > 1.2f && heart.GetComponent<Image>().color.a < 0.8f);
        play.Run("wait 1");
        Assert.False(heart.activeSelf);
    }

    /// <summary>Learn and Unlearn by proficiency and points; each tier opens and closes with the one before it.</summary>
    [Fact]
    public void SkillRulesLearnUnlearnAndLockTiers()
    {
        using Play play = new Play();
        play.ToMenu();
        play.Run("press SkillsButton");
        SkillManager skills = SkillManager.Instance;
        // Asks whether the given tier of the Survival group is locked.
        bool Locked(SkillTreePosition position) => skills.IsSkillLocked(SkillTreeGroup.Survival, position);

        skills.LoadSkillPoints(2);
        Assert.False(skills.Learn(2));
        // Learning skill 0 alone leaves the first tier locked. Learning skill 1 as well opens it.
        Assert.True(skills.Learn(0));
        Assert.True(Locked(SkillTreePosition.First));
        Assert.True(skills.Learn(1));
        Assert.False(Locked(SkillTreePosition.First));
        Assert.Equal(SkillProficiency.Locked, Skill(3).Proficiency);
        // With no points left, skill 2 cannot be learned even though its tier is open.
        Assert.False(skills.Learn(2));
        Assert.Equal(0, skills.SkillPoints);

        skills.LoadSkillPoints(5);
        // From 5 points, two learns take skill 2 to Mastered and spend all 5 points. A third learn
        // fails.
        Assert.True(skills.Learn(2) && skills.Learn(2));
        Assert.False(skills.Learn(2));
        Assert.Equal(0, skills.SkillPoints);
        Assert.False(Locked(SkillTreePosition.Second));

        // Unlearning skill 3, which is Locked, changes nothing. Unlearning skill 1 refunds 1
        // point.
        skills.Unlearn(3);
        skills.Unlearn(1);
        Assert.Equal(1, skills.SkillPoints);
        Assert.Equal((SkillProficiency.Locked, SkillProficiency.Mastered, SkillProficiency.Inaccessible, SkillProficiency.Locked),
            (Skill(1).Proficiency, Skill(2).Proficiency, Skill(3).Proficiency, Skill(4).Proficiency));
        // Unlearning Mastered skill 2 refunds 3 points, bringing the total to 4. This closes the
        // second tier, and skill 4 becomes Inaccessible.
        skills.Unlearn(2);
        Assert.Equal(4, skills.SkillPoints);
        Assert.True(Locked(SkillTreePosition.Second));
        Assert.Equal(SkillProficiency.Inaccessible, Skill(4).Proficiency);
    }

    /// <summary>BuyItem takes exactly the price once; a second buy plays Error and keeps the coins.</summary>
    [Fact]
    public void BuyItemChargesTheExactPriceOnce()
    {
        using Play play = new Play();
        play.ToMenu();
        ShopManager shop = ShopManager.Instance;
        ShopItem fright = shop.GetShopItem(1);
        int events = 0;
        // One handler is on the item and one on the shop, so a single purchase adds 2 events.
        fright.OnPurchase += () => events++;
        shop.onPurchase += () => events++;

        shop.LoadFazCoins(500);
        // The 500 coins cover Fright exactly, leaving 0.
        Assert.True(shop.BuyItem(fright));
        Assert.Equal((true, 0, 2), (fright.Purchased, shop.FazCoins, events));

        shop.LoadFazCoins(1000);
        // A second purchase of the same item fails. The coins and the event count stay the same,
        // and the Error sound shows up in the output of the next Run.
        Assert.False(shop.BuyItem(fright));
        Assert.Contains("sound: Error", play.Run("wait 0"));
        Assert.Equal((1000, 2), (shop.FazCoins, events));
    }
}
