namespace BraveRia.SpeedtrapAlert.RoadNetwork
{
	using System;
	using BraveRia.SpeedtrapAlert.Communication;

	/// <summary>
	/// Loading and Updating are in-progress states.
	/// </summary>
	public enum RoadNetworkFileLoadState { NotLoaded, Loaded, Loading, Updating }
	public enum RoadNetworkFileChangedValues { All, State, Progress }
}
