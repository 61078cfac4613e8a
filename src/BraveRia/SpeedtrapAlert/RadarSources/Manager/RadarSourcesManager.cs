using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using BraveRia.Mvvm;
using BraveRia.SpeedtrapAlert.Speedtraps;
using BraveRia.SpeedtrapAlert.RadarSources.Realtime;

namespace BraveRia.SpeedtrapAlert.RadarSources.Manager
{
	/// <summary>
	/// Holds the radar sources: the list kept in isolated storage, with the personal source always
	/// in it, and the realtime source beside it; both take their Url from the server base URL.
	/// Each source's speedtraps are kept in a binary file of its own, so a database is parsed once:
	/// downloads write it, LoadFromBinaryFiles reads it at start. Both hand the speedtraps on by
	/// RadarsDataReady. A source's Order is its place in the list (lower wins by database priority).
	/// </summary>
	public class RadarSourcesManager : ModelDataContext, IModelDataContext
	{
		public const string RADAR_SOURCES_FILENAME = "radar-sources.xml";
		public const string PERSONAL_PATH = "user";
		public const string REALTIME_PATH = "realtime";

		protected object _LockObject = new object();
		protected bool _PendingChanges;

		public event EventHandler<RadarsDataReadyEventArgs> RadarsDataReady;

		public List<RadarSource> Sources { get; protected set; } = new List<RadarSource>();
		public RealtimeSource RealtimeSource { get; protected set; }
		public string ServerUrl { get; protected set; }

		public RadarSourcesManager(string serverUrl)
		{
			ServerUrl = serverUrl.EndsWith("/") ? serverUrl : serverUrl + "/";
			RealtimeSource = new RealtimeSource() { Name = "Realtime", Url = ServerUrl + REALTIME_PATH };
			RealtimeSource.DataReady += OnSourceDataReady;
		}

		public static string BinaryFileName(RadarSource source)
		{
			return $"radars-{source.Id}.bin";
		}

		public bool UnbindViewModel(IViewModel viewModel)
		{
			bool res = base.UnbindViewModel(viewModel);

			if (res)
				IterateChildren((IModelDataContext f) => { viewModel.UnbindContext(f); });

			return res;
		}

		bool IModelDataContext.UnbindViewModel(IViewModel viewModel)
		{
			return UnbindViewModel(viewModel);
		}

		public override void IterateChildren(Action<IModelDataContext> action)
		{
			IterateSources(action);
		}

		public void IterateSources(Action<RadarSource> action)
		{
			RadarSource[] list;

			lock (_LockObject)
				list = Sources.ToArray();

			foreach (var source in list)
				action(source);
		}

		/// <summary>
		/// Reads the list; the personal source is created when the list lacks it. An unreadable list
		/// leaves only the personal source and returns false.
		/// </summary>
		public bool LoadSourcesList()
		{
			bool success = true;
			var list = new List<RadarSource>();

			lock (_LockObject)
			{
				try
				{
					using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
						if (isoStore.FileExists(RADAR_SOURCES_FILENAME))
							using (var stream = isoStore.OpenFile(RADAR_SOURCES_FILENAME, FileMode.Open, FileAccess.Read))
								list.AddRange(XDocument.Load(stream).Root.Elements().Select(CreateFromXml).Where(s => s != null && !(s is RealtimeSource)));
				}
				catch
				{
					list.Clear();
					success = false;
				}

				if (!list.OfType<UserRadarSource>().Any())
				{
					list.Insert(0, new UserRadarSource() { Name = "Personal" });
					_PendingChanges = true;
				}
				list.OfType<UserRadarSource>().First().Url = ServerUrl + PERSONAL_PATH;

				foreach (var source in Sources)
					source.DataReady -= OnSourceDataReady;
				for (int i = 0; i < list.Count; i++)
				{
					list[i].Order = i;
					list[i].DataReady += OnSourceDataReady;
				}
				Sources = list;
			}

			UpdateViewModels(ModelPropertyChanged.CHILDREN_COLLECTION_CHANGED, this);

			return success;
		}

		/// <summary>
		/// Creates the source class the element is named after (RadarSource or a class derived from
		/// it); null when there is none or the element does not read.
		/// </summary>
		public static RadarSource CreateFromXml(XElement xElement)
		{
			Type type = typeof(RadarSource).Assembly.GetTypes().FirstOrDefault(t => t.Name == xElement.Name.LocalName && typeof(RadarSource).IsAssignableFrom(t) && !t.IsAbstract);

			try
			{
				return type == null ? null : (RadarSource)Activator.CreateInstance(type, xElement);
			}
			catch
			{
				return null;
			}
		}

