// Movement and card abilities: enemies and items that move troops between slots, divisions and items that draw, buy,
// discount, recover or swap cards, reached through their cards in real solo games from the debug scene.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Host;
using Xunit;
using static AbilityTests;

public class AbilitiesMovementCardsTests
{
    static void Fight(Func<bool> until) => SoloGameTests.Fight(until, 60);
    static bool Revealed(CardID id) => AbilitiesSpawnWeatherTests.Revealed(id);
    static void Click(Card c) => Play.Do("click " + PathOf(c), "wait 0.5");
    static void UseDivisionAbility(int i)
    {
        Play.Do("click " + UI + "ActiveDivisionPanel/ActiveDivisionIcon", "wait 0.5");
        Play.Do("click " + ObjectPath.Of(Div.view.transform.Find("Abilities/Ability" + i).gameObject), "wait 0.2");
    }

    /// <summary>AbilityTests.Open with cards put in the discard pile; it
    /// also stops at an ability that asks for a target before the first Acquire phase.</summary>
    static void Begin(string division, int round, CardID[] items, CardID[] enemies, CardID[] trashed, params ExpansionID[] expansions)
    {
        AbilityTests.Open(division, round, 1, items, enemies, trashed, Weather.NONE, expansions);
        for (int i = 0; i < 40 && !GameController.targetingAbility && !(Game.currentPhase == GamePhase.ACQUIRE && InGameUI.instance && InGameUI.instance.canvas.enabled); i++) Play.Do("wait 0.5");
        Play.Do("wait 1");
    }

    [Fact]
    public void EnemiesTroopsItemsAndTheDivisionMoveCardsAboutTheLane()
    {
        StartGame("RECON COMMAND", 4, 1, new[] { CardID.DEFENDER, CardID.TELEKINESIS, CardID.DROP_POD, CardID.MARSH_SCOUT, CardID.PULSAR_SCANNER },
            new[] { CardID.LURKER, CardID.PANIC_SPIDER, CardID.BRAIN_MANTIS, CardID.TWISTER });
        var b = BuyAndDeploy(CardID.MARSH_SCOUT, CardID.RANGER, CardID.DEFENDER, CardID.DROP_POD, CardID.TELEKINESIS, CardID.PULSAR_SCANNER);
        Card scout = b[0], ranger = b[1], defender = b[2], pod = b[3], pulsar = b[5];
        // Marsh Scout (ChangeCard), deployed, turns into its Sniper (3 power).
        Deploy(scout, 0);
        Card sniper = Div.lane.nortecSlots[0][0];
        Assert.True(sniper == scout.alternateCard && sniper.power == 3);
        Deploy(ranger, 1); Deploy(defender, 2);
        // Drop Pod (BurnBuyAndDeploy) in slot 3 asks for a dashboard troop costing 3 or less: a Ranger lands there, the pod burns.
        Deploy(pod, 3);
        Card dropped = Game.troopDecks.First(k => k.TopCard && k.TopCard.id == CardID.RANGER).TopCard;
        Click(dropped);
        Assert.True(Div.lane.nortecSlots[3][0] == dropped && pod.isBurned);
        // Telekinesis (SlotSwitcher): the Sniper and the Defender swap slots.
        LightningEffect warp = Resources.Load<LightningEffect>("Cards/Effects/Lightning");
        warp.Oscillate = true;   // its warp beam set to jitter: Points per 10 units along its full length
        Play.Do("drag " + PathOf(b[4]) + " " + Table, "wait 0.2");
        Click(sniper); Click(defender);
        Assert.Equal(new[] { defender, ranger, sniper }, Div.lane.nortecSlots.Take(3).Select(s => s[0]));
        Vector3[] beam = UnityEngine.Object.FindObjectOfType<LightningEffect>().GetComponent<LineRenderer>().m_Positions;
        Assert.Equal(((int)(warp.MaxBeamLength / 10 * warp.Points), warp.MaxBeamLength), (beam.Length, beam.Last().z));
        // Recon Command's second ability (AdvanceTroopAbility): the Ranger moves to the front with +1 power.
        UseDivisionAbility(1);
        Click(ranger);
        Assert.Equal((ranger, defender, 3), (Div.lane.nortecSlots[0][0], Div.lane.nortecSlots[1][0], ranger.power));
        // Its first ability (CardDrawAbility) targets the division: it draws a card.
        int hand = Div.hand.Count;
        UseDivisionAbility(0);
        Click(Div);
        Assert.Equal(hand + 1, Div.hand.Count);
        Done();
        // Lurker (ShiftAbility) slinks to the back of its lane on its reveal.
        Fight(() => Game.combatPhase == CombatPhase.REACTION && !Xenoshyft.Player.Ready && Div.lane.hiveLane.cards.Last().id == CardID.LURKER);
        Assert.Equal(new[] { CardID.PANIC_SPIDER, CardID.BRAIN_MANTIS, CardID.LURKER }, Div.lane.hiveLane.cards.Select(c => c.id));
        // Pulsar Scanner (PulsarEnemyReplace) looks at the face-down Brain Mantis and replaces it with the top of its wave's deck.
        Card mantis = Div.lane.hiveLane[1];
        Click(Div.lane.hiveLane[2]);   // ends the combat view
        Play.Do("drag " + PathOf(pulsar) + " " + Table, "wait 0.2");
        Click(mantis);
        Play.Do("click " + ObjectPath.Of(InGameUI.instance.optionalPanel) + "/Answer1", "wait 0.5");   // REPLACE
        Assert.Equal(new[] { CardID.PANIC_SPIDER, CardID.TWISTER, CardID.LURKER }, Div.lane.hiveLane.cards.Select(c => c.id));
        // Panic Spider (PanicSpiderAbility): the first troop (the Ranger) flees to the back and takes 1 damage.
        Fight(() => Revealed(CardID.PANIC_SPIDER));
        Assert.Equal((Div.lane.nortecSlots[3], 1), (ranger.container, ranger.damage));
        // Twister (ReverseLaneAbility): the troops of the lane are reversed, the front troop goes to the back slot.
        Fight(() => Div.lane.hiveLane[0].id == CardID.TWISTER);
        Card front = Div.lane.NextTroop();
        Fight(() => Revealed(CardID.TWISTER));
        Assert.Same(Div.lane.nortecSlots[3], front.container);
        NoFaults();
    }

