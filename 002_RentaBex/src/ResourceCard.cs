/*
 * A card that, when played from the hand during the acquire or wrap-up phase, adds its value to
 * its owner's Xenosathem and shows no power or HP text.
 */
using UnityEngine;

public class ResourceCard : Card {
	
	public int value = 0;
	public ResourceCard () {}
	protected override void OnPhotonInstantiate ()
	{
		base.photonView.ObservedComponents.Clear();
	}
	
	public override bool Play (  )
	{
		// The value is added before base.Play runs, and it is kept even if base.Play returns
		// false.
		owner.Xenosathem += value;
		return base.Play();
	}
	
	public override bool CanPlay {
		get {
			if( ! base.CanPlay ) return false;
			if( Game.currentPhase != GamePhase.ACQUIRE && Game.currentPhase != GamePhase.WRAP_UP ) return false;
			if( container.type != ContainerType.HAND ) return false;
			
			return true;
		}
	}

	public override string PowerString {
		get { return string.Empty; }
	}

	public override string HPString {
		get { return string.Empty; }
	}

}
