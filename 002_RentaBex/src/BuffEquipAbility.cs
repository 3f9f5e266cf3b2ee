using UnityEngine;

public class BuffEquipAbility : BuffAbility
{
	protected override void Start() {
		base.Start();

		// Only the host applies the equip buff, once, when the component starts.
		if (PhotonNetwork.isMasterClient) {
			Resolve (new Card[] { card }, 0);
		}
	}
	
	public override Ability.State GetState()
    {
		//no state so we dont send anything to a joining player
		//host probably still has state for late join / reconnect
		return new Ability.State();
	}
}
