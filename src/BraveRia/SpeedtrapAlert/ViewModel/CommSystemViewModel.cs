/*
 * Holds web request, failure and downloaded-byte counters and presents them as one "requests /
 * fails / size" string. The setters, SetStatistics and the constructors each rebuild
 * StatusFormatted from the three fields. Only StatusFormatted is announced, not the individual
 * counters. OnDataContextChange pulls fresh counters from a communication system data context.
 */
using BraveRia.Mvvm;

namespace BraveRia.SpeedtrapAlert.ViewModel
{
	public class CommSystemViewModel : ViewModelBase
	{
		protected int _WebRequests;
		protected int _WebRequestFails;
		protected long _DownloadedBytes;
		/// <summary>
		/// Unit labels indexed by magnitude: 0 for bytes, up to 3 for GB. If fewer than four labels
		/// are given, FormatDataSize omits the missing suffixes.
		/// </summary>
		protected string[] _SizeUnits;

		public int WebRequests
		{
			get
			{
				return _WebRequests;
			}
			set
			{
				if (_WebRequests != value)
				{
					_WebRequests = value;
					StatusFormatted = string.Format("{0} / {1} / {2}", _WebRequests, _WebRequestFails, FormatDataSize(_DownloadedBytes, _SizeUnits));
					NotifyPropertyChanged("StatusFormatted");
				}
			}
		}
		public int WebRequestFails
		{
			get
			{
				return _WebRequestFails;
			}
			set
			{
				if (_WebRequestFails != value)
				{
					_WebRequestFails = value;
					StatusFormatted = string.Format("{0} / {1} / {2}", _WebRequests, _WebRequestFails, FormatDataSize(_DownloadedBytes, _SizeUnits));
					NotifyPropertyChanged("StatusFormatted");
				}
			}
		}
		public long DownloadedBytes
		{
			get
			{
				return _DownloadedBytes;
			}
			set
			{
				if (_DownloadedBytes != value)
				{
					_DownloadedBytes = value;
					StatusFormatted = string.Format("{0} / {1} / {2}", _WebRequests, _WebRequestFails, FormatDataSize(_DownloadedBytes, _SizeUnits));
					NotifyPropertyChanged("StatusFormatted");
				}
			}
		}

		public string StatusFormatted { get; protected set; }

		public CommSystemViewModel(string sizeUnits)
		{
			if (string.IsNullOrEmpty(sizeUnits))
			{
				_SizeUnits = new string[] { "bytes", "KB", "MB", "GB" };
			}
			else
			{
				// The split does not trim, so "B, KB" yields " KB" with a leading space; "B;KB"
				// yields two labels, and sizes of MB and above then print without a unit.
				_SizeUnits = sizeUnits.Split(new char[] { ',', ';' });
			}
			StatusFormatted = "0 / 0 / " + FormatDataSize(0, _SizeUnits);
		}
		public CommSystemViewModel(int requests, int fails, long downloaded, string sizeUnits)
		{
			_WebRequests = requests;
			_WebRequestFails = fails;
			_DownloadedBytes = downloaded;
			if (string.IsNullOrEmpty(sizeUnits))
			{
				_SizeUnits = new string[] { "bytes", "KB", "MB", "GB" };
			}
			else
			{
				_SizeUnits = sizeUnits.Split(new char[] { ',', ';' });
			}
			StatusFormatted = string.Format("{0} / {1} / {2}", _WebRequests, _WebRequestFails, FormatDataSize(_DownloadedBytes, _SizeUnits));
		}

		public void SetStatistics(int requests, int fails, long downloaded)
		{
			_WebRequests = requests;
			_WebRequestFails = fails;
			_DownloadedBytes = downloaded;
			StatusFormatted = string.Format("{0} / {1} / {2}", _WebRequests, _WebRequestFails, FormatDataSize(_DownloadedBytes, _SizeUnits));
			NotifyPropertyChanged("StatusFormatted");
		}

		public override void OnDataContextChange(int changedValues, IModelDataContext value)
		{
			// Only a CommunicationSystem context refreshes the counters; any other context leaves
			// them as they are.
			var svc = DataContext as SpeedtrapAlertAndroid.Communication.CommunicationSystem;
			if (svc != null)
			{
				SetStatistics(svc.WebRequests, svc.WebRequestFails, svc.DownloadedBytes);
			}
		}

		/// <summary>
		/// Below 1024 bytes the raw count is shown. Below 1 MiB it shows KB with two decimals.
		/// Below 1000 MiB it shows MB with 2, 1 or 0 decimals depending on size. Anything larger is
		/// shown as whole GB. Example: 1500 gives "1.46 KB" and 5242880 gives "5.00 MB". Decimals
		/// use the current culture's separator.
		/// </summary>
		static protected string FormatDataSize(long size, string[] units)
		{
			if (size < 1024)
			{
				return size.ToString() + (units.Length > 0 ? " " + units[0] : "");
			}

			else if (size < 1024 * 1024)
			{
				return ((float)size / (1024f)).ToString("F2") + (units.Length > 1 ? " " + units[1] : "");
			}

			else if (size < 1024 * 1024 * 1000)
			{
				double mb = (float)size / (1024f * 1024f);
				if (mb < 10)
				{
					return mb.ToString("F2") + (units.Length > 2 ? " " + units[2] : "");
				}
				else if (mb < 100)
				{
					return mb.ToString("F1") + (units.Length > 2 ? " " + units[2] : "");
				}
				else
				{
					return mb.ToString("F0") + (units.Length > 2 ? " " + units[2] : "");
				}
			}
			else
			{
				return ((float)size / (1024f * 1024f * 1024f)).ToString("F0") + (units.Length > 3 ? " " + units[3] : "");
			}
		}
	}

}
