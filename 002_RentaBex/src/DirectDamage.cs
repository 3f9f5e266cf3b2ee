/*
 * On the master client, deals GetDamage to each target and marks its reveal as canceled when
 * cancelsReveal is set. GetDamage adds Game.wave when addWave is set, plus the weather bonus;
 * damage 3 with wave 2 and bonus 1 gives 6.
 */
using UnityEngine;

public class DirectDamage : Ability
{
    public bool cancelsReveal;
    public bool addWave;
    public int damage = 3;
    public WeatherBonus weatherBonus;

    public virtual int GetDamage(Card c) {
		int damageToTake = damage;
		if(addWave) {
			damageToTake += Game.wave;
		}
		
		damageToTake += weatherBonus.CurrentBonus;

		return damageToTake;
	}

    public override void Resolve(Card[] targets, int optionalParameter, Card[] highlights = null) {
        if (PhotonNetwork.isMasterClient) {
            foreach (Card t in targets) {
                t.TakeDamage(card, GetDamage(t));
                if (cancelsReveal) {
                    t.revealCanceled = true;
                }
            }
        }
        base.Resolve(targets, optionalParameter, highlights);
    }
}
