/*
 * On the master client, kills each target by setting its damage to its hp and trashing it, then
 * deals baseDamage to the base.
 */
using UnityEngine;

public class CommandKill : Ability
{
	public int baseDamage = 4;

	public override void Resolve(Card[] targets, int optionalParameter)
	{
        if (PhotonNetwork.isMasterClient)
        {
            foreach (Card t in targets)
            {
                t.damage = t.hp;
                t.Trash(null, false);
            }
            Game.DealBaseDamage(baseDamage);
        }
		base.Resolve(targets, optionalParameter);
	}
}
