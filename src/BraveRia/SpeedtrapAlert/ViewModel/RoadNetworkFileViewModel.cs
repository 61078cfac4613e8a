/*
 * Presents one road-network file model as bindable properties, with formatted size, version, date
 * and download progress text. OnDataContextChange copies the descriptive fields only on the
 * initial value, the state fields on the initial value or a state change, and the progress
 * counters on download progress. Setters raise a notification only on a real change, and several
 * also raise the formatted properties derived from them. FormatSize turns byte counts into text
 * with units from the static SizeUnits table. DisplayFormat chooses how SizeFormatted is built.
 */
using System;
using System.ComponentModel;

using BraveRia.Mvvm;
using BraveRia.SpeedtrapAlert.RoadNetwork;

namespace BraveRia.SpeedtrapAlert.ViewModel
{
   public class RoadNetworkFileViewModel : ViewModelBase
   {
      public const string NO_VALUE = "--";

      /// <summary>
      /// Shared by every instance; entry k labels the kth size range in FormatSize. A shorter array
      /// just drops the unit text, but a null array makes FormatSize throw.
      /// </summary>
      public static string [] SizeUnits;

      // generated properties
      public Guid Id { get; set; }
      // notifying properties
      protected bool _Active;
      protected String _Name;
      protected String _Description;      
      protected long _Size;
      protected long _ZipSize;
      protected uint _Version;
      protected DateTime _Date;
      protected long _BytesReceived;
      protected long _BytesUnzipped;
      protected long _BytesToDownload;
      protected RoadNetworkFileLoadState _LoadState;
      protected bool _UpdateRequired;
      protected bool _Unzipping;
      protected String _LastError;

      public bool Active
      {
         get => _Active;
         set
         {
            if (_Active != value)
            {
               _Active = value;
               NotifyPropertyChanged("Active");
            }
         }
      }
      public String Name
      {
         get => _Name;
         set
         {
            if (_Name != value)
            {
               _Name = value;
               NotifyPropertyChanged("Name");
            }
         }
      }
      public String Description
      {
         get => _Description;
         set
         {
            if (_Description != value)
            {
               _Description = value;
               NotifyPropertyChanged("Description");
            }
         }
      }
      public long Size
      {
         get => _Size;
         set
         {
            if(_Size != value)
            {
               _Size = value;
               NotifyPropertyChanged("Size");
               NotifyPropertyChanged("SizeFormatted");
            }
         }
      }
      public long ZipSize
      {
         get => _ZipSize;
         set
         {
            if (_ZipSize != value)
            {
               _ZipSize = value;
               NotifyPropertyChanged("ZipSize");
               NotifyPropertyChanged("SizeFormatted");
            }
         }
      }
      public UInt32 Version
      {
         get => _Version;
         set
         {
            if (_Version != value)
            {
               _Version = value;
               NotifyPropertyChanged("Version");
               NotifyPropertyChanged("FileInfoFormatted");
            }
         }
      }
      public DateTime Date
      {
         get => _Date;
         set
         {
            if(_Date != value)
            {
               _Date = value;
               NotifyPropertyChanged("Date");
               NotifyPropertyChanged("FileInfoFormatted");
            }
         }
      }
      public long BytesReceived
      {
         get => _BytesReceived;
         set
         {
            if (_BytesReceived != value)
            {
               _BytesReceived = value;
               // Only the progress text is announced, not BytesReceived itself.
               NotifyPropertyChanged("BytesReceivingProgress");
            }
         }
      }
      public long BytesUnzipped
      {
         get => _BytesUnzipped;
         set
         {
            if (_BytesUnzipped != value)
            {
               _BytesUnzipped = value;
               NotifyPropertyChanged("BytesUnzippingProgress");
            }
         }
      }
      public long BytesToDownload
      {
         get => _BytesToDownload;
         set
         {
            if (_BytesToDownload != value)
            {
               _BytesToDownload = value;
               // This does not refresh BytesReceivingProgress. OnDataContextChange therefore sets
               // this before BytesReceived, so a changed received count rebuilds the text with the
               // new total.
               NotifyPropertyChanged("BytesToDownload");
            }
         }
      }
      /// <summary>
      /// A plain property with no notification, so changing it after binding does not refresh
      /// SizeFormatted.
      /// </summary>
      public RoadNetworkFileDisplayFormat DisplayFormat { get; set; }
      public RoadNetworkFileLoadState LoadState
      {
         get => _LoadState;
         set
         {
            if (_LoadState != value)
            {
               _LoadState = value;
               NotifyPropertyChanged("LoadState");
               // The progress texts are null outside loading or updating, so a state change must
               // refresh them.
               NotifyPropertyChanged("BytesReceivingProgress");
               NotifyPropertyChanged("BytesUnzippingProgress");
            }
         }
      }
      /// <summary>
      /// No notification is ever raised for this name; a bound view learns of state changes only
      /// through LoadState.
      /// </summary>
      public bool IsDownloading
      {
         get => LoadState == RoadNetworkFileLoadState.Loading || LoadState == RoadNetworkFileLoadState.Updating;
      }
      /// <summary>
      /// The value is set after LoadState in OnDataContextChange, so this check sees the new state.
      /// </summary>
      public bool UpdateRequired
      {
         get => _UpdateRequired;
         set
         {
            if (_UpdateRequired != value)
            {
               _UpdateRequired = value;
               // While Loading or Updating, a change is stored but not announced, and the
               // LoadState setter does not announce it later.
               if (LoadState != RoadNetworkFileLoadState.Loading && LoadState != RoadNetworkFileLoadState.Updating)
               {
                  NotifyPropertyChanged("UpdateRequired");
               }
            }
         }
      }

