/*
 * Acts as a shared holding area for burned cards: Burn adds a card to the single registered
 * instance's container. When a card's view arrives, the master client calls Heal(-1) on the card,
 * zeroes its triggered abilities' use counters, and then either trashes a hive card's id in its
 * wave's deck and removes the card, or deactivates the view.
 */
using UnityEngine;

public class Limbo : CardContainerView
    {
    public static Limbo instance;

    #region MonoBehaviourMethods

    protected override void Awake()
        {
        instance = this;
        }
    #endregion

    public static void Burn(Card c)
        {

        instance.Container.AddCard(c);
        }

    public override void ArrangeCards()
        { }

    public override void CardViewArrived(CardView c)
        {
        if (PhotonNetwork.isMasterClient)
            {
            c.Card.Heal(-1);

            foreach (Ability a in c.Card.triggeredAbilities)
                {
                if (a)
                    {

                    a.usesThisGame = 0;
                    a.usesThisRound = 0;

                    }
                }

            if (c.Card.type == CardType.HIVE)
                {

                // Waves are counted from 1, so a wave-1 hive card maps to hiveDecks[0].
                CardIDContainer deck = Game.hiveDecks[c.Card.wave - 1];

                deck.Trash(c.Card.id);

                c.Card.RemoveFromGame();
                }
            else
                {
                c.gameObject.SetActive(false);
                }
            }
        }

    }
