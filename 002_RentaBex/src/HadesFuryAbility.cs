/// <summary>
/// Direct damage playable only at night; it resolves with itself as an extra card array, then
/// trashes itself on the master client.
/// </summary>
public class HadesFuryAbility : DirectDamage 
{
	public HadesFuryAbility()
	{
	}
	
	public override bool CanBePlayed
	{
		get 
		{
			if(!WeatherEx.IsNight(Game.currentWeather))
			{
				return false;
			}
			return base.CanBePlayed;
		}
	}
	
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		base.Resolve(targets, optionalParameter, new Card[]{card});
		if(PhotonNetwork.isMasterClient) 
		{
			card.Trash();// goes to outerspace
		}
	}
}