      public bool Unzipping
      {
         get => _Unzipping;
         set
         {
            if (_Unzipping != value)
            {
               _Unzipping = value;
               NotifyPropertyChanged("Unzipping");
            }
         }
      }
      public String LastError
      {
         get => _LastError;
         set
         {
            if (_LastError != value)
            {
               _LastError = value;
               NotifyPropertyChanged("LastError");
            }
         }
      }
      // format properties
      public String SizeFormatted
      {
         get
         {
            switch (DisplayFormat)
            {
               case RoadNetworkFileDisplayFormat.OnlyZipped:
                  return FormatSize(_ZipSize);

               case RoadNetworkFileDisplayFormat.OnlyUnzipped:
                  return FormatSize(_Size);

               default:
                  // Any other format shows both sizes, e.g. "zip 1.50 <unit1> (3.00 <unit1>)" for
                  // 1536 and 3072 bytes when SizeUnits has those entries.
                  return "zip " + FormatSize(_ZipSize) + " (" + FormatSize(_Size) + ")";
            }
         }
      }
      public String VersionFormatted
      {
         get
         {
            // The version keeps major in the high 16 bits and minor in the low 16. For example,
            // 131077 (2 << 16 | 5) gives "2.5".
            uint major = _Version >> 16, minor = _Version & 0xFFFF;

            return major.ToString() + "." + minor.ToString();
         }
      }
      public String FileInfoFormatted
      {
         // Starts with a space and uses the current culture's short date pattern ("d") for the
         // date.
         get => String.Format(" ver. {0} - {1:d}", VersionFormatted, _Date);
      }
      public String BytesReceivingProgress
      {
         // Null outside Loading and Updating, which is why the LoadState setter re-raises both
         // progress texts.
         get => LoadState != RoadNetworkFileLoadState.Loading && LoadState != RoadNetworkFileLoadState.Updating ? null : FormatSize(_BytesReceived) + " / " + FormatSize(_BytesToDownload);
      }
      public String BytesUnzippingProgress
      {
         // The unpacked size is the unzip total, so this reads BytesUnzipped against Size.
         get => LoadState != RoadNetworkFileLoadState.Loading && LoadState != RoadNetworkFileLoadState.Updating ? null : "unzip " + FormatSize(_BytesUnzipped) + " / " + FormatSize(_Size);
      }
      // context
      public override void OnDataContextChange(int changedValues, IModelDataContext value)
      {
         // DataContext must be a RoadNetworkFileBase, or the Id copy throws.
         RoadNetworkFileBase roadFile = DataContext as RoadNetworkFileBase;

         Id = roadFile.Id;
         ChangedValues = changedValues;
         if (changedValues == ModelPropertyChanged.CONTEXT_INITIAL_VALUE)
         {
            Name = roadFile.Name;
            Description = roadFile.Description;
            Size = roadFile.Size;
            ZipSize = roadFile.ZipSize;
            Version = roadFile.Version;
            Date = roadFile.Date;
         }
         if (changedValues == ModelPropertyChanged.CONTEXT_INITIAL_VALUE || changedValues == ModelPropertyChanged.PROP_STATE_CHANGED)
         {
            Active = roadFile.Active;
            LoadState = roadFile.LoadState;
            UpdateRequired = roadFile.UpdateRequired;
            Unzipping = roadFile.Unzipping;
            BytesToDownload = roadFile.BytesToDownload;
            BytesReceived = roadFile.BytesReceived;
            LastError = roadFile.LastError;
         }
         // Progress updates refresh only these three values; BytesToDownload keeps the value from
         // the last state change.
         if (changedValues == ModelPropertyChanged.PROP_DOWNLOAD_PROGRESS)
         {
            BytesReceived = roadFile.BytesReceived;
            BytesUnzipped = roadFile.BytesUnzipped;
            Unzipping = roadFile.Unzipping;
         }
      }
      // stuff
      public void SetActiveState(bool active)
      {
         _Active = active; // for emulation only!
      }
      /// <summary>
      /// Chooses the unit by range, formats numbers in the current culture, and puts the unit after
      /// a space. For example, 512 gives "512", 1536 gives "1.50", 5242880 gives "5.00", 52428800
      /// gives "50.0" and 524288000 gives "500". Sizes of 1048576000 and up are divided by
      /// 1048576000, so 2097152000 gives "2".
      /// </summary>
      protected static String FormatSize(long size)
      {
         // Negative sizes also fall into this first branch and print as plain byte counts.
         if (size < 1024)
            return size.ToString() + (SizeUnits.Length > 0 ? (" " + SizeUnits [0]) : "");
         else if (size < 1048576)
            return (size / 1024.0f).ToString("F2") + (SizeUnits.Length > 1 ? (" " + SizeUnits [1]) : "");
         else if (size < 1048576000)
         {
            // Within the third range, the number of decimals shrinks as the value grows: two below
            // 10, one below 100, none above.
            double s = size / 1048576.0f;
            if(s < 10)
               return s.ToString("F2") + (SizeUnits.Length > 2 ? (" " + SizeUnits[2]) : "");
            if (s < 100)
               return s.ToString("F1") + (SizeUnits.Length > 2 ? (" " + SizeUnits[2]) : "");

            return s.ToString("F0") + (SizeUnits.Length > 2 ? (" " + SizeUnits [2]) : "");
         }
         else
            return (size / 1048576000.0f).ToString("F0") + (SizeUnits.Length > 3 ? (" " + SizeUnits[3]) : "");
      }
   }
}
