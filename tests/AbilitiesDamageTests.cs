// Damage abilities (issue 15), each reached through its card in a solo game set up by the debug scene.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Host;
using Xunit;
using static AbilityTests;

public class AbilitiesDamageTests
{
    static Card Enemy(CardID id) => Div.lane.hiveLane.cards.First(c => c && c.id == id);

    /// <summary>Steps through combat (Space when it waits, the first troop when an ability asks for one) until the condition holds.</summary>
    static void Until(Func<bool> done, bool target = true, float seconds = 40)
    {
        for (float t = 0; !done(); t += 0.1f)
        {
            Assert.True(t < seconds, "timed out in " + Game.currentPhase + " " + Game.combatPhase);
            if (target && Aim()) continue;
            if (!Xenoshyft.Player.Ready && InGameUI.instance.doneButton.interactable && !GameController.targetingAbility && GameController.triggeredAbilities.Count == 0) Play.Do("key Space");
            Play.Do("wait 0.1");
        }
    }

    /// <summary>Until this enemy has been revealed at the front and its reveal resolved (the reaction step).</summary>
    static void Faced(Card enemy) => Until(() => !Div.lane.hiveLane.cards.Contains(enemy) || enemy == Div.lane.hiveLane[0] && enemy.revealed && Game.combatPhase == CombatPhase.REACTION);

    /// <summary>Answers a targeting ability with the first troop, else the first enemy, it takes.</summary>
    static bool Aim()
    {
        Ability aim = GameController.targetingAbility;
        Card target = aim ? Div.lane.nortecSlots.SelectMany(s => s.cards).Concat(Div.lane.hiveLane.cards).FirstOrDefault(c => c && aim.CanTarget(c)) : null;
        if (target) Play.Do("click " + PathOf(target), "wait 0.5");
        return target;
    }

    static void Click(Card c) => Play.Do("click " + PathOf(c), "wait 0.5");
    /// <summary>Drops an instant on the table and aims it at a card.</summary>
    static void Throw(Card item, Card at)
    {
        Until(() => Game.combatPhase == CombatPhase.REACTION);   // a card revealed by damage is resolved first
        Play.Do("drag " + PathOf(item) + " " + Table, "wait 0.2");
        Click(at);
    }
    /// <summary>A division ability from the zoomed division icon, aimed at a card.</summary>
    static void DivisionAbility(int i, Card at)
    {
        Play.Do("click " + UI + "ActiveDivisionPanel/ActiveDivisionIcon", "wait 0.5");
        Play.Do("click " + ObjectPath.Of(Div.view.transform.Find("Abilities/Ability" + i).gameObject), "wait 0.2");
        Click(at);
    }
    /// <summary>USE ABILITY of a card in play (zoomed), aimed at a card when one is given.</summary>
    static void Use(Card c, Card at = null) { DoubleClick(c); Play.Do("click " + UI + "ActionButton", "wait 0.3"); if (at) Click(at); }
    /// <summary>Until a triggered ability of this type asks for its target.</summary>
    static void Aiming<T>() => Until(() => GameController.targetingAbility is T, false);

    /// <summary>Starts combat after deploying; the hive's cards dealt.</summary>
    static void Fight(int enemies) { Done(); Until(() => Div.lane.hiveLane.Count == enemies); }

    [Fact]
    public void RevealsOfTheHiveHitTheBaseAndTheFrontTroops()
    {
        StartGame("WEAPONS RESEARCH", 2, 1, new CardID[0], new[] { CardID.SMOKER, CardID.DEATHRIPPER, CardID.CORPSE_HOUND, CardID.MIND_TWISTER });
        List<Card> bought = BuyAndDeploy(CardID.HUNTER_KILLER, CardID.RANGER, CardID.MKII_SPARK_JUMPER_ASSAULT_RIFLE);
        Card hunter = bought[0], ranger = bought[1];
        Deploy(hunter, 0); Deploy(ranger, 1); Deploy(bought[2], 1);
        Fight(4);
        Card smoker = Enemy(CardID.SMOKER), ripper = Enemy(CardID.DEATHRIPPER), hound = Enemy(CardID.CORPSE_HOUND), twister = Enemy(CardID.MIND_TWISTER);
        int hp = Game.baseHP;
        Faced(smoker);
        Assert.Equal(hp - 1, Game.baseHP);              // Smoker, BaseDamageAbility: reveal, the base takes 1
        Click(smoker);
        DivisionAbility(1, smoker);
        Assert.Equal(1, smoker.damage);                 // Weapons Research, DamagePerCardInPlay: 1 damage for the one weapon in play
        Faced(ripper);
        Assert.Equal(hp - 4, Game.baseHP);              // Deathripper, DeathripperChargerAbility: the base takes 3, it is discarded
        Assert.DoesNotContain(ripper, Div.lane.hiveLane.cards);
        int hurt = hunter.damage;
        Faced(hound);
        Assert.Equal(hurt + 1, hunter.damage);          // Corpse Hound, TriggeredDamageAbility: reveal, 1 damage to the first troop
        Faced(twister);
        Assert.Equal(2, ranger.damage);                 // Mind Twister, FriendlyFireAbility: the first troop strikes the one behind it
        NoFaults();
    }