    [Fact]
    public void RevealsTakeFromTheDiscardPileAndTroopsComeAndGoFromTheHand()
    {
        Begin("RECON COMMAND", 4, new[] { CardID.HYPERION, CardID.ARACHNE }, new[] { CardID.MARSH_KRAKEN, CardID.SCYTHE_BEETLE, CardID.BRAIN_MANTIS },
            new[] { CardID.RANGER, CardID.DEFENDER });
        var b = BuyAndDeploy(CardID.HYPERION, CardID.PARATROOPER, CardID.ARACHNE, CardID.RANGER, CardID.RANGER);
        Card hyperion = b[0], para = b[1], arachne = b[2], ranger = b[3], ranger2 = b[4], defender = Div.deck.trash[1];
        Deploy(ranger, 0); Deploy(ranger2, 1); Deploy(hyperion, 2); Deploy(para, 3);
        // The Paratrooper's USE ABILITY (ReturnToHand): back to the hand.
        Play.Do("wait 1"); DoubleClick(para);
        Play.Do("click " + UI + "ActionButton", "wait 0.5");
        Assert.Same(Div.hand, para.container);
        Done();
        // Marsh Kraken (MarshKrakenShiftAbility, no monsoon) shifts to the back of its lane on its reveal.
        Fight(() => Game.combatPhase == CombatPhase.REACTION && !Xenoshyft.Player.Ready && Div.lane.hiveLane.cards.Last().id == CardID.MARSH_KRAKEN);
        Assert.Equal(new[] { CardID.SCYTHE_BEETLE, CardID.BRAIN_MANTIS, CardID.MARSH_KRAKEN }, Div.lane.hiveLane.cards.Select(c => c.id));
        // Scythe Beetle (ScytheBeetleAbility) burns the last troop of the discard pile (the Defender, cost 3): the first
        // troop (the Ranger) takes 3 and dies.
        Fight(() => Revealed(CardID.SCYTHE_BEETLE));
        Assert.Equal((true, false, 0), (defender.isBurned, ranger.IsAlive, hyperion.damage));
        // Hyperion's USE ABILITY (HyperionAbility) marks the Scythe Beetle: the next time it takes damage (from the second
        // Ranger) it is hit once more.
        Card scythe = Div.lane.hiveLane[0];
        int hits = 0;
        scythe.OnTakeDamage += ctx => { hits++; return false; };
        Click(scythe);   // ends the combat view
        DoubleClick(hyperion);
        Play.Do("click " + UI + "ActionButton", "wait 0.2");
        Click(scythe);
        // The Paratrooper played in combat (ParatrooperAbility) takes the Arachne from the hand.
        Deploy(para, 3);
        Click(arachne);
        Play.Do("key Space", "wait 0.5");
        Assert.Same(para, ((ItemCard)arachne).equipee);
        // Brain Mantis (BrainMantisAbility): the last troop of the discard pile (the second Ranger) joins the front of the Hive
        // with +1 power, and the Mantis is discarded.
        Fight(() => Div.lane.hiveLane[0].id == CardID.BRAIN_MANTIS);
        Assert.Equal(2, hits);
        Card mantis = Div.lane.hiveLane[0];
        Fight(() => Div.lane.hiveLane[0] == ranger2);
        Assert.Equal((3, false), (ranger2.power, Div.lane.hiveLane.cards.Contains(mantis)));
        NoFaults();
    }

