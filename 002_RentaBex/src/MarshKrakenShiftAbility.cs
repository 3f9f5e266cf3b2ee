using UnityEngine;

/// <summary>
/// This card can only shift if it there isn't a monsoon.
/// </summary>
public class MarshKrakenShiftAbility : ShiftAbility
{
    public override bool CheckWeather()
    {
        // No shift is possible during a monsoon.
        if (Game.currentWeather.IsMonsoon())
        {
            return false;
        }
        return true;
    }
}