    [Fact]
    public void InstantsAndDivisionAbilitiesHitTheEnemiesOfALane()
    {
        StartGame("DEMOLITION SQUAD", 2, 1, new[] { CardID.DEMOLITION_CHARGE, CardID.PULSAR_BOMB, CardID.FRAG_GRENADE, CardID.CONCUSSION_ROUND, CardID.INFERNO_GRENADE },
            new[] { CardID.MIRE_QUEEN, CardID.SWAMP_BEHEMOTH, CardID.SLIME_TITAN, CardID.BOMBER }, ExpansionID.DREADMIRE);
        List<Card> items = BuyAndDeploy(CardID.DEMOLITION_CHARGE, CardID.PULSAR_BOMB, CardID.FRAG_GRENADE, CardID.CONCUSSION_ROUND, CardID.INFERNO_GRENADE, CardID.MARSH_SCOUT);
        Card scout = items[5];
        Deploy(scout, 0);
        Fight(4);
        Card queen = Enemy(CardID.MIRE_QUEEN), behemoth = Enemy(CardID.SWAMP_BEHEMOTH), titan = Enemy(CardID.SLIME_TITAN), bomber = Enemy(CardID.BOMBER);
        Faced(queen);
        Click(queen);
        Throw(items[1], titan);
        Assert.Equal(4, queen.damage);                  // Pulsar Bomb, PulsarBombAbility: 4 damage to the first living enemy of the lane
        Throw(items[2], behemoth);
        Assert.Equal(3, behemoth.damage);               // Frag Grenade, DirectDamage: 3 damage to an enemy
        Throw(items[3], behemoth);
        Assert.Equal((5, behemoth), (behemoth.damage, Div.lane.hiveLane.cards.Last()));   // Concussion Round, ShiftDamageAbility: 2 and to the back
        Throw(items[4], queen);
        Assert.Equal(6, queen.damage);                  // Inferno Grenade, InfernoGrenadeAbility: 2 now
        int hp = Game.baseHP;
        Throw(items[0], queen);
        Assert.Equal(new[] { 9, 2, 1 }, new[] { queen, titan, bomber }.Select(c => c.damage));   // Demolition Charge, DiminishingDamageLane: 3, 2, 1
        Assert.Equal(hp - 2, Game.baseHP);              // Bomber, BomberAbility: damage from an ability, the base takes 2
        DivisionAbility(0, queen);
        Assert.Equal((10, 3), (queen.damage, titan.damage));   // Demolition Squad, DamageLane: 1 to every enemy of the lane
        DivisionAbility(1, titan);
        Assert.Equal((6, 1), (titan.damage, scout.damage));    // Demolition Squad, DamageFirstTroopAndEnemy: 3 to the enemy, 1 to the first troop
        Until(() => Game.combatPhase == CombatPhase.ADVANCEMENT);
        Assert.Equal(10 + 2 + 1, queen.damage);         // Inferno Grenade: the Queen attacked, 1 more (and the Scout's 2)
        NoFaults();
    }

    [Fact]
    public void ARevealedAmbushMantisHitsTheFirstTroopWhenItAdvances()
    {
        StartGame("RECON COMMAND", 4, 1, new[] { CardID.CONCUSSION_ROUND }, new[] { CardID.GATHERER, CardID.AMBUSH_MANTIS, CardID.GATHERER });
        List<Card> bought = BuyAndDeploy(CardID.HUNTER_KILLER, CardID.CONCUSSION_ROUND);
        Card hunter = bought[0];
        Deploy(hunter, 0);
        Fight(3);
        Faced(Div.lane.hiveLane[0]);
        Click(Div.lane.hiveLane[0]);
        Throw(bought[1], Enemy(CardID.AMBUSH_MANTIS));   // revealed behind the first enemy, and pushed to the back
        Until(() => Game.combatPhase == CombatPhase.ADVANCEMENT);
        Play.Do("wait 0.5");
        Assert.Equal(1 + 2, hunter.damage);             // Ambush Mantis, AmbushMantisAbility: the Gatherer's 1, then 2 as the Mantis advances
        NoFaults();
    }