    [Fact]
    public void DashboardCardsGetCheaperAndWingsSwapATroopInFromTheHand()
    {
        StartGame("ENGINEERING CORPS", 1, 1, new[] { CardID.DROP_POD, CardID.REQUISITION_ORDER, CardID.HARPY_BIO_MECH_WINGS, CardID.ARACHNE }, new CardID[0]);
        Card Top(CardID id) => Game.itemDecks.Concat(Game.troopDecks).First(k => k.TopCard && k.TopCard.id == id).TopCard;
        Card pod = Top(CardID.DROP_POD), ranger = Top(CardID.RANGER), para = Top(CardID.PARATROOPER), order = Top(CardID.REQUISITION_ORDER);
        // Engineering Corps' first ability (TraitCostReduction): the Drop Pod, a Technology card, costs 1 less.
        UseDivisionAbility(0);
        Click(pod);
        // Its second (CostReductionAbility): the Ranger costs 1 less.
        UseDivisionAbility(1);
        Click(ranger);
        Assert.Equal((1, 1), (pod.cost, ranger.cost));
        // The Requisition Order's USE ABILITY (BurnReductionAbility): the Paratrooper costs 2 less and the order burns.
        Play.Do("drag " + PathOf(order) + " " + Hand, "wait 1");
        DoubleClick(order);
        Play.Do("click " + UI + "ActionButton", "wait 0.2");
        Click(para);
        Assert.Equal((1, true), (para.cost, order.isBurned));
        var b = BuyAndDeploy(CardID.RANGER, CardID.HARPY_BIO_MECH_WINGS, CardID.ARACHNE);
        Deploy(b[0], 0);
        Done();
        // The Harpy Wings (HarpyWingsAbility), an instant played in combat onto an empty slot, swap a Militia in from the hand
        // with the Arachne; the resources left in the hand are checked as targets with both chosen.
        Fight(() => Game.combatPhase == CombatPhase.REACTION && !Xenoshyft.Player.Ready);
        Click(Div.lane.hiveLane[0]);   // ends the combat view
        Play.Do("drag " + PathOf(b[1]) + " " + Slot(1), "wait 0.3");
        Card militia = InHand(CardID.MILITIA);
        Click(militia);
        Click(b[2]);
        Assert.Contains(Div.hand.cards, c => c.type == CardType.RESOURCE);
        Play.Do("key Space", "wait 0.5");
        Assert.Equal(new[] { militia, b[2], b[1] }, Div.lane.nortecSlots[1].cards);
        Assert.Same(militia, ((ItemCard)b[2]).equipee);
        NoFaults();
    }

    [Fact]
    public void EliteCommandShufflesAnItemInAndItsHeroesBuffAndStrike()
    {
        Begin("ELITE COMMAND", 1, new[] { CardID.AJAX, CardID.ICARUS, CardID.ARACHNE, CardID.DROP_POD }, new[] { CardID.DEVOURER, CardID.GATHERER, CardID.GATHERER },
            new CardID[0], ExpansionID.NORTEC_ELITE);
        // Elite Command's round trigger (CommandAcquireAbility) asks for a dashboard item costing 3 or less: the Drop Pod
        // goes into its deck, and the round goes on to the Acquire phase.
        Card pod = Game.itemDecks.First(k => k.TopCard && k.TopCard.id == CardID.DROP_POD).TopCard;
        Assert.IsType<CommandAcquireAbility>(GameController.targetingAbility);
        Click(pod);
        Play.Do("wait 1");
        Assert.Equal((Div.deck, GamePhase.ACQUIRE), (pod.container, Game.currentPhase));
        var b = BuyAndDeploy(CardID.AJAX, CardID.ICARUS, CardID.ARACHNE, CardID.RANGER);
        Card ajax = b[0], icarus = b[1], arachne = b[2], ranger = b[3];
        Deploy(ajax, 0); Deploy(ranger, 1);
        Done();
        // Icarus played in combat (IcarusAbility) takes the Arachne from the hand, then deals its power (3) to the Devourer.
        Fight(() => Game.combatPhase == CombatPhase.REACTION && !Xenoshyft.Player.Ready);
        Card devourer = Div.lane.hiveLane[0];
        Click(devourer);   // ends the combat view
        Deploy(icarus, 2);
        Click(arachne);
        Play.Do("key Space", "wait 0.5");
        Click(devourer);
        Assert.Equal((icarus, 3), (((ItemCard)arachne).equipee, devourer.damage));
        // Ajax attacking (AjaxAbility): the troops of his lane get +1/+1.
        Fight(() => ajax.combatsThisRound > 0);
        Assert.Equal((3, 3), (ranger.power, ranger.hp));
        NoFaults();
    }

