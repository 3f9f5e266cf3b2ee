/*
 * A weather card that builds its view from the WeatherView prefab when none is set, and can never
 * be played.
 */
using UnityEngine;

public class WeatherCard : Card
{
	public Weather cardWeather;

    public override void InitView()
    {
        if (!view)
            view = Instantiate(WeatherView.CardViewPrefab);

        base.InitView();
    }

    public override bool CanPlay
    {
        get
        {
            return false;
        }
    }
}