    [Fact]
    public void EnemiesHitTheBaseWhenTroopsDieAndAKillHitsTheNextTroop()
    {
        StartGame("SCOUT CORPS", 1, 1, new[] { CardID.MILITIA, CardID.RANGER }, new[] { CardID.BLIGHT_RAT, CardID.DEATHSPUR, CardID.GATHERER }, ExpansionID.DREADMIRE);
        List<Card> troops = BuyAndDeploy(CardID.MILITIA, CardID.MILITIA, CardID.MILITIA, CardID.RANGER);
        for (int i = 0; i < 4; i++) Deploy(troops[i], i);
        Fight(3);
        Card rat = Enemy(CardID.BLIGHT_RAT), spur = Enemy(CardID.DEATHSPUR), gatherer = Enemy(CardID.GATHERER);
        Faced(rat);
        int hp = Game.baseHP;
        Until(() => Game.combatPhase == CombatPhase.REACTION && troops[0].IsInTrash);
        Assert.Equal(hp - 1, Game.baseHP);              // Blight Rat, BlightRatAbility: a troop died while it is revealed, the base takes 1
        Click(rat);
        DivisionAbility(0, rat);
        Assert.True(rat.IsDead);                        // Scout Corps, PreventOrDealDamageAbility: 2 damage to the Rat (1 of 2 HP left)
        Faced(spur);
        Until(() => !Div.lane.hiveLane.cards.Contains(spur));
        Assert.Equal(hp - 3, Game.baseHP);              // Deathspur, DeathspurAbility: it fought and survived, the base takes 2 and it leaves
        Faced(gatherer);
        Until(() => !Div.lane.hiveLane.cards.Contains(gatherer));
        Assert.Equal(1, troops[3].damage);              // Gatherer, DamageNextAbility: it killed a Militia, the Ranger behind takes its power
        NoFaults();
    }

    [Fact]
    public void EquipmentHitsEnemiesFromTheWearersFights()
    {
        StartGame("PSYCHOGENICS LAB", 2, 1, new[] { CardID.TELEKINESIS, CardID.MIND_BLAST, CardID.PANDORA, CardID.SPARK_TORRENT, CardID.VINDICATOR },
            new[] { CardID.TWILIGHT_STALKER, CardID.SCRAPPER, CardID.MIRE_QUEEN, CardID.SWAMP_BEHEMOTH }, ExpansionID.PSYCHOGENICS);
        List<Card> c = BuyAndDeploy(CardID.TELEKINESIS, CardID.MIND_BLAST, CardID.PANDORA, CardID.SPARK_TORRENT, CardID.VINDICATOR, CardID.HUNTER_KILLER, CardID.RANGER, CardID.RANGER, CardID.RANGER);
        Card hunter = c[5], rangerB = c[6], ranger = c[7], front = c[8];
        Deploy(front, 0); Deploy(hunter, 1); Deploy(rangerB, 2); Deploy(ranger, 3);
        Deploy(c[4], 1); Deploy(c[2], 1); Deploy(c[3], 3); Deploy(c[1], 3);
        Fight(4);
        Card stalker = Enemy(CardID.TWILIGHT_STALKER), scrapper = Enemy(CardID.SCRAPPER), queen = Enemy(CardID.MIRE_QUEEN), behemoth = Enemy(CardID.SWAMP_BEHEMOTH);
        Faced(stalker);
        Assert.True(front.IsInTrash);                   // Twilight Stalker, TwilightStalkerAbility: reveal, 2 damage to the first troop (a Ranger, 2 HP)
        Click(stalker);
        Play.Do("drag " + PathOf(c[0]) + " " + Table, "wait 0.2"); Click(rangerB); Click(ranger);
        Click(behemoth);
        Assert.Equal(2, behemoth.damage);               // Psychogenics Lab, OnTraitPlayedDamage: a Psychogenic instant (Telekinesis) played, 2 damage to an enemy
        Aiming<PandoraDmgTrigger>(); Click(queen);
        Assert.Equal(2, queen.damage);                  // Pandora, PandoraDmgTrigger: its wearer (the Hunter Killer) advanced, 2 damage to an enemy
        Aiming<VindicatorAbility>(); Click(behemoth);
        Assert.Equal(2 + 4, behemoth.damage);           // Vindicator, VindicatorAbility: its wearer took damage, half its 7 HP (rounded up) to an enemy
        Faced(scrapper);
        int hurt = hunter.damage;
        Until(() => !Div.lane.hiveLane.cards.Contains(scrapper));
        Assert.Equal(hurt + 2 + 2, hunter.damage);      // Scrapper, PerItemAttackBonus: 2, and 1 more for each of the Hunter Killer's two items
        Until(() => Game.combatPhase == CombatPhase.REACTION && hunter.IsInTrash);
        int q = queen.damage;
        Click(queen);
        Use(c[1], queen);
        Play.Do("click " + UI + "OptionalPanel/Ok", "wait 0.5");
        Assert.Equal((1, q + 1), (ranger.damage, queen.damage));   // Mind Blast, MindBlastAbility: 1 chosen, its wearer and the enemy take 1
        Use(c[3]);
        Until(() => Game.combatPhase == CombatPhase.ADVANCEMENT);
        Assert.Equal(6 + 6, behemoth.damage);           // Spark Torrent, SparkTorrentAbility: the wearer's attack hits the last enemy too
        Assert.True(c[3].isBurned);
        NoFaults();
    }

