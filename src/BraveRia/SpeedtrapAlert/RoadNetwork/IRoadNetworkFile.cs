namespace BraveRia.SpeedtrapAlert.RoadNetwork
{
	using System;
	using BraveRia.SpeedtrapAlert.Communication;

	/// <summary>
	/// Loading and Updating are in-progress states; Empty and Incomplete mean no usable local file, Complete a downloaded one.
	/// </summary>
	public enum RoadNetworkFileLoadState { NotLoaded, Loaded, Loading, Updating, Empty = NotLoaded, Incomplete = NotLoaded, Complete = Loaded }
	public enum RoadNetworkFileChangedValues { All, State, Progress }
}
