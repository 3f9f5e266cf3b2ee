/*
 * Reacts to weather-change notifications by fading the table tint toward night or its original
 * color, fading the fog tint toward its original color or clear, and switching rain emission on
 * for monsoon weather. Start records the original colors and begins with fog hidden and rain off.
 * OnEnable and OnDisable register and unregister the listener.
 */
using UnityEngine;


public class WeatherEffectManager : MonoBehaviour, IEventListener
{
	public Renderer table;
	public Renderer fog;

	public ParticleSystem rain;

	private Material tableMaterial;
	private Color tableOriginalColor;
	private Color nightColor = new Color32(40, 40, 40, 255);
	private Color _tableStartColor;
	private Color _tableTargetColor;

	private Material fogMaterial;
	private Color fogOriginalColor;
	private Color noFogColor = new Color(0, 0, 0, 0);
	private Color _fogStartColor;
	private Color _fogTargetColor;

	private ParticleSystem.EmissionModule rainEmission;
	private ParticleSystem.VelocityOverLifetimeModule rainVelocity;

	private Weather currentWeather;

	private static int tintColorHash;
	private const int steps = 25;
	private const float stepDt = 0.040f;
	private float percent;

	private void Start()
	{
		tintColorHash = Shader.PropertyToID("_TintColor");

		tableMaterial = table.material;
		tableOriginalColor = tableMaterial.color;

		fogMaterial = fog.material;
		fogOriginalColor = fogMaterial.GetColor(tintColorHash);
		fogMaterial.SetColor(tintColorHash, noFogColor);

		// When fog and table share one renderer, disabling fog would hide the table, so the
		// renderer stays enabled.
		if (fog != table)
			fog.enabled = false;

		rainEmission = rain.emission;
		rainEmission.enabled = false;
		rainVelocity = rain.velocityOverLifetime;
	}

	private void OnEnable()
	{
		NotificationCenter.AddListener(this, Notification.WEATHER_CHANGED);
	}

	private void OnDisable()
	{
		NotificationCenter.RemoveListener(this);
	}

	private void ChangeEffectStep()
	{
		// Each tick adds 0.04, and ResetFade schedules 26 ticks, so percent reaches 1.04, which
		// Lerp clamps. The fog renderer is switched off only after the fade ends in non-fog
		// weather.
		percent += stepDt;

		tableMaterial.color = Color.Lerp(_tableStartColor, _tableTargetColor, percent);
		fogMaterial.SetColor(tintColorHash, Color.Lerp(_fogStartColor, _fogTargetColor, percent));

		if (percent >= 1f && !currentWeather.IsFog() && fog != table)
			fog.enabled = false;
	}

	private void ResetFade()
	{
		percent = 0f;

		_tableStartColor = tableMaterial.color;
		_tableTargetColor = currentWeather.IsNight() ? nightColor : tableOriginalColor;

		// A new sideways drift is picked only while rain is off: 50 to 79 units in a random
		// direction, spread ±15. Rain that is already falling keeps its slant.
		if (!rainEmission.enabled)
		{
			var velocityX = rainVelocity.x;
			var velocity = Random.Range(50, 80) * (Random.value > 0.5f ? -1 : 1);
			velocityX.constantMin = velocity - 15;
			velocityX.constantMax = velocity + 15;
			rainVelocity.x = velocityX;
		}
		rainEmission.enabled = currentWeather.IsMonsoon();

		_fogStartColor = fogMaterial.GetColor(tintColorHash);
		_fogTargetColor = currentWeather.IsFog() ? fogOriginalColor : noFogColor;
		fog.enabled = true;

		F3DTime.time.AddTimer(stepDt, steps + 1, new System.Action(ChangeEffectStep));
	}

	public void Notify(Notification n, object data)
	{
		var weather = (Weather)data;

		if (weather != currentWeather)
		{
			currentWeather = weather;
			ResetFade();
		}
	}
}
