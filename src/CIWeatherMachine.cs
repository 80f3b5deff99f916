using UnityEngine;

namespace Zalretra.WeatherMachine
{
	public interface IWeatherCommunicator
	{
		void startWeatherUpdate();
		void endWeatherUpdate();
		void errorWeatherUpdate(string error);
	}
}
