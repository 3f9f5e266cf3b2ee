/*
 * Gives the troop carrying this item extra power while any of that troop's equipment is a weapon.
 * After Resolve, every add or remove in this card's container re-checks the condition, and
 * removing this card itself drops the bonus and the subscription. buffed records which card holds
 * the bonus, so Apply and Remove never stack or double-undo it.
 */
using UnityEngine;
using System.Collections.Generic;

public class TemplarBuff : TriggeredAbility {
	public int powerBuff = 1;

	Card buffed = null;
	protected ItemCard templar;

	#region implemented abstract members of Ability

	public override void Resolve (Card[] targets, int optionalParameter)
	{
		// shouldn't happen;
		if(buffed) {
			Debug.LogWarning(buffed + " is already buffed");
			Remove();
		}

		this.card.container.OnChange += ContainerChangeHandler;

		if(!templar) {
			templar = card as ItemCard;
		}

		// Targets start empty on each resolve, so base.Resolve receives no cards.
		this.targets = new List<Card>();

		if(this.ShouldApply()) {
			Apply();
		}

		base.Resolve (this.targets.ToArray(), optionalParameter);
	}

	protected virtual void ContainerChangeHandler (CardContainer container, Card card, ContainerOperation op)
	{
		if(op == ContainerOperation.REMOVED) {
			if(card == this.card) {
				Remove();
				container.OnChange -= ContainerChangeHandler;
			}
			else if(ShouldApply()){
				Apply();
			}
			else {
				Remove();
			}
			
		}
		
		if(op == ContainerOperation.ADDED) {
			if(card == this.card) Debug.LogWarning("Weird behaviour for TemplarBuff");
			else if(ShouldApply()){
				Apply();
			}
			else {
				Remove();
			}
		}
		
	}

	protected bool ShouldApply() {
		if(!templar.equipee) return false;


		// check if the templar has another weapon equipped
		foreach(ItemCard item in templar.equipee.equipment) {
			if(item.IsWeapon) return true;
		}

		return false;
	}

	protected virtual void Apply() {
		// A second Apply while the bonus is already given does nothing.
		if(buffed || !templar.equipee) return;

		Card equipee = templar.equipee;
		equipee.power += powerBuff;
		buffed = equipee;
	}

	protected virtual void Remove() {
		if(!buffed) return;

		// The bonus comes off the card that received it, even if the equipee has changed since.
		buffed.power -= powerBuff;
		buffed = null;
	}
	#endregion
}