    [Fact]
    public void WeaponsAndGraftsAddToTheAttacksOfTheirTroops()
    {
        StartGame("GRAFTING CLINIC", 2, 1, new[] { CardID.CERBERUS, CardID.CHARON, CardID.MKIII_SPARK_JUMPER_ASSAULT_RIFLE, CardID.HEAT_LANCE },
            new[] { CardID.MIRE_QUEEN, CardID.DEATH_SHRIEKER, CardID.SPITTER, CardID.FEN_WRAITH }, ExpansionID.GRAFTING);
        List<Card> c = BuyAndDeploy(CardID.CERBERUS, CardID.CHARON, CardID.MKIII_SPARK_JUMPER_ASSAULT_RIFLE, CardID.HEAT_LANCE, CardID.RANGER, CardID.HUNTER_KILLER, CardID.RANGER, CardID.RANGER);
        Card rangerA = c[4], hunter = c[5], rangerB = c[6], rangerC = c[7];
        Deploy(rangerA, 0); Deploy(hunter, 1); Deploy(rangerB, 2); Deploy(rangerC, 3);
        Deploy(c[0], 0); Deploy(c[1], 1); Deploy(c[3], 2); Deploy(c[2], 3);
        DivisionAbility(1, rangerA);                    // the graft, in the deploy phase
        Fight(4);
        Card queen = Enemy(CardID.MIRE_QUEEN), shrieker = Enemy(CardID.DEATH_SHRIEKER), wraith = Enemy(CardID.FEN_WRAITH);
        Faced(queen);
        Until(() => queen.damage > 0);
        Assert.Equal(1, queen.damage);                  // Cerberus, CerberusDmgTrigger: its wearer's fight begins, 1 damage to the enemy it faces
        Until(() => Game.combatPhase == CombatPhase.REACTION && rangerA.IsInTrash);
        Assert.Equal(1 + 3 + 2, queen.damage);          // Grafting Clinic's graft, BonusDamageAbility: the Ranger's 3 and 2 more
        Click(queen);
        Use(c[2], hunter);
        Faced(shrieker);
        Assert.DoesNotContain(queen, Div.lane.hiveLane.cards);   // MkIII rifle, IncreaseDmgAbility: the Hunter Killer's 7 + 2 finish the Queen (6 + 7 would not)
        Assert.Equal(2, shrieker.damage);               // Charon, CharonDmgTrigger: the Hunter Killer's attack had damage to spare, 2 to the next enemy
        Click(shrieker);
        Use(c[3], wraith);
        Assert.Equal(3, wraith.damage);                 // Heat Lance, HeatLanceAbility: 3 damage to an enemy of its lane, and the lance is discarded
        Assert.False(c[3].container is LaneSlot);
        Assert.Equal(2, rangerB.damage);                // Death Shrieker, DeathShriekerAbility: the wearer of an item that used its ability takes 2
        NoFaults();
    }

