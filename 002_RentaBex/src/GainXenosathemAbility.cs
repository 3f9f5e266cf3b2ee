/// <summary>
/// Adds xenosathem to the owner's Xenosathem on the master client, using the current wave when the
/// field is -99. It triggers only when the acquire phase starts.
/// </summary>
public class GainXenosathemAbility : TriggeredAbility 
{
	public int xenosathem = 1;
	public GainXenosathemAbility()
	{
	}
	int Xenosathem 
	{
		get 
		{
			return xenosathem == -99 ? Game.wave : xenosathem;
		}
	}
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		if(PhotonNetwork.isMasterClient)
		{
			card.Owner.Xenosathem += Xenosathem;
		}
		base.Resolve(targets, optionalParameter);
	}
	protected override bool OnTriggered (object data, Notification n)
	{
		if(n == Notification.PHASE_STARTED)
		{
			GamePhase phase = (GamePhase)data;
			if(phase == GamePhase.ACQUIRE) 
			{
				return base.OnTriggered (data, n);
			}
		}
		return false;
	}
}
