/*
 * Plays whole game sessions through the Play script runner and checks the results. Each test opens
 * a session with Game, which reaches the menu, grants FazCoins and skill points, runs any shop or
 * skill commands built by Shop and Skills, then picks a map and mode. The steps that follow mix
 * scripted input sent through Play.Run, whose text output See searches, with direct reads of live
 * scene components. Private fields are read by name through Build.Get. Each Play sits in a using
 * block, so the session is disposed before the next one starts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static SkillFunctions;
using Object = UnityEngine.Object;

public class GameTests
{
    /// <summary>
    /// The coins and points are loaded after ToMenu and before the menu commands run, so the
    /// purchases and skills passed in can be paid for. The closing "wait 1.2" lets the switch to
    /// the game scene finish before the caller's steps; the menu tests wait the same 1.2 s after
    /// each scene change.
    /// </summary>
    private static Play Game(string map, string mode, params string[] menu)
    {
        Play play = new Play();
        play.ToMenu();
        ShopManager.Instance.LoadFazCoins(9000);
        SkillManager.Instance.LoadSkillPoints(40);
        play.Run(menu.Concat(new[] { "press Play", "press Map." + map, "press Mode." + mode, "wait 1.2" }).ToArray());
        return play;
    }

    /// <summary>
    /// Builds the command list that opens the shop, presses Buy on each item index in order, and
    /// leaves. For example, Shop(1, 6) gives "press ShopButton", "press Shop.1.Buy", "press
    /// Shop.6.Buy", "press Shop.Back".
    /// </summary>
    private static string[] Shop(params int[] items) => items.Select(i => $"press Shop.{i}.Buy").Prepend("press ShopButton").Append("press Shop.Back").ToArray();

    /// <summary>
    /// Works like Shop but for the skill tree. A repeated id presses that skill twice, which takes
    /// it from Basic to Mastered, as in Skills(15, 15, 18).
    /// </summary>
    private static string[] Skills(params int[] ids) => ids.Select(i => $"press Skill.{i}").Prepend("press SkillsButton").Append("press Skills.Back").ToArray();

    /// <summary>
    /// Picks the tower's button, moves the mouse to the world point given as "x y", clicks, and
    /// waits 0.2 s for the placement to land. Returns the script output so callers can search it.
    /// </summary>
    private static string Place(Play play, string tower, string at) => play.Run($"press Tower.{tower}", "mouse " + at, "click", "wait 0.2");

    /// <summary>
    /// The check is a substring match on the combined output of all the lines, so expected can be a
    /// fragment such as "HP 140 ".
    /// </summary>
    private static void See(Play play, string expected, params string[] lines) => Assert.Contains(expected, play.Run(lines));

    /// <summary>
    /// FindObjectOfType returns null when no active object of type T exists, so callers see null
    /// rather than an exception.
    /// </summary>
    private static T Live<T>() where T : Object => Object.FindObjectOfType<T>();

    private static EnemyLogic[] Enemies() => Object.FindObjectsOfType<EnemyLogic>();

    /// <summary>
    /// Reads the private "_health" field by its name. Renaming that field makes these reads fail at
    /// run time, not at compile time.
    /// </summary>
    private static int Health(EnemyLogic enemy) => Build.Get<int>(enemy, "_health");

    private static GameStats Stats() => Build.Get<GameStats>(Player(), "_stats");

    private static int Spawned() => Build.Get<int>(Live<EnemyManager>(), "_enemiesSpawned");

    private static PlayerManager Player() => Live<PlayerManager>();

    /// <summary>
    /// Treats the enemy as on the path when it lies on a segment between consecutive nodes of any
    /// starting chain. The test is the triangle inequality: with a=(0,0) and b=(4,0), the point
    /// (1,0) gives 1+3-4=0, which is inside the 0.01 tolerance, while (1,1) gives
    /// 1.414+3.162-4≈0.58, which is outside. Each chain ends where NextNode is null, and casting to
    /// Vector2 drops z.
    /// </summary>
    private static bool OnPath(EnemyLogic enemy)
    {
        Vector2 at = enemy.transform.position;
        foreach (PathNode start in Live<EnemyManager>().StartingPathNodes)
            for (PathNode a = start, b = a.NextNode; b != null; a = b, b = b.NextNode)
                if (Vector2.Distance(at, a.transform.position) + Vector2.Distance(at, b.transform.position)
                    - Vector2.Distance(a.transform.position, b.transform.position) < 0.01f) return true;
        return false;
    }

    /// <summary>Rounds in Classic and Rush.</summary>
    [Fact]
    public void RoundsSpawnFiveTimesTheRoundOnTheMapsPathUntilGameOver()
    {
        using (Play play = Game("PartyRoom", "Classic"))
        {
            // The state before the countdown: $300 and 100 HP, with round 0 still Starting.
            See(play, "money $300 | HP 100 | round 0 (Starting)", "show");
            See(play, "sound: Count", "wait 5.2");
            See(play, "text \"Game Start!\"", "wait 1.5", "show WaveManager.flashingText");
            // Round 1 is announced as 5 enemies, five times the round number.
            See(play, "text \"5\"", "show EnemyManager._enemyLeftText");
            play.Run("wait 4");
            Assert.NotEmpty(Enemies());
            // Every enemy alive at that moment must sit on a segment of the PartyRoom path.
            Assert.All(Enemies(), e => Assert.True(OnPath(e)));

            // Until keeps running the game until the predicate holds. DamageTaken above zero means
            // at least one enemy has reached the table.
            play.Until(() => Stats().DamageTaken > 0);
            // The HP text and the HP bar both show 100 minus the damage, and the bar's maximum is
            // 150.
            See(play, $"text \"{100 - Stats().DamageTaken}\"", "show PlayerManager.hpText");
            See(play, $"value {100 - Stats().DamageTaken}/150", "show PlayerManager.UIPlayerHP");
            See(play, "text \"4\"", "show EnemyManager._enemyLeftText");
            play.Until("(RoundDone)");
            See(play, "Round Complete!", "show WaveManager.flashingText");
            // After the break, round 2 announces 10 enemies, which is 5 × 2.
            See(play, "text \"10\"", "wait 6.9", "show EnemyManager._enemyLeftText");
        }

        // Buys items 1 and 6 first; MenuTests shows item 1 as the purchase that opens Fright. Rush
        // skips the Starting state, so round 1 is already running.
        using (Play play = Game("Fright", "Rush", Shop(1, 6)))
        {
            play.Until("Rush on Fright | money $300 | HP 100 | round 1");
            // Fright's first path node sits at (-9, -3, 1), which shows the map's own path was
            // loaded.
            Assert.Equal(new Vector3(-9, -3, 1), Live<EnemyManager>().StartingPathNodes[0].transform.position);
            // At 14.7 s the round is still 1 while the spawn counter is already past 10. Half a
            // second later round 2 is playing, which fits a new round every 15 seconds.
            See(play, "round 1", "wait 14.7", "show");
            Assert.True(Spawned() > 10);
            See(play, "round 2 (PlayingRound)", "wait 0.5", "show");
            // With no towers placed, the run has to end in the GameOver scene.
            play.Until("scene GameOver");
        }
    }

    /// <summary>Placing, and each tower acting.</summary>
    [Fact]
    public void TowersArePlacedForTheirPriceAndEachActs()
    {
        // Each tuple gives the tower, its placement point and the expected z rotation of its first
        // bullet. A value of -1 skips the rotation check, which applies to Cupcake and Cannon.
        // Each tower gets a fresh session with shop item 9 bought.
        foreach ((string tower, string at, float bullet) in new[] { ("Cupcake", "-3 0", -1f), ("Cake", "-3 2", 90), ("Fan", "-4 3.5", 180), ("Cannon", "-3 -1", -1) })
        {
            using Play play = Game("PartyRoom", "Classic", Shop(9));
            Place(play, tower, at);
            play.Run("mouse -4 -3", "wait 15");
            // A tower counts as having acted if anything was killed or any living enemy is below
            // its base health. The tower name is the failure message.
            Assert.True(Stats().EnemiesKilled + Enemies().Count(e => Health(e) < e.BaseData.Stats.Health) > 0, tower);
            // The Cake's bullet must face 90° and the Fan's 180°, within 0.1°.
            if (bullet > 0) Assert.Equal(bullet, Host.Find("Bullet (Clone)").transform.eulerAngles.z, 0.1);
        }

        using Play game = Game("PartyRoom", "Classic", Shop(10, 11, 12));
        // At (0, 4.5) the Fan is not placed, and its ghost shows red.
        game.Run("press Tower.Fan", "mouse 0 4.5", "click", "wait 0.2");
        Fan fan = Live<Fan>();
        Assert.False(fan.placed);
        See(game, "colour RGBA(1.000, 0.000, 0.000, 1.000)", "show Fan (Clone)/Ghost");
        // Over (2, -1) the ghost prints no colour line, so that spot is valid.
        Assert.DoesNotContain("colour", game.Run("mouse 2 -1", "show Fan (Clone)/Ghost"));
        See(game, "sound: PlaceTower", "click", "wait 0.2");
        // Placing the Fan leaves $100.
        See(game, "money $100", "mouse -2 4", "show");
        Assert.Equal(1, Stats().TowersPlaced);

        // Picking a tower with the Alpha1 hot key while the mouse is over the placed Fan leaves
        // the Fan's scale at 1.
        game.Run("key Alpha1", "mouse 2 -1");
        Assert.Equal(1, fan.transform.localScale.x);
        // Both the right click ("click 2") and Escape drop the picked tower, so no Cupcake clone
        // is left behind.
        game.Run("click 2", "key Alpha1", "mouse 1 1", "key Escape", "key Escape");
        See(game, "no object named 'Cupcake (Clone)'", "show Cupcake (Clone)");
        // With $100, the Alpha2 hot key plays Error and shows the insufficient-funds text.
        See(game, "sound: Error", "key Alpha2");
        See(game, "insFundsText: active", "show TowerManager.insFundsText");

        // $750 pays for Flashlight, Vending and RegHub exactly, leaving $0. Four seconds later the
        // RegHub sound has played and HP has risen from 100 to 105.
        Player().SetMoney(750);
        Place(game, "Flashlight", "-4 0");
        // The time is taken right after the Flashlight lands. The first income has to arrive 10 ±
        // 0.3 s after this point and be exactly $20.
        float placed = Time.time;
        Place(game, "Vending", "3 3");
        Place(game, "RegHub", "5 3");
        See(game, "sound: RegHub", "mouse -2 4", "wait 4");
        See(game, "money $0 | HP 105 | round 1", "show");
        game.Until(() => Player().money > 0);
        Assert.Equal(20, Player().money);
        Assert.Equal(10, Time.time - placed, 0.3);

        // The enemy is chosen while inside the flashlight and above y=0, then tracked by
        // reference.
        game.Until(() => Enemies().Any(e => e.inFlashlight && e.transform.position.y > 0));
        EnemyLogic lit = Enemies().First(e => e.inFlashlight && e.transform.position.y > 0);
        // The first pass measures movement inside the light and the second after the enemy passes
        // x > -2. Over 0.5 s the distance should be speed × base speed × 0.5. With a base speed of
        // 2, that is 0.7 units in the light and 1.0 units outside it.
        foreach (float speed in new[] { 0.7f, 1f })
        {
            Vector3 from = lit.transform.position;
            game.Run("wait 0.5");
            Assert.Equal(speed * lit.BaseData.Stats.Speed * 0.5f, Vector3.Distance(from, lit.transform.position), 0.05);
            game.Until(() => lit.transform.position.x > -2);
        }
        // Unity's == treats a destroyed object as null, so this waits until the Fan is destroyed.
        game.Until(() => fan == null);
    }

    /// <summary>Upgrade menu, quick upgrades and sales.</summary>
    [Fact]
    public void ClickedTowerUpgradesForItsNextPriceAndSellsBack()
    {
        using Play play = Game("PartyRoom", "Classic");
        // $2000 covers the tower, every upgrade and the later purchases.
        Player().SetMoney(2000);
        Place(play, "Cupcake", "-3 0");
        // Clicking the placed tower opens the upgrade menu, which shows the next level's price
        // ($150) and its name.
        See(play, "text \"$150\"", "click", "show TowerManager.UpgradeCostText");
        See(play, "text \"Cupcake II\"", "show TowerManager.UpgradeNextText");
        // Four presses leave the tower at level 3, the cap without skills. Once the cap is
        // reached, the Max panel replaces the Normal panel.
        play.Run("press Upgrade", "press Upgrade", "press Upgrade", "press Upgrade");
        See(play, "level 3", "show Cupcake (Clone)");
        See(play, "UpgradeMenuMax: active", "show TowerManager.UpgradeMenuMax");
        See(play, "UpgradeMenuNormal: inactive", "press CloseUpgrades", "click", "show TowerManager.UpgradeMenuNormal");
        // Selling sets the money to $1463, which includes the refund for the upgraded Cupcake.
        See(play, "money $1463", "press Sell", "show");

        Place(play, "Cake", "-3 2");
        // This key and click sequence raises the Cake to level 3 without using the menu buttons.
        // Afterwards $363 is left, so the Cake and its upgrades cost $1100 together.
        play.Run("key Tab", "click 2", "key Space");
        See(play, "Cake (Clone): active, level 3", "show Cake (Clone)");
        See(play, "money $363", "show");
        // A left click on the selected Cake sells it, taking the money from $363 to $772. Placing
        // and selling a Fan at the same spot then leaves $752.
        See(play, "money $772", "click 1", "show");
        Place(play, "Fan", "-3 2");
        See(play, "money $752", "click 1", "show");
        // Three sales are counted: the Cupcake, the Cake and the Fan.
        Assert.Equal(3, Stats().TowersSold);
    }

    /// <summary>Pickups and a powerup's duration.</summary>
    [Fact]
    public void PowerupsArePickedUpAndUsedForTheirDuration()
    {
        using Play play = Game("PartyRoom", "Classic");
        PowerupManager powerups = Live<PowerupManager>();
        // Pressing Shield while none is held does not activate it.
        play.Run("press Powerup.Shield");
        Assert.False(powerups.Shield.IsActive);

        // God mode keeps the session alive through the long waits for pickups.
        Player().SetGodMode(true);
        play.Until(() => Host.Find("Pickup (Clone)") != null);
        float first = Time.time;
        // A pickup that is not collected disappears within 2.6 s.
        play.Run("wait 2.6");
        Assert.Null(Host.Find("Pickup (Clone)"));
        play.Until(() => Host.Find("Pickup (Clone)") != null);
        // The next pickup appears 42 ± 0.15 s after the first one.
        Assert.Equal(42, Time.time - first, 0.15);
        Transform pickup = Host.Find("Pickup (Clone)").transform;
        // The handler is matched by its Data.Name against the pickup's sprite name. Single throws
        // if zero or more than one handler matches.
        PowerupHandler handler = new[] { powerups.DoublePoints, powerups.InstaKill, powerups.Shield }
            .Single(h => h.Data.Name == pickup.GetComponent<SpriteRenderer>().sprite.name);
        TooltipHolder tooltip = handler.GetComponent<TooltipHolder>();
        // Moving the mouse over the pickup collects it.
        See(play, "sound: PowerupPickup", $"mouse {pickup.position.x} {pickup.position.y}");
        // The cap of 2 matches GetPowerupCap with every skill Locked.
        Assert.Contains("Have: 1/2", tooltip.text);
        powerups.PickupPowerup(handler.Data);
        // Picking up past the cap still shows 2/2.
        powerups.PickupPowerup(handler.Data);
        Assert.Contains("Have: 2/2", tooltip.text);
        See(play, "sound: PowerupUse", "press " + handler.name);
        // A second press while the powerup is active uses no extra charge: after Duration minus
        // 0.3 s the panel is still up and 1/2 remains.
        See(play, ".Panel: active", "press " + handler.name, $"wait {handler.Data.Duration - 0.3f}", $"show {handler.name}.Panel");
        Assert.True(handler.IsActive && tooltip.text.Contains("Have: 1/2"));
        // At Duration plus 0.1 s the powerup has ended, and only one use was counted.
        play.Run("wait 0.4");
        Assert.False(handler.IsActive);
        Assert.Equal(1, Stats().PowerupsUsed);
    }

    /// <summary>Party hats with skill 18.</summary>
    [Fact]
    public void PartyHatsArePlacedHurtEnemiesAndBreakAfterFive()
    {
        // Without skill 18 the party hats button is hidden.
        using (Play plain = Game("PartyRoom", "Classic"))
            See(plain, "PartyHats: inactive", "show PartyHats");

        using Play play = Game("PartyRoom", "Classic", Skills(15, 15, 18));
        TooltipHolder tooltip = Host.Find("PartyHats").GetComponent<TooltipHolder>();
        // Skill 18 at Basic gives 8 hats, matching GetPartyHatsCap at Basic.
        Assert.Contains("Remaining: 8", tooltip.text);
        // With the mouse at (-4, 1), the S key followed by a click places a hat exactly at that
        // point.
        See(play, "sound: PlaceTower", "mouse -4 1", "key S", "click", "wait 0.2");
        PartyHats hat = Live<PartyHats>();
        Assert.True(hat.Placed && hat.transform.position == new Vector3(-4, 1, 0));
        // Placing through the button uses a second hat, so 6 remain.
        play.Run("mouse -6 2", "press PartyHats", "click", "wait 0.2");
        Assert.Contains("Remaining: 6", tooltip.text);
        // A left click on the hat just placed at (-6, 2) removes it.
        See(play, "sound: SellTower", "click 1");
        // At (0, 4.5), the spot where the Fan could not be placed, the hat is not placed either,
        // and the right click cancels it. Only the first hat stays, and the removed hat's count
        // comes back, giving 7.
        play.Run("mouse 0 4.5", "key S", "click", "wait 0.2", "click 2");
        Assert.Single(Object.FindObjectsOfType<PartyHats>());
        Assert.Contains("Remaining: 7", tooltip.text);

        // The hat loses health when an enemy hits it. That one enemy loses exactly 4 health.
        play.Until(() => hat.Health < 5);
        EnemyLogic hit = Enemies().Single(e => Health(e) < e.BaseData.Stats.Health);
        Assert.Equal(hit.BaseData.Stats.Health - 4, Health(hit));
        // A left click on the first hat does not remove it or change the count. The hat is later
        // destroyed after taking its hits.
        play.Run("mouse -4 1", "click 1");
        Assert.True(hat != null && tooltip.text.Contains("Remaining: 7"));
        play.Until(() => hat == null);
    }

    /// <summary>Skills learned in the menu, in play.</summary>
    [Fact]
    public void LearnedSkillsActInPlay()
    {
        using Play play = Game("PartyRoom", "Classic", Shop(12).Concat(Skills(1, 1, 2, 2, 3, 4, 6, 16, 10, 11, 13, 13, 14)).ToArray());
        PlayerManager player = Player();
        // The skills start the game at $900 and 150 HP, with 3 points of armor.
        See(play, "money $900 | HP 150", "show");
        See(play, "active, value 3/3", "show PlayerManager._UIArmorBar");
        Place(play, "RegHub", "-4 0");

        play.Until(() => Enemies().Any());
        EnemyLogic first = Enemies().Single();
        play.Run("wait 0.5");
        // Clicking on the enemy deals 1 damage.
        play.Run($"mouse {first.transform.position.x} {first.transform.position.y}", "click");
        Assert.Equal(first.BaseData.Stats.Health - 1, Health(first));
        play.Until(() => first.transform.position.y < 0);
        // By the time the enemy crosses below y=0 it has lost 3 health in total.
        Assert.Equal(first.BaseData.Stats.Health - 3, Health(first));

        int money = player.money;
        play.Until("(RoundDone)");
        // At the end of the round the money grows by a tenth, rounded down by integer division.
        // For example, $250 becomes $275.
        Assert.Equal(money + money / 10, player.money);
        Assert.InRange(Stats().DamageTaken, 16, 20);

        play.Until(() => Spawned() == 1);
        // Sets the private flag through Build.Set. Spawned stays 1 afterwards, so the enemy this
        // adds is not counted as a spawn.
        Build.Set(Live<EnemyManager>(), "_spawnOplFreddy", true);
        play.Run("wait 1");
        Assert.Equal(1, Spawned());
        money = player.money;
        // The Opulent Freddy is found by its asset name and damaged directly.
        Enemies().First(e => e.BaseData.name == "Opulent Freddy").TakeDamage(15, false);
        Place(play, "Cupcake", "3 3");
        // For a while the display reads $99999999. Afterwards the money is exactly what it was
        // before, even though a Cupcake was placed.
        See(play, "money $99999999", "wait 3.5", "show");
        play.Run("wait 0.3");
        Assert.Equal(money, player.money);
    }

    /// <summary>Sloppy Thief (0) spares some table hits, Lethal Pistol (11) doubles some hits; both mastered.</summary>
    [Fact]
    public void DodgeSparesSomeTableHitsAndCritsDoubleSomeHits()
    {
        using Play play = Game("PartyRoom", "Classic", Skills(0, 0, 11, 11));
        EnemyManager manager = Live<EnemyManager>();
        int kills = 0;
        // Re-initialises the given pooled enemy on the PartyRoom path with 2 health, 1 damage and
        // speed 20. Its callback counts every end of its life, both kills and reaching the table.
        EnemyLogic Walk(EnemyLogic enemy)
        {
            enemy.Init((e, table) => kills++, Player(), Live<PowerupManager>(), SkillManager.Instance, manager, manager.StartingPathNodes,
                EnemyDataHolder.Instance.Enemies[0], new EnemyStats { Health = 2, Damage = 1, Speed = 20 }, Map.PartyRoom);
            return enemy;
        }

        // All 40 enemies reach the table within 3 s. The damage taken must be between 1 and 39, so
        // Sloppy Thief spared some hits but not all.
        for (int i = 0; i < 40; i++) Walk(manager.EnemyPool.Get());
        play.Run("wait 3");
        Assert.Equal(40, kills);
        Assert.InRange(Stats().DamageTaken, 1, 39);

        kills = 0;
        EnemyLogic target = manager.EnemyPool.Get();
        // Each pass re-initialises the same enemy to 2 health and deals 1 damage. The enemy dies
        // only when Lethal Pistol doubles the hit, so over 300 passes the kill count must be
        // neither 0 nor 300.
        for (int i = 0; i < 300; i++) Walk(target).TakeDamage(1);
        Assert.InRange(kills, 1, 299);
    }

    /// <summary>Pause and speed.</summary>
    [Fact]
    public void EscapePausesAndResumesAtTheChosenSpeed()
    {
        using Play play = Game("PartyRoom", "Classic");
        // Escape pauses: it plays PauseIn and shows the pause screen.
        See(play, "sound: PauseIn", "wait 1", "key Escape");
        See(play, "PauseScreen: active", "show PauseScreen");
        // The countdown text is identical before and after 3 s of waiting, so the countdown is
        // frozen while paused.
        string countdown = play.Run("show WaveManager._countdownText");
        play.Run("wait 3");
        Assert.Equal(countdown, play.Run("show WaveManager._countdownText"));
        // BackToMenu opens the confirmation, Escape closes it, and the game stays paused at time
        // scale 0.
        play.Run("press BackToMenu", "key Escape");
        See(play, "AreYouSure: inactive", "show AreYouSure");
        Assert.Equal(0, Time.timeScale);
        See(play, "sound: PauseOut", "press Resume");
        Assert.Equal(1, Time.timeScale);

        // Fast-forward's time scale of 2 survives a pause and resume with Escape. A second press
        // of FastForward returns it to 1.
        play.Run("press FastForward", "key Escape", "key Escape");
        Assert.Equal(2, Time.timeScale);
        play.Run("press FastForward");
        Assert.Equal(1, Time.timeScale);

        // F2 alone keeps the Game scene. After BackToMenu then No, F2 ends in the Menu scene with
        // time scale restored to 1.
        See(play, "scene Game", "key F2", "wait 1.5", "show");
        play.Run("key Escape", "press BackToMenu", "press No", "key F2", "wait 1.5");
        See(play, "scene Menu", "show");
        Assert.Equal(1, Time.timeScale);
    }

    /// <summary>SkillFunctions: each effect by proficiency.</summary>
    [Fact]
    public void SkillFunctionsGiveEachSkillsEffectByProficiency()
    {
        using Play play = Game("PartyRoom", "Classic");
        Place(play, "Cupcake", "5 -3");
        TowerManager towers = Live<TowerManager>();
        // Each row sets all 20 skills to one proficiency. Values lists the expected results in the
        // order the array below builds them. For example, at Basic a 100 upgrade cost becomes 85
        // and a bullet damage of 10 becomes 14. Dodge and crit are expected percentages, and
        // upgraded is the tower level after the random upgrades.
        foreach ((SkillProficiency level, float[] values, int dodge, int crit, int upgraded) in new[]
        {
            (SkillProficiency.Locked, new[] { 100, 10, 0, 0, 1, 2, 1, 0f }, 0, 0, 0),
            (SkillProficiency.Basic, new[] { 85, 14, 1, 0, 1.2f, 4, 3, 8 }, 20, 3, 3),
            (SkillProficiency.Mastered, new[] { 70, 18, 1, 1, 1.6f, 6, 8, 20f }, 35, 8, 3)
        })
        {
            SkillManager.Instance.LoadSkills(Enumerable.Repeat(level, 20).ToArray());
            Assert.Equal(values, new float[] { CalculateTowerUpgradeCost(100), CalculateBulletDamage(10),
                CanPierce(1) ? 1 : 0, CanPierce(2) ? 1 : 0, GetPowerupDurationModifier(),
                GetPowerupCap(), GetTowerHealth(), GetPartyHatsCap() });
            // Over 4000 draws, p% should give about p × 40 hits. At Basic dodge (20%) that is 800
            // ± 120, and at Basic crit (3%) it is 120 ± 70.
            Assert.InRange(Enumerable.Range(0, 4000).Count(_ => Dodge()), dodge * 40 - 120, dodge * 40 + 120);
            Assert.InRange(Enumerable.Range(0, 4000).Count(_ => Crit()), crit * 40 - 70, crit * 40 + 70);
            // The same Cupcake carries its level across the rows. Locked comes first and leaves it
            // at 0, and the later proficiencies take it to level 3.
            for (int i = 0; i < 300; i++) RandomUpgradeTower(towers.TowerList, towers);
            Assert.Equal(upgraded, towers.TowerList.Single().CurrentTowerLevel);
        }
    }

    /// <summary>EnemyLogic: path, table, Shield, InstaKill, pay, one kill callback.</summary>
    [Fact]
    public void EnemyWalksToTheTableOrPaysOnceWhenKilled()
    {
        using Play play = Game("PartyRoom", "Fun", Shop(5));
        EnemyManager manager = Live<EnemyManager>();
        PowerupManager powerups = Live<PowerupManager>();
        Enemy freddy = EnemyDataHolder.Instance.Enemies[0];
        EnemyLogic enemy = manager.EnemyPool.Get();
        List<bool> kills = new();
        // Re-initialises the single pooled enemy with 6 health, 7 damage, 10 points and speed 20.
        // The callback records whether each end was at the table (true) or a kill (false).
        void Walk() => enemy.Init((e, table) => kills.Add(table), Player(), powerups, SkillManager.Instance, manager,
            manager.StartingPathNodes, freddy, new EnemyStats { Health = 6, Damage = 7, PointValue = 10, Speed = 20 }, Map.PartyRoom);

        Walk();
        // The enemy is checked five times, 0.2 s apart. The output of each wait is the failure
        // message.
        for (int i = 0; i < 5; i++) Assert.True(OnPath(enemy), play.Run("wait 0.2"));
        play.Run("wait 0.5");
        // Reaching the table took 7 HP, from 100 to 93, and paid nothing.
        See(play, "money $300 | HP 93", "show");
        // Damage after reaching the table adds no second callback.
        enemy.TakeDamage(99);
        Assert.Equal(new[] { true }, kills);

        powerups.PickupPowerup(powerups.Shield.Data);
        play.Run("press Powerup.Shield");
        Walk();
        // With Shield active the enemy still reaches the table, but HP stays at 93.
        See(play, "money $300 | HP 93", "wait 1.6", "show");
        Assert.Equal(new[] { true, true }, kills);

        Walk();
        // Damage of 5 leaves the enemy at 1 health, so no callback yet. The next hit kills it, and
        // the extra hit after that adds nothing.
        enemy.TakeDamage(5, false);
        Assert.Equal(2, kills.Count);
        enemy.TakeDamage(1, false);
        enemy.TakeDamage(1, false);
        // The kill pays $20.
        See(play, "money $320 | HP 93", "wait 1.6", "show");
        Assert.Equal(new[] { true, true, false }, kills);

        powerups.PickupPowerup(powerups.DoublePoints.Data);
        powerups.PickupPowerup(powerups.InstaKill.Data);
        play.Run("press Powerup.DoublePoints", "press Powerup.InstaKill");
        Walk();
        // With InstaKill active, 1 damage kills. With DoublePoints active, the kill pays $40,
        // twice the previous reward, taking the money to $360.
        enemy.TakeDamage(1, false);
        See(play, "money $360", "show");
        Assert.Equal(4, kills.Count);
    }

    /// <summary>TowerManager: upgrade cost, level cap, refund.</summary>
    [Fact]
    public void UpgradesCostLessWithHardBargainAndReachLevelFourWithFreshPaint()
    {
        using Play play = Game("PartyRoom", "Classic", Skills(5, 5, 8, 8, 11, 11, 12));
        Player().SetMoney(1000);
        Place(play, "Cupcake", "-3 0");
        // With these skills the first upgrade costs $105 instead of $150.
        See(play, "text \"$105\"", "click", "show TowerManager.UpgradeCostText");
        play.Run("press Upgrade", "press Upgrade", "press Upgrade");
        See(play, "text \"$490\"", "show TowerManager.UpgradeCostText");
        // At level 3 the Upgrade button is not interactable with the money left, even though it
        // shows the $490 price.
        See(play, "interactable False", "show Upgrade");
        See(play, "level 3", "press CloseUpgrades", "key Tab", "show Cupcake (Clone)");

        Player().SetMoney(500);
        // With $500, two more presses reach level 4, which the Fresh Paint skill allows. $10 is
        // left, and selling returns the total to $646.
        play.Run("click", "press Upgrade", "press Upgrade");
        See(play, "level 4", "show Cupcake (Clone)");
        See(play, "UpgradeMenuMax: active", "show TowerManager.UpgradeMenuMax");
        See(play, "money $10", "show");
        See(play, "money $646", "press Sell", "show");
    }

    /// <summary>EnemyManager: 5 x N spawns and the starting rounds.</summary>
    [Fact]
    public void RoundSpawnsItsCountFromEnemiesWhoseStartingRoundHasCome()
    {
        using Play play = Game("PartyRoom", "Classic");
        // Setting round 4 makes the next round 5. God mode keeps the game running until all 25 (5
        // × 5) have spawned.
        Live<WaveManager>().SetRound(4);
        Player().SetGodMode(true);
        play.Until("round 5 (PlayingRound)");
        See(play, "text \"25\"", "show EnemyManager._enemyLeftText");
        // Only these four enemies have reached their starting round by round 5.
        Assert.Equal(new[] { "Freddy", "Bonnie", "Chica", "Foxy" },
            Build.Get<List<Enemy>>(Live<EnemyManager>(), "_spawnableEnemies").Select(e => e.name));
        play.Until(() => Spawned() == 25);
        play.Run("wait 3");
        // Every spawned enemy is either still alive or counted among the kills.
        Assert.Equal(25, Enemies().Length + GameManager.Instance.LastAmountEnemiesKilled);
    }

    /// <summary>PlayerManager: armor and second life.</summary>
    [Fact]
    public void ArmorTakesHitsFirstAndSecondLifeRevivesOnce()
    {
        using Play play = Game("PartyRoom", "Classic", Skills(1, 1, 3, 3, 5));
        PlayerManager player = Player();
        Enemy freddy = EnemyDataHolder.Instance.Enemies[0];
        // The skills give 6 points of armor.
        See(play, "value 6/6", "show PlayerManager._UIArmorBar");
        // The armor takes the first six hits. The seventh takes 10 from the 150 HP, leaving 140.
        for (int i = 0; i < 7; i++) player.TakeDamage(10, freddy);
        See(play, "HP 140 ", "show");
        // A hit of 200 is fatal, so Second Life brings the player back at 20 HP.
        player.TakeDamage(200, freddy);
        See(play, "sound: UseSecondLife", "wait 1");
        See(play, "| HP 20 ", "show");

        player.SetGodMode(true);
        // Until runs with a limit of 400 here. At round 7 the armor reads 0/6, and by round 8 it
        // is back to 6/6.
        play.Until("round 7 (PlayingRound)", 400);
        See(play, "value 0/6", "show PlayerManager._UIArmorBar");
        play.Until("round 8 (PlayingRound)");
        See(play, "value 6/6", "wait 0.5", "show PlayerManager._UIArmorBar");

        player.SetGodMode(false);
        // The armor absorbs the six 1-damage hits. The 20-damage hit then empties the 20 HP, and
        // with Second Life used up the game ends.
        for (int i = 0; i < 6; i++) player.TakeDamage(1, freddy);
        player.TakeDamage(20, freddy);
        See(play, "scene GameOver", "wait 1.5", "show");
    }
}
