/*
 * Win and loss counts that convert to and from string dictionaries under fixed key names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Stats
{
	private const string VictoriesKey = "Victories";
	private const string LossesKey = "Losses";

	public int Victories;
	public int Losses;

	public Stats() { }

	public Dictionary<string, string> ToDictionary()
	{
		return new Dictionary<string, string> {
			{ VictoriesKey, Victories.ToString() },
			{ LossesKey, Losses.ToString() },
		};
	}

	/// <summary>
	/// A missing key leaves its count unchanged, while a value that TryParse rejects sets the count
	/// to 0.
	/// </summary>
	public void FromDictionary(Dictionary<string, string> data)
	{
		if (data.ContainsKey(VictoriesKey))
			Int32.TryParse(data[VictoriesKey], out Victories);

		if (data.ContainsKey(LossesKey))
			Int32.TryParse(data[LossesKey], out Losses);
	}
}
