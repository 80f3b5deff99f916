using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zalretra.Utilities;

namespace Zalretra.WeatherMachine
{
	public interface IWeatherCommunicator
	{
		void startWeatherUpdate();
		void endWeatherUpdate();
		void errorWeatherUpdate(string error);
	}
}

/// <summary>
/// Added to the main controller's object once the player has allowed the weather feature. It asks
/// the weather service for the weather at the device's location, sets the season from the reply
/// (or from the date when the reply names none), and reports the start, the end or the error to
/// the menu through IWeatherCommunicator.
/// </summary>
public class CIWeatherMachine : MonoBehaviour
{
	const string kWeatherURL = "https://weather.example/current";

	void Start()
	{
		StartCoroutine(updateWeather());
	}

	IEnumerator updateWeather()
	{
		Zalretra.WeatherMachine.IWeatherCommunicator communicator = FindObjectOfType(typeof(CIMenuController)) as Zalretra.WeatherMachine.IWeatherCommunicator;
		if (communicator != null)
		{
			communicator.startWeatherUpdate();
		}

		WWW weatherRequest = new WWW(kWeatherURL);
		while (!weatherRequest.isDone)
		{
			yield return null;
		}

		if (!string.IsNullOrEmpty(weatherRequest.error))
		{
			DebugUtility.Log("Weather update failed: " + weatherRequest.error);
			CIUtilities.Instance().AssignSeasonFromMonth();
			if (communicator != null)
			{
				communicator.errorWeatherUpdate(weatherRequest.error);
			}
			yield break;
		}

		// "season" uses the stored background_value numbers: 0 autumn, 1 spring, 2 summer, 3 winter.
		Dictionary<string, object> weather = MiniJSON.Json.Deserialize(weatherRequest.text) as Dictionary<string, object>;
		if (weather != null && weather.ContainsKey("season"))
		{
			PlayerPrefs.SetInt("background_value", System.Convert.ToInt32(weather["season"]));
		}
		CIUtilities.Instance().AssignSeasonFromMonth();
		if (communicator != null)
		{
			communicator.endWeatherUpdate();
		}
	}
}