		public bool SaveSourcesList()
		{
			lock (_LockObject)
			{
				var sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<Contents>\r\n");

				foreach (var source in Sources)
					sb.Append(source.ToXml()).Append("\r\n");
				sb.Append("</Contents>");

				try
				{
					using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
					using (var writer = new StreamWriter(isoStore.OpenFile(RADAR_SOURCES_FILENAME, FileMode.Create, FileAccess.Write)))
						writer.Write(sb.ToString());
					_PendingChanges = false;
					return true;
				}
				catch
				{
					return false;
				}
			}
		}

		public void AddSource(RadarSource source)
		{
			lock (_LockObject)
			{
				source.Order = Sources.Count;
				Sources.Add(source);
				source.DataReady += OnSourceDataReady;
			}

			SaveSourcesList();
			UpdateViewModels(ModelPropertyChanged.CHILDREN_ITEM_ADDED, source);
		}

		/// <summary>
		/// Removes the source and its binary file; its speedtraps are the caller's to remove.
		/// </summary>
		public void RemoveSource(RadarSource source)
		{
			lock (_LockObject)
			{
				if (!Sources.Remove(source))
					return;
				source.DataReady -= OnSourceDataReady;
			}

			SaveSourcesList();
			UpdateViewModels(ModelPropertyChanged.CHILDREN_ITEM_REMOVED, source);

			try
			{
				using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
					isoStore.DeleteFile(BinaryFileName(source));
			}
			catch
			{
			}
		}

		/// <summary>
		/// Reads the binary files of the given sources and hands their speedtraps on at once
		/// (Online false). A source whose file is missing, of another version or broken gets
		/// LastError and no LastUpdated, so it needs an update; the result is then false.
		/// </summary>
		public bool LoadFromBinaryFiles(RadarSource[] sources)
		{
			if (sources == null)
				return true;

			bool success = true;
			var loaded = new List<Speedtrap>();

			using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
			{
				foreach (var source in sources)
				{
					try
					{
						if (source.BinaryFileVersion != SpeedtrapsBinaryFile.VERSION)
							throw new InvalidDataException($"No binary file of version {SpeedtrapsBinaryFile.VERSION}.");

						List<Speedtrap> list;
						using (var stream = isoStore.OpenFile(BinaryFileName(source), FileMode.Open, FileAccess.Read))
							list = SpeedtrapsBinaryFile.Read(stream, source);

						loaded.AddRange(list);
						source.TotalSpeedtraps = list.Count;
						source.ActiveSpeedtraps = 0;
						source.LastError = null;
					}
					catch (Exception e)
					{
						source.LastError = e.Message;
						source.LastUpdated = DateTime.MinValue;
						success = false;
					}
					source.UpdateStats();
				}
			}

			RaiseRadarsDataReady(new RadarsDataReadyEventArgs() { LoadedSpeedtraps = loaded, Sources = sources, Success = success, Online = false });

			return success;
		}

		/// <summary>
		/// A download of a source of the list is written to its binary file before it is handed on;
		/// the cameras of a source switched off are not.
		/// </summary>
		protected void OnSourceDataReady(object sender, RadarsDataReadyEventArgs e)
		{
			var source = (RadarSource)sender;

			if (source != RealtimeSource)
			{
				try
				{
					using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
					using (var stream = isoStore.OpenFile(BinaryFileName(source), FileMode.Create, FileAccess.Write))
						SpeedtrapsBinaryFile.Write(stream, e.LoadedSpeedtraps);
					source.BinaryFileVersion = SpeedtrapsBinaryFile.VERSION;
				}
				catch (Exception exc)
				{
					source.LastError = exc.Message;
					source.BinaryFileVersion = 0;
				}
				_PendingChanges = true;
			}

			if (source.Active)
				RaiseRadarsDataReady(e);
		}

		/// <summary>
		/// Saves what downloads changed (LastUpdated, counts, file versions) once communication is
		/// idle.
		/// </summary>
		public async void OnCommunicationIdle(Object sender, EventArgs e)
		{
			if (_PendingChanges)
				await Task.Run(() => SaveSourcesList());
		}

		protected void RaiseRadarsDataReady(RadarsDataReadyEventArgs e)
		{
			RadarsDataReady?.Invoke(this, e);
		}
	}
}
