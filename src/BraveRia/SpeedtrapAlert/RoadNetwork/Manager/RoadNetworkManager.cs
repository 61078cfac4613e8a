/*
 * RoadNetworkManager class
 * Provides roadnetwork files list 
 * Can take list from online source (web service)
 * holds collection loaded from binary OSMRoadNetwok files
 * Raises event when road networks are loaded and ready to use
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Text;
using BraveRia.Mvvm;
using BraveRia.RoadNetwork;
using BraveRia.SpeedtrapAlert.Communication;

namespace BraveRia.SpeedtrapAlert.RoadNetwork.Manager
{
	public class RoadNetworkManager<T> : ModelDataContext, IModelDataContext
		where T: RoadNetworkFileBase, new()
	{
		protected object _LockObject = new object();

		public const string ROAD_NETWORKS_FILENAME = "road-networks.xml";

		// first released version
		public const int ROADNETWORK_DB_VERSION = 1;

		protected bool _PendingChanges;
		public event EventHandler<RoadNetworkDataReadyEventArgs> DataReady;

		public List<T> Files { get; protected set; }


		public bool UnbindViewModel(IViewModel viewModel)
		{
			// Child files are unbound only when the manager itself was bound to this view model.
			bool res = base.UnbindViewModel(viewModel);

			if (res)
				IterateChildren((IModelDataContext f) => { viewModel.UnbindContext(f);});

			return res;
		}

		bool IModelDataContext.UnbindViewModel(IViewModel viewModel)
		{
			return UnbindViewModel(viewModel);
		}

		public override void IterateChildren(Action<IModelDataContext> action)
		{
			T[] list = null;

			lock (_LockObject)
			{
				if (Files != null)
				{
					// The array is copied under the lock, so the action runs without holding it
					// and may add or remove files.
					list = Files.ToArray();
				}
			}

			if (list != null)
			{
				foreach (var f in list)
				{
					action(f);
				}
			}
		}

		// Creates an instance of roadNetworkFile implementation
		// from supplied XML element
		// Will return null if XML element is invalid
		public static T CreateFromXML(XElement xElement)
		{
			if (xElement == null)
				return null;

			var fi = new DateTimeFormatInfo();

			T res = new T();

			// parse id
			var xAttr = xElement.Attribute("Id");

			Guid id;

			if (xAttr != null && Guid.TryParse(xAttr.Value, out id))
			{
				res.Id = id;
			}

			var childList = xElement.Elements();

			// parse active
			var xChild = childList.FirstOrDefault((x) => { return string.Compare(x.Name.LocalName, "Active") == 0; });

			if (xChild != null)
			{
				var s = xChild.Value.Trim().ToLower();

				// Any value other than "false" or "0", including an empty element, counts as
				// active.
				res.Active = !(s == "false" || s == "0");
			}

			// parse name
			xChild = childList.FirstOrDefault((x) => { return string.Compare(x.Name.LocalName, "Name") == 0; });

			if (xChild != null)
			{
				res.Name = xChild.Value.Trim();
			}

			// parse description
			xChild = childList.FirstOrDefault((x) => { return string.Compare(x.Name.LocalName, "Description") == 0; });

			if (xChild != null)
			{
				res.Description = xChild.Value.Trim();
			}

			// parse URL
			xChild = childList.FirstOrDefault((x) => { return string.Compare(x.Name.LocalName, "Url") == 0; });

			if (xChild != null)
			{
				res.Url = xChild.Value.Trim();
			}

			string s2;
			long ll;

			// parse size
			xChild = childList.FirstOrDefault((x) => { return string.Compare(x.Name.LocalName, "Size") == 0; });

			if (xChild != null)
			{
				s2 = xChild.Value.Trim();

				if (long.TryParse(s2, out ll))
					res.Size = ll;
			}

			// parse zip size
			xChild = childList.FirstOrDefault((x) => { return string.Compare(x.Name.LocalName, "ZipSize") == 0; });

			if (xChild != null)
			{
				s2 = xChild.Value.Trim();

				if (long.TryParse(s2, out ll))
					res.ZipSize = ll;
			}

			// parse version
			xChild = childList.FirstOrDefault((x) => { return string.Compare(x.Name.LocalName, "Version") == 0; });

			uint u;

			if (xChild != null)
			{
				s2 = xChild.Value.Trim();

				if (uint.TryParse(s2, out u))
					res.Version = u;
			}

			// parse dbversion
			xChild = childList.FirstOrDefault((x) => { return string.Compare(x.Name.LocalName, "DBVersion") == 0; });

			if (xChild != null)
			{
				s2 = xChild.Value.Trim();

				if (uint.TryParse(s2, out u))
					res.DBVersion = u;
			}

			// parse date
			xChild = childList.FirstOrDefault((x) => { return string.Compare(x.Name.LocalName, "Date") == 0; });

			if (xChild != null)
			{
				DateTime dt;

				s2 = xChild.Value.Trim();

				// A fresh DateTimeFormatInfo gives culture-invariant parsing, so the stored date
				// reads the same whatever the device locale.
				if (DateTime.TryParse(s2, fi, DateTimeStyles.None, out dt))
				{
					res.Date = dt;
				}
			}

			// parse complete/incomplete/invalid
			xChild = childList.FirstOrDefault((x) => { return string.Compare(x.Name.LocalName, "Loaded") == 0; });

			if (xChild != null)
			{
				s2 = xChild.Value.Trim();
				int n;

				if (int.TryParse(s2, out n))
				{
					res.LoadState = (n == 0 ? RoadNetworkFileLoadState.Incomplete : RoadNetworkFileLoadState.Complete);
				}
			}

			return res;
		}

		// parses xml representation of roadnetwork list
		// and creates a list of files sorted by name
		// returns an empty list if xml is invalid
		public static List<T> GetDownloadList(string xml)
		{
			List<T> list =  new List<T>();

			try
			{
				// read XML from stream
				var doc = XDocument.Parse(xml);

				XNode xNode = doc.Root;

				if (xNode == null)
					return list;

				var xRoot = doc.Root;

				// we need a valid XML document
				if (xRoot == null || string.Compare(xRoot.Name.LocalName, "Contents", StringComparison.OrdinalIgnoreCase) != 0)
					throw new XmlException();

				xNode = xRoot.FirstNode;

				// Loop threough nodes
				while (xNode != null)
				{
					if (xNode.NodeType != XmlNodeType.Element)
					{
						xNode = xNode.NextNode;
						continue;
					}
				
					xRoot = xNode as XElement;

					// for every child of root node
					if (xRoot == null || !string.Equals(xRoot.Name.LocalName, "File", StringComparison.OrdinalIgnoreCase))
					{
						xNode = xNode.NextNode;
						continue;
					}

					// The cursor advances before the checks below, so each "continue" moves on to
					// the next sibling instead of looping on this one.
					xNode = xNode.NextNode;

					// extract file info
					Guid fileId;

					if (!Guid.TryParse(xRoot.Attribute("id")?.Value, out fileId))	// invalid or no id
						continue;

					var childList = xRoot.Elements();

					var xChild = childList.FirstOrDefault((x) => { return string.Compare(x.Name.LocalName, "url", StringComparison.OrdinalIgnoreCase) == 0; });

					if (xChild == null)	// no url
						continue;

					string fileUrl = xChild.Value.Trim();

					xChild = childList.FirstOrDefault((x) => { return string.Compare(x.Name.LocalName, "title", StringComparison.OrdinalIgnoreCase) == 0; });

					if (xChild == null)	// no name
						continue;

					string fileName = xChild.Value.Trim();

					xChild = childList.FirstOrDefault((x) => { return string.Compare(x.Name.LocalName, "description", StringComparison.OrdinalIgnoreCase) == 0; });

					string fileDescription = (xChild == null ? null : xChild.Value.Trim());

					// size
					xChild = childList.FirstOrDefault((x) => { return string.Compare(x.Name.LocalName, "size", StringComparison.OrdinalIgnoreCase) == 0; });

					long fileSize;

					if (xChild == null || !long.TryParse(xChild.Value.Trim(), out fileSize))
						continue;


					// zip size
					xChild = childList.FirstOrDefault((x) => { return string.Compare(x.Name.LocalName, "zipsize", StringComparison.OrdinalIgnoreCase) == 0; });

					long fileZipSize;

					// Zip size is optional; -1 marks it as unknown.
					if (xChild == null || !long.TryParse(xChild.Value.Trim(), out fileZipSize))
						fileZipSize = -1;

					// date
					xChild = childList.FirstOrDefault((x) => { return string.Compare(x.Name.LocalName, "date", StringComparison.OrdinalIgnoreCase) == 0; });

					DateTime fileDate;
					var fi = new DateTimeFormatInfo();

					// Catalogue dates without a zone are taken as UTC; entries without a parseable
					// date are dropped.
					if (xChild == null || !DateTime.TryParse(xChild.Value.Trim(), fi, DateTimeStyles.AssumeUniversal, out fileDate))
						continue;

					// version
					xChild = childList.FirstOrDefault((x) => { return string.Compare(x.Name.LocalName, "version", StringComparison.OrdinalIgnoreCase) == 0; });

					if (xChild == null)
						continue;

					var versionParts = xChild.Value.Trim().Split('.');

					uint majorVer;
					uint minorVer;

					uint fileVersion;

					if (versionParts.Length != 2 || !uint.TryParse(versionParts[0], out majorVer) || !uint.TryParse(versionParts[1], out minorVer))
						continue;

					// Major version goes in the high 16 bits and minor in the low 16, so comparing
					// the packed value orders versions correctly; "2.5" gives (2 << 16) + 5 =
					// 131077. A minor above 65535 would spill into the major part.
					fileVersion = (majorVer << 16) + minorVer;

					// minimum db version
					xChild = childList.FirstOrDefault((x) => { return string.Compare(x.Name.LocalName, "dbversion", StringComparison.OrdinalIgnoreCase) == 0; });

					if (xChild == null)
						continue;

					uint fileDBVersion;

					// A database version of 0 is rejected because the first released version is 1.
					if (!uint.TryParse(xChild.Value.Trim(), out fileDBVersion) || fileDBVersion < 1)
						continue;
				
					// Replace slashes with CRLFs	(saves space)
					if (fileName.IndexOf('/') > 0)
						fileName = string.Join("\r\n", fileName.Split('/'));

					// create a new network file 
					T f = new T()
					{
						Id = fileId,
						Name = fileName,
						Description = fileDescription,
						Url = fileUrl,
						Size = fileSize,
						ZipSize = fileZipSize,
						Date = fileDate,
						Version = fileVersion,
						DBVersion = fileDBVersion,
					};

					// add file to a list
					list.Add(f);
				}

			}
			catch
			{
				// Any parse failure discards every entry already collected, so callers get either
				// the full catalogue or an empty list, never a partial one.
				list.Clear();
			}

			// sort by name
			list.Sort((f1, f2) => { return string.Compare(f1.Name, f2.Name, StringComparison.OrdinalIgnoreCase); });
			
			return list;
		}

		// Load the road network files list
		// returns list
		protected static List<T> LoadList(IsolatedStorageFileStream stream)
		{
			string xml;

			using (var reader = new StreamReader(stream))
			{
				xml = reader.ReadToEnd();
			}

			// read XML from stream
			var doc = XDocument.Parse(xml);

			var xRoot = doc.Root;

			// we need a valid XML document with <contents> tag
			if (xRoot == null || string.Compare(xRoot.Name.LocalName, "Contents", StringComparison.OrdinalIgnoreCase) != 0)
				throw new XmlException();

			// list
			List<T> list = new List<T>();

			// iterate through nodes (list of roadNetworkFiles)
			var xNode = xRoot.FirstNode;

			// Loop threough nodes
			while (xNode != null)
			{
				if (xNode.NodeType != XmlNodeType.Element)
				{
					xNode = xNode.NextNode;
					continue;
				}
				
				if ((xRoot = xNode as XElement) == null)
				{
					xNode = xNode.NextNode;
					continue;
				}

				// Advance before parsing so the loop always moves forward even when CreateFromXML
				// returns null.
				xNode = xNode.NextNode;

				// get road network from Xelement
				T network = CreateFromXML(xRoot);

				if (network != null)
				{
					list.Add(network);
				}
			}

			return list;
		}


		// saves given roadNetworkList to the stream
		protected static void SaveList(IList<T> files, IsolatedStorageFileStream stream)
		{
			var sb = new StringBuilder(1024 * files.Count);

			sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
			sb.Append("<Contents>\r\n");

			foreach (var file in files)
			{
				sb.Append(file.ToXml()).Append("\r\n");
			}

			sb.Append("</Contents>");

			using (var writer = new StreamWriter(stream))
			{
				writer.Write(sb.ToString());
			}
		}

		// Reads XML data from isolated storage
		public bool LoadRoadNetworksList()
		{
			var res = Files;

			bool success = true;

			// if road networks are already loaded there is nothing to do
			if (res != null)
				return success;

			lock (_LockObject)
			{
				// a load that ran while this one waited for the lock leaves nothing to do
				if (Files != null)
					return success;

				using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
				{
					IsolatedStorageFileStream fs = null;
					try
					{
						if (isoStore.FileExists(ROAD_NETWORKS_FILENAME))	// read existed XML cache of road networks
						{
							fs = isoStore.OpenFile(ROAD_NETWORKS_FILENAME, FileMode.Open, FileAccess.Read);

							res = LoadList(fs);
						}
						else // create a new cache
						{
							res = new List<T>();

							// Writing an empty list right away means the next start finds a
							// readable file instead of a missing one.
							fs = isoStore.OpenFile(ROAD_NETWORKS_FILENAME, FileMode.Create, FileAccess.Write);

							SaveList(res, fs);
						}

						// Register for future events
						foreach (var file in res)
						{
							file.CommunicationCompleted += OnCommunicationCompleted;
							file.UpdateCompleted += OnFileUpdateCompleted;
						}
					}
					catch
					{
						// On failure the manager still ends up with an empty, non-null list, so
						// later calls see it as loaded.
						if (res == null)
							res = new List<T>();
						else
							res.Clear();

						success = false;
					}
					finally
					{
						if (fs != null)
							fs.Close();

						Files = res;
						_PendingChanges = false;
					}
				}
			}

			UpdateViewModels(ChangeType.Loaded, null);

			return success;
		}

		public bool LoadRoadNetworksList(string webXml)
		{
			var res = Files;

			bool success = true;

			// if road networks are already loaded there is nothing to do
			if (res != null)
				return success;

			lock (_LockObject)
			{
				// a load that ran while this one waited for the lock leaves nothing to do
				if (Files != null)
					return success;

				res = RoadNetworkManager<T>.GetDownloadList(webXml);

				// Register for future events
				foreach (var file in res)
				{
					file.CommunicationCompleted += OnCommunicationCompleted;
					file.UpdateCompleted += OnFileUpdateCompleted;
				}

				Files = res;
				_PendingChanges = false;
			}

			UpdateViewModels(ChangeType.Loaded, null);

			return success;
		}

		// Save XML data to application isolated storage
		public bool SaveRoadNetworksList()
		{
			var roadNetworkList = Files;

			bool success = true;

			lock (_LockObject)
			{
				if (roadNetworkList != null)
				{
					using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
					{
						IsolatedStorageFileStream fs =  null;

						try
						{
							fs = isoStore.OpenFile(ROAD_NETWORKS_FILENAME, FileMode.Create, FileAccess.Write);

							SaveList(roadNetworkList, fs);
							_PendingChanges = false;
						}
						catch
						{
							success = false;
						}
						finally
						{
							if (fs != null)
								fs.Close();
						}
					}
				}
				else
					success = false;
			}

			return success;
		}


		// Takes list of files (downloaded XML list)
		// marks files of current list that have newer versions available
		// Returns true if any updates are available
		public bool CheckUpdates(IEnumerable<T> list)
		{
			bool hasUpdates = false;

			foreach (var file in list)
			{
				// Only files already in the list with a lower version are marked; catalogue
				// entries with new ids are ignored. Files must not be null here.
				var existing = Files.FirstOrDefault(f => f.Id == file.Id && f.Version < file.Version);

				if (existing != null)
				{
					existing.SetUpdateRequired(true, file);
					hasUpdates = true;
				}
			}

			return hasUpdates;
		}

		// Loads collection from binary files	
		public bool LoadFromBinaryFiles(IEnumerable<T> files)
		{
			bool success = true;

			if (files == null)
				return success;

			var list = new List<OSMRoadNetwork>();

			bool loaded;
			using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
			{
				foreach (var file in files)
				{
					var roadnetwork = new OSMRoadNetwork()
					{
						Id = file.Id,
						Name = file.Name,
						FileName = file.FileName
					};
					
					if ((loaded = roadnetwork.Load(isoStore)))
					{
						list.Add(roadnetwork);
					}
					else
					{
						file.SetLoadFailed();
						// loaded is false in this branch, so this always clears the update flag.
						file.UpdateRequired = loaded;
					}

					// One failed file makes the overall result false, but the networks that did
					// load are still reported.
					success &= loaded;
				}
			}

			if (!success)
				SaveRoadNetworksList();

			RaiseDataReadyEvent(list, success, false);

			return success;
		}

		// triggers when file is downloaded, on the download's thread; the network is loaded there
		// before the handlers after this one (the screen's) hear of the download
		protected void OnCommunicationCompleted(Object sender, CommunicationCompletedEventArgs e)
		{
			// check result
			if (e.Status == CommunicationStatus.Success)
			{
				// get file object
				var file = sender as T;
				bool success;

				// parse the download on its own thread
				var roadnetwork = new OSMRoadNetwork()
				{
					Id = file.Id,
					Name = file.Name,
					FileName = file.FileName
				};

				using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
					success = roadnetwork.Load(isoStore);

				if (!success)
					OnBadRoadNetworkDetected(this, file.Id);

				// and fire another event; calling gets true only if GeoData objects loaded successfully
				RaiseDataReadyEvent((success ? new OSMRoadNetwork[] { roadnetwork } : null), success, true);
			}
			else
			{
				RaiseDataReadyEvent(null, false, true);
			}
		}


		// a network that does not load after its download, or that detection finds bad during a drive:
		// its file is switched off with its error
		public void OnBadRoadNetworkDetected(Object sender, Guid id)
		{
			var file = Files?.FirstOrDefault(f => f.Id == id);

			if (file != null)
			{
				file.SetLoadFailed();
				SaveRoadNetworksList();
			}
		}

		// saves pending changes in another thread when communication is idle
		public async void OnCommunicationIdle(Object sender, EventArgs e)
		{
			if (_PendingChanges)
			{
				// Saving takes the manager lock, so it runs off the calling thread to avoid
				// blocking it.
				await Task<bool>.Run(() =>
				{
					return SaveRoadNetworksList();
				});
			}
		}

		// event of file updates
		public void OnFileUpdateCompleted(Object sender , bool e)
		{
			// check result
			if (e)
			{
				// Only successful updates mark the list dirty; it is written later when
				// communication goes idle. A save that is running finishes first, so it does not
				// clear the mark.
				lock (_LockObject)
					_PendingChanges = true;
			}
		}

		// check if given file exists in Files
		public bool FileExists(T file)
		{
			return (Files != null && Files.Contains(file));
		}

		// check if given GUID exists in Files
		public bool FileExists(Guid id)
		{
			return (Files != null && Files.Any((f) => { return f.Id == id; }));
		}


		// adds new file to collection
		public void AddRoadNetworkFile(T file)
		{
			if (file == null)
				return;

			lock (_LockObject)
			{
				// Files must already be loaded; this throws if the list is still null.
				Files.Add(file);
				_PendingChanges = true;

				// Register for future events
				file.CommunicationCompleted += OnCommunicationCompleted;
				file.UpdateCompleted += OnFileUpdateCompleted;

				IterateViewModels((vm) => { vm.OnDataContextChange(ChangeType.Added, file); });
			}
		}


		// removes given file from collection and deletes binary file for this roadnetwork
		public void RemoveRoadNetworkFile(T file)
		{
			if (file == null)
				return;

			lock (_LockObject)
			{
				if (Files.Remove(file))
				{
					_PendingChanges = true;

					// Unregister for events
					file.CommunicationCompleted -= OnCommunicationCompleted;
					file.UpdateCompleted -= OnFileUpdateCompleted;

					IterateViewModels((vm) => { vm.OnDataContextChange(ChangeType.Deleted, file); });

					using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
					{

						try
						{
							// The binary file is deleted after the entry is removed, and a failure
							// to delete is ignored, so the list never points at a deleted file.
							if (isoStore.FileExists(file.FileName))
							{
								isoStore.DeleteFile(file.FileName);
							}
						}
						catch
						{
						}
					}
				}
			}
		}


		// call if something wrong happens at cache
		public void ResetState()
		{
			lock (_LockObject)
			{
				if (Files != null)
				{
					foreach (var f in Files)
					{
						f.CommunicationCompleted -= OnCommunicationCompleted;
						f.UpdateCompleted -= OnFileUpdateCompleted;
					}

					Files.Clear();
					// Setting Files to null lets the next LoadRoadNetworksList call read the list
					// again.
					Files = null;
				}
			}
		}

		// raises manager's DataReady event
		protected void RaiseDataReadyEvent(IEnumerable<OSMRoadNetwork> roadNetworks, bool success, bool online)
		{
			var ev = DataReady;

			if (ev != null)
			{
				RoadNetworkDataReadyEventArgs args = new RoadNetworkDataReadyEventArgs();
				args.RoadNetworks = roadNetworks;
				args.Success = success;
				args.Online = online;

				// Each handler is called in turn with the same args object, so a change one
				// handler makes to it is seen by the handlers after it.
				foreach (var f in ev.GetInvocationList())
				{
					((EventHandler<RoadNetworkDataReadyEventArgs>)f)(this, (args));
				}
			}
		}
	}
}
