/*
 * UpdateNumericResolution clamps the chosen value to the range 0 to the carrier's current HP, so 9
 * against 5 HP gives 5. Resolve takes the chosen value, deals it to the item's carrier, and then
 * deals it to the targets through the base class.
 */
using UnityEngine;

public class MindBlastAbility : DirectDamage {
    public override int UpdateNumericResolution(int value) {
        Card equipee = (card as ItemCard).equipee;

        damage = Mathf.Clamp(value, 0, equipee.currentHP);

        return damage;
    }

    public override void Resolve(Card[] targets, int optionalParameter) {

        this.damage = optionalParameter;

        Card equipee = (card as ItemCard).equipee;

        if (PhotonNetwork.isMasterClient)
            equipee.TakeDamage(card, damage);
        
        base.Resolve(targets, optionalParameter);
    }
}