    [Fact]
    public void EnemiesBurnTroopsAndTheirItems()
    {
        StartGame("RECON COMMAND", 2, 1, new[] { CardID.PANDORA, CardID.NANO_SURGE, CardID.CHARON, CardID.CERBERUS, CardID.MKII_SPARK_JUMPER_ASSAULT_RIFLE },
            new[] { CardID.SHOCKER, CardID.ACID_LASHER, CardID.BILE_SLUG, CardID.ROT_CRAWLER });
        List<Card> c = BuyAndDeploy(CardID.PANDORA, CardID.NANO_SURGE, CardID.MKII_SPARK_JUMPER_ASSAULT_RIFLE, CardID.CERBERUS, CardID.CHARON,
            CardID.HUNTER_KILLER, CardID.RANGER, CardID.RANGER);
        Card hunter = c[5], rangerA = c[6], rangerB = c[7];
        Deploy(hunter, 0); Deploy(rangerA, 1); Deploy(rangerB, 2);
        Deploy(c[0], 0); Deploy(c[2], 0); Deploy(c[3], 1); Deploy(c[4], 2);
        Fight(4);
        Card shocker = Enemy(CardID.SHOCKER), lasher = Enemy(CardID.ACID_LASHER), slug = Enemy(CardID.BILE_SLUG), rot = Enemy(CardID.ROT_CRAWLER);
        Faced(shocker);
        Assert.Equal((true, true, 2), (c[0].isBurned, c[2].isBurned, hunter.damage));   // Shocker, ShockerAbility: the first troop's two items burn, 1 damage for each
        Click(shocker);
        Throw(c[1], hunter);
        Aiming<DmgOnTrigger>(); Click(rot);
        Assert.Equal(2, rot.damage);                    // Nano Surge, DmgOnTrigger: the Hunter Killer killed an enemy, 2 damage to an enemy
        Aiming<AcidLasherAbility>();
        Click(c[3]); Click(c[4]);
        Assert.Equal((true, true, 0), (c[3].IsInTrash, c[4].IsInTrash, rangerA.damage + rangerB.damage));   // Acid Lasher, AcidLasherAbility: an item of each equipped troop discarded
        Until(() => !Div.lane.hiveLane.cards.Contains(lasher), false);
        Aiming<DmgOnTrigger>(); Click(rot);
        Faced(slug);
        Click(slug);
        Use(hunter);
        Assert.Equal((2, slug), (slug.damage, Div.lane.hiveLane.cards.Last()));   // Hunter Killer, ShockwaveAbility: 2 damage to the first enemy, pushed to the back
        int hp = Game.baseHP;
        Faced(rot);
        Until(() => !Div.lane.hiveLane.cards.Contains(rot));
        Assert.Equal((true, hp - 1), (hunter.isBurned, Game.baseHP));   // Rot Crawler, BurnAndDamageBase: the troop it killed is burned, the base takes 1
        Until(() => !Div.lane.hiveLane.cards.Contains(slug));
        Assert.Equal((true, hp - 2), (rangerA.isBurned, Game.baseHP));  // Bile Slug, BileSlugAbility: the troop it damaged is burned, the base takes 1
        NoFaults();
    }

    [Fact]
    public void EnemiesStrikeTheTroopsBehindTheFirst()
    {
        StartGame("RECON COMMAND", 1, 1, new CardID[0], new[] { CardID.MIND_REAVER_WORM, CardID.FEN_WRAITH, CardID.SPITTER });
        List<Card> c = BuyAndDeploy(CardID.HUNTER_KILLER, CardID.RANGER, CardID.RANGER, CardID.RANGER);
        for (int i = 0; i < 4; i++) Deploy(c[i], i);
        Fight(3);
        Card worm = Enemy(CardID.MIND_REAVER_WORM), wraith = Enemy(CardID.FEN_WRAITH), spitter = Enemy(CardID.SPITTER);
        Faced(worm);
        Faced(wraith);
        Assert.Equal((3, true, 0), (c[0].damage, c[1].IsInTrash, c[2].damage));   // Mind Reaver Worm, MindReaverWormAbility: the Hunter Killer struck the Ranger behind it
        Faced(spitter);
        Assert.True(c[2].IsInTrash);                    // Fen Wraith, CleaveAbility: its attack also hit the next troop for 2
        int hp = Game.baseHP;
        Until(() => !Div.lane.hiveLane.cards.Contains(spitter));
        Assert.Equal((1, hp - 1), (c[3].damage, Game.baseHP));   // Spitter, TriggerBaseDmg: it damaged a troop, the base takes 1
        NoFaults();
    }
}
