/*
 * Flag tests for the Weather enum, plus a bonus struct that adds up the fog, monsoon and night
 * amounts for whichever of those flags are set in Game.currentWeather.
 */
using UnityEngine;
using System;

/// <summary>
/// This extension class gives extra methods to enum flags if they are flags enum
/// </summary>
public static class WeatherEx
{
	public static bool IsWeather( this Weather w, Weather weather )
	{
		// True only when every flag in weather is set in w; e.g. checking FOG against FOG|NIGHT
		// gives true, but checking FOG|NIGHT against FOG gives false.
		return ( w & weather ) == weather;
	}

	public static bool IsFog( this Weather w )
	{
		return ( w & Weather.FOG ) == Weather.FOG;
	}

	public static bool IsMonsoon( this Weather w )
	{
		return ( w & Weather.MONSOON ) == Weather.MONSOON;
	}

	public static bool IsNight( this Weather w )
	{
		return ( w & Weather.NIGHT ) == Weather.NIGHT;
	}
}

[Serializable]
public struct WeatherBonus
{
	public int fogBonus;
	public int monsoonBonus;
	public int nightBonus;

	public WeatherBonus( int fog, int monsoon, int night )
	{
		this.fogBonus = fog;
		this.monsoonBonus = monsoon;
		this.nightBonus = night;
	}

	public int CurrentBonus
	{
		get
		{
			// Bonuses stack: with fog and night both set the result is fogBonus + nightBonus, and
			// with no flag set it is 0.
			int bonus = 0; Weather weather = Game.currentWeather;
			if( weather.IsFog() )
				bonus += fogBonus;
			if( weather.IsMonsoon() )
				bonus += monsoonBonus;
			if( weather.IsNight() )
				bonus += nightBonus;
			return bonus;
		}
	}
}