    /// <summary>Picks a card of the discard pile for the targeting ability: a click on the pile opens it, then the card is
    /// selected and confirmed.</summary>
    static void PickFromTrash(Card c)
    {
        Play.Do("click " + PathOf(Div.deck.trash.First(t => t.view.interactable)), "wait 0.5");
        for (int i = 0; i < 2 && GameController.targetingAbility; i++) Click(c);
    }

    [Fact]
    public void TheArmoryBuysForLessAndTakesBackTheItemOfAFallenTroop()
    {
        Begin("ARMORY", 1, new[] { CardID.ARACHNE }, new[] { CardID.DEVOURER, CardID.DEVOURER, CardID.DEVOURER }, new CardID[0], ExpansionID.DREADMIRE);
        foreach (Card r in Div.hand.cards.Where(c => c.type == CardType.RESOURCE).ToList()) Play.Do("drag " + PathOf(r) + " " + Table, "wait 0.2");
        // The Armory's first ability (DiscountedPurchaseAbility) buys the Arachne (armor) for 1 less: it joins the hand, its
        // cost lowered by 1 for the round.
        Card arachne = Game.itemDecks.First(k => k.TopCard && k.TopCard.id == CardID.ARACHNE).TopCard;
        int cost = arachne.cost;
        UseDivisionAbility(0);
        Click(arachne);
        Assert.Equal((Div.hand, cost - 1), (arachne.container, arachne.cost));
        Card arachne2 = Game.itemDecks.First(k => k.TopCard && k.TopCard.id == CardID.ARACHNE).TopCard;
        Play.Do("drag " + PathOf(arachne2) + " " + Hand, "wait 0.3");
        Done();
        Card militia = InHand(CardID.SWAMP_MILITIA), militia2 = Div.hand.cards.Last(c => c.id == CardID.SWAMP_MILITIA);
        Deploy(militia, 0); Deploy(arachne, 0); Deploy(militia2, 1); Deploy(arachne2, 1);
        Done();
        // Its trigger (ReturnToHandOnTrigger): the Swamp Militia killed, its Arachne is chosen from the discard pile and,
        // answered RETURN, goes back to the hand.
        Fight(() => GameController.targetingAbility is ReturnToHandOnTrigger);
        PickFromTrash(arachne);
        Play.Do("click " + ObjectPath.Of(InGameUI.instance.optionalPanel) + "/Answer1", "wait 0.5");
        Assert.Equal((true, Div.hand), (militia.IsInTrash, arachne.container));
        // The second Swamp Militia killed, its Arachne chosen and answered NO: it stays in the discard pile, and the
        // trigger still resolves (its second use).
        Fight(() => GameController.targetingAbility is ReturnToHandOnTrigger);
        PickFromTrash(arachne2);
        Play.Do("click " + ObjectPath.Of(InGameUI.instance.optionalPanel) + "/Answer0", "wait 0.5");
        Assert.Equal((true, true, 2), (militia2.IsInTrash, arachne2.IsInTrash, Div.triggeredAbilities.OfType<ReturnToHandOnTrigger>().Single().usesThisGame));
        NoFaults();
    }

    [Fact]
    public void TheScoutCorpsGainsXenosathemAndRecoversEquipment()
    {
        Begin("SCOUT CORPS", 1, new CardID[0], new[] { CardID.DEVOURER, CardID.DEVOURER, CardID.DEVOURER }, new[] { CardID.ARACHNE }, ExpansionID.DREADMIRE);
        // The Scout Corps' trigger (GainXenosathemAbility): 1 Xenosathem as the Acquire phase starts.
        Assert.Equal(1, Div.Xenosathem);
        Done();
        Deploy(Div.hand.cards.First(c => c.type == CardType.TROOP), 0);
        Done();
        // Its second ability (RecoverAbility), in combat: the Arachne comes back from the discard pile to the hand, and its
        // one-shot trigger (RecoverAndDeployAbility) equips it at once onto the troop chosen.
        Fight(() => Game.combatPhase == CombatPhase.REACTION && !Xenoshyft.Player.Ready);
        Click(Div.lane.hiveLane[0]);   // ends the combat view
        Card arachne = Div.deck.trash[0];
        UseDivisionAbility(1);
        PickFromTrash(arachne);
        Assert.Equal((Div.hand, typeof(RecoverAndDeployAbility)), (arachne.container, GameController.targetingAbility?.GetType()));
        Card troop = Div.lane.NextTroop();
        SoloGameTests.Target();
        Assert.Same(troop, ((ItemCard)arachne).equipee);
        Assert.DoesNotContain(arachne.triggeredAbilities, a => a is RecoverAndDeployAbility);   // the one-shot trigger is gone
        NoFaults();
    }

}
