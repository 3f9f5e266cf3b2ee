/*
 * An item card that can be equipped, deployed or played for its active ability, depending on its
 * traits. Phase rules in CanPlay decide when it is playable. Trash and Burn first detach the item
 * from the card it is equipped to. The trait properties test membership in the traits list.
 */
using UnityEngine;
using System;

public class ItemCard : NortecCard
{
    [HeaderAttribute("ItemCard")]
    public bool isDeployable;

    public Card equipee;

    [Tooltip("Show an '*' instead of the number")]
    public bool showPower;
    [Tooltip("Show an '*' instead of the number")]
    public bool showHP;

    public override String PowerString
    {
        get
        {
            // Example: power 0 with showPower off shows an empty string. With showPower on, it
            // shows "*" whatever the value.
            return showPower ? "*" : (power != 0 ? power.ToString() : string.Empty);
        }
    }

    public override String HPString
    {
        get
        {
            return showHP ? "*" : (currentHP != 0 ? currentHP.ToString() : string.Empty);
        }
    }

    /// <summary>
    /// After the base check, GAME_OVER blocks play. In DEPLOY, an equipped GRAFT or PSYCHOGENIC
    /// item is blocked; otherwise the item needs to be equipment, deployable, or have a playable
    /// active ability. In COMBAT, it must be instant, sit in the hand or lane, and be played during
    /// ENCOUNTER, REACTION or COMBAT_START. Equipment already in the lane is blocked. Every other
    /// phase falls through to true.
    /// </summary>
    public override bool CanPlay
    {
        get
        {
            if (!base.CanPlay)
                return false;
            if (Game.currentPhase == GamePhase.GAME_OVER)
                return false;
            else if (Game.currentPhase == GamePhase.DEPLOY)
            {
                if (equipee)
                {
                    if (traits.Contains(ItemTrait.GRAFT) || traits.Contains(ItemTrait.PSYCHOGENIC))
                    {
                        return false;
                    }
                }
                return IsEquipment || isDeployable || (activeAbility && activeAbility.CanBePlayed);
            }
            else if (Game.currentPhase == GamePhase.COMBAT)
            {
                if (!instant)
                    return false;
                else if (container.type != ContainerType.HAND && container.type != ContainerType.LANE)
                    return false;
                else if (Game.combatPhase != CombatPhase.ENCOUNTER && Game.combatPhase != CombatPhase.REACTION && Game.combatPhase != CombatPhase.COMBAT_START)
                    return false;
                
                if (!activeAbility || !activeAbility.CanBePlayed)
                {
                    if (!IsEquipment && !isDeployable)
                    {
                        return false;
                    }
                }
                if (IsEquipment && container.type == ContainerType.LANE)
                {
                    return false;
                }

            }
            return true;
        }
    }

    public override void Trash( CardContainer target = null, bool force = false )
    {
        if (equipee)
        {
            Debug.Log(this + " unequipping from " + equipee);
            equipee.Unequip(this);
        }
        // The force argument is always passed on as false, whatever the caller supplied.
        base.Trash( target, false );
    }

    public override void Burn()
    {
        if (equipee)
        {
            equipee.Unequip(this);
        }
        base.Burn();
    }

    public bool IsEquipment
    {
        get
        {
            return traits.Contains(ItemTrait.EQUIPMENT);
        }
    }

    public bool IsWeapon
    {
        get
        {
            return traits.Contains(ItemTrait.WEAPON);
        }
    }

    public bool IsArmor
    {
        get
        {
            return traits.Contains(ItemTrait.ARMOR);
        }
    }

    public bool IsGraft
    {
        get
        {
            return traits.Contains(ItemTrait.GRAFT);
        }
    }

    public bool IsPsychogenic
    {
        get
        {
            return traits.Contains(ItemTrait.PSYCHOGENIC);
        }
    }
}
