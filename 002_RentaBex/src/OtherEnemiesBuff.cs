/*
 * Buffs every other card in the same hive container, skipping itself; it logs an error and stops
 * if the card is not in a hive.
 */
using UnityEngine;

public class OtherEnemiesBuff : BuffAbility
{
	public override void Resolve (Card[] targets, int optionalParameter)
    {
        HiveContainer hive = this.card.container as HiveContainer;
        if (!hive)
        {
			Debug.LogError("Cant find card container");
            return;
        }
		
		if (this.persistsThroughDeath)
		{
			// Unparenting keeps the buff object alive when the card's object is destroyed.
			base.transform.SetParent(null);
		}

        this.targets.Clear();
        foreach (Card c in hive.cards)
        {
            if (c == card)
            {
                continue;
            }
            this.targets.Add(c);
        }

        base.Resolve(this.targets.ToArray(), optionalParameter);
    }
}
