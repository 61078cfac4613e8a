/*
 * Mirrors speed-trap counts and the current road's speed limit and name from a detection system
 * for display. OnDataContextChange chooses what to refresh by the changedValues code. MaxSpeed is
 * shown through the derived MaxSpeedFormatted.
 */
using BraveRia.Mvvm;

namespace BraveRia.SpeedtrapAlert.ViewModel
{
	public class DetectionSystemViewModel : ViewModelBase
	{
		#region Properties
		protected int _TotalSpeedtraps;
		public int TotalSpeedtraps
		{
			get
			{
				return _TotalSpeedtraps;
			}
			set
			{
				if (_TotalSpeedtraps != value)
				{
					_TotalSpeedtraps = value;
					NotifyPropertyChanged("TotalSpeedtraps");
				}
			}
		}
		protected int _ActiveSpeedtraps;
		public int ActiveSpeedtraps
		{
			get
			{
				return _ActiveSpeedtraps;
			}
			set
			{
				if (_ActiveSpeedtraps != value)
				{
					_ActiveSpeedtraps = value;
					NotifyPropertyChanged("ActiveSpeedtraps");
				}
			}
		}
		protected int _ActiveRealtimes;
		public int ActiveRealtimes
		{
			get
			{
				return _ActiveRealtimes;
			}
			set
			{
				if (_ActiveRealtimes != value)
				{
					_ActiveRealtimes = value;
					NotifyPropertyChanged("ActiveRealtimes");
				}
			}
		}

		protected double _MaxSpeed;
		public double MaxSpeed
		{
			get
			{
				return _MaxSpeed;
			}
			set
			{
				if (_MaxSpeed != value)
				{
					_MaxSpeed = value;
					// The view reads the formatted text derived from _MaxSpeed, so that property
					// is announced, not MaxSpeed itself.
					NotifyPropertyChanged("MaxSpeedFormatted");
				}
			}
		}

		protected bool _MaxSpeedDecreased;
		public bool MaxSpeedDecreased
		{
			get
			{
				return _MaxSpeedDecreased;
			}
			set
			{
				if (_MaxSpeedDecreased != value)
				{
					_MaxSpeedDecreased = value;
					NotifyPropertyChanged("MaxSpeedDecreased");
				}
			}
		}

		protected string _WayName;
		public string WayName
		{
			get
			{
				return _WayName;
			}
			set
			{
				if (_WayName != value)
				{
					_WayName = value;
					NotifyPropertyChanged("WayName");
				}
			}
		}

		public string MaxSpeedFormatted
		{
			get
			{
				return FormatWayMaxSpeed(_MaxSpeed);
			}
		}

		#endregion

		#region Event handlers
		public override void OnDataContextChange(int changedValues, IModelDataContext value)
		{
			var ds = DataContext as Detection.DetectionSystem;
			// Code 3 refreshes the road values, codes 0 and 1 refresh the counters, and any other
			// code changes nothing.
			if (changedValues == 3)
			{
				MaxSpeed = ds.WayMaxSpeed;
				WayName = ds.WayName;
			}
			else if (changedValues == 0 || changedValues == 1)
			{
				if (ds != null)
				{
					TotalSpeedtraps = ds.TotalSpeedtraps;
					ActiveSpeedtraps = ds.ActiveSpeedtraps;
					ActiveRealtimes = ds.ActiveRealtimes;
				}
			}
		}
		#endregion
		#region Static methods
		/// <summary>
		/// A value of zero or below returns null, a finite positive value is rounded to a whole
		/// number (49.6 gives "50"), and positive infinity gives "∞".
		/// </summary>
		public static string FormatWayMaxSpeed(double maxSpeed)
		{
			if (maxSpeed <= 0)
				return null;
			else if (!double.IsPositiveInfinity(maxSpeed))
				return maxSpeed.ToString("F0");
			else
				return "∞";
		}

		#endregion
		public DetectionSystemViewModel()
		{
		}
	}

}
