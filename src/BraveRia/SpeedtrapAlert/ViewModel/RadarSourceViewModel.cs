/*
 * Mirrors one RadarSource model as bindable properties, where each setter raises a change
 * notification only when the value really differs. OnDataContextChange copies fields in groups
 * chosen by the change code: the initial value copies every group, and each other code refreshes
 * just its own group (connection, state, data or busy). Url and SourceType are read only on the
 * initial value. SourceTypeFormatted and LastUpdatedFormatted turn the type and date into display
 * text, using the static DBTypeLabels table and NO_VALUE.
 */
using System;
using System.ComponentModel;

using BraveRia.Mvvm;
using BraveRia.SpeedtrapAlert.App;
using BraveRia.SpeedtrapAlert.RadarSources;

namespace BraveRia.SpeedtrapAlert.ViewModel
{
   public class RadarSourceViewModel : ViewModelBase
   {
      /// <summary>
      /// Shown by LastUpdatedFormatted while LastUpdated still holds DateTime.MinValue, the default
      /// before any update.
      /// </summary>
      public const string NO_VALUE = "--";

      /// <summary>
      /// Shared by all instances and must hold at least five labels before SourceTypeFormatted is
      /// read for the personal, listed speedcam, file, OneDrive or GDrive types. Otherwise the
      /// index throws.
      /// </summary>
      public static string[] DBTypeLabels;

      // generated properties
      public Guid Id { get; set; }
      // notifying propertie
      protected String _Name;
      protected String _Description;
      protected String _Credits;
      protected RadarSourceType _SourceType;
      protected String _Url;
      protected int _TotalSpeedtraps;
      protected int _ActiveSpeedtraps;
      protected DateTime _LastUpdated;
      protected bool _Active;
      protected bool _LastUpdateFail;
      protected bool _Downloading;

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

      public String Credits
      {
         get => _Credits;
         set
         {
            if (_Credits != value)
            {
               _Credits = value;
               NotifyPropertyChanged("Credits");
            }
         }
      }

      /// <summary>
      /// Announces only SourceTypeFormatted, not SourceType itself, since the formatted text is
      /// what depends on the type.
      /// </summary>
      public RadarSourceType SourceType
      {
         get => _SourceType;
         set
         {
            if (_SourceType != value)
            {
               _SourceType = value;
               NotifyPropertyChanged("SourceTypeFormatted");
            }
         }
      }
      
      /// <summary>
      /// Also announces SourceTypeFormatted, because the Online and DeviceStorage types show the
      /// Url as their text.
      /// </summary>
      public String Url
      {
         get => _Url;
         set
         {
            if (_Url != value)
            {
               _Url = value;
               NotifyPropertyChanged("SourceTypeFormatted");

            }
         }
      }

      /// <summary>
      /// Maps the type to text. Online with Url "x" gives "x", FileStorageZip gives
      /// DBTypeLabels[2], GDrive gives DBTypeLabels[4], and any type not listed gives null.
      /// </summary>
      public String SourceTypeFormatted
      {
         get
         {
            switch (_SourceType)
            {
               case RadarSourceType.Online:
               case RadarSourceType.DeviceStorage: return Url;

               case RadarSourceType.Personal: return DBTypeLabels[0];

               case RadarSourceType.SpeedcamOnlineRusIgo8ExVer1:
               case RadarSourceType.SpeedcamOnlineKzIgo8ExVer1:
               case RadarSourceType.SpeedcamOnlineGeIgo8ExVer1:
               case RadarSourceType.RusAdditionalIgo8ExVer1:
               case RadarSourceType.FranceIgo8ExVer1:
               case RadarSourceType.FranceOfflineRealtimesIgo8ExVer1:
               case RadarSourceType.ItalyIgo8ExVer1:
               case RadarSourceType.BelgiumIgo8ExVer1:
               case RadarSourceType.IsraelIgo8ExVer1: return DBTypeLabels [1];

               case RadarSourceType.FileStorage:
               case RadarSourceType.FileStorageZip: return DBTypeLabels[2];

               case RadarSourceType.OneDrive: return DBTypeLabels[3];

               case RadarSourceType.GDrive: return DBTypeLabels[4];

               default: return null;
            }
         }
      }
      
      public int TotalSpeedtraps
      {
         get => _TotalSpeedtraps;
         set
         {
            if (_TotalSpeedtraps != value)
            {
               _TotalSpeedtraps = value;
               NotifyPropertyChanged("TotalSpeedtraps");
            }
         }
      }
      public int ActiveSpeedtraps
      {
         get => _ActiveSpeedtraps;

         set
         {
            if (_ActiveSpeedtraps != value)
            {
               _ActiveSpeedtraps = value;
               NotifyPropertyChanged("ActiveSpeedtraps");
            }
         }
      }
      /// <summary>
      /// LastUpdatedFormatted is derived from this date, so both names are raised.
      /// </summary>
      public DateTime LastUpdated
      {
         get => _LastUpdated;
         set
         {
            if (_LastUpdated != value)
            {
               _LastUpdated = value;
               NotifyPropertyChanged("LastUpdated");
               NotifyPropertyChanged("LastUpdatedFormatted");
            }
         }
      }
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
      public bool LastUpdateFail
      {
         get => _LastUpdateFail;
         set
         {
            if (_LastUpdateFail != value)
            { 
               _LastUpdateFail = value;
               NotifyPropertyChanged("LastUpdateFail");
            }
         }
      }

      public bool Downloading
      {
         get => _Downloading;
         set
         {
            if(_Downloading != value)
            {
               _Downloading = value;
               NotifyPropertyChanged("Downloading");
            }
         }
      }

      public string LastUpdatedFormatted
      {
         // The "g" format gives the general short date and time in the current culture.
         get => _LastUpdated == DateTime.MinValue ? NO_VALUE : _LastUpdated.ToString("g");
      }

      public override void OnDataContextChange(int changedValues, IModelDataContext value)
      {
         // DataContext must be a RadarSource; otherwise source is null and the next line throws.
         // Id is copied on every call, whatever the code.
         RadarSource source = DataContext as RadarSource;

         Id = source.Id;
         // Codes are matched by equality, so one call applies only the group for its single code,
         // except the initial value, which applies every group.
         if (changedValues == ModelPropertyChanged.CONTEXT_INITIAL_VALUE || changedValues == ModelPropertyChanged.PROP_CONNECTION_UPDATE)
         {
            Active = source.Active;
         }
         if (changedValues == ModelPropertyChanged.CONTEXT_INITIAL_VALUE || changedValues == ModelPropertyChanged.PROP_STATE_CHANGED)
         {
            ActiveSpeedtraps = source.ActiveSpeedtraps;
            TotalSpeedtraps = source.TotalSpeedtraps;
            LastUpdated = source.LastUpdated;
            // The failure flag is derived, not copied: it is true exactly when the model's
            // LastError is non-empty.
            LastUpdateFail = !String.IsNullOrEmpty(source.LastError);
         }
         if (changedValues == ModelPropertyChanged.CONTEXT_INITIAL_VALUE || changedValues == ModelPropertyChanged.PROP_DATA_CHANGED)
         {
            Name = source.Name;
            Credits = source.Credits;
            Description = source.Description;
         }
         if (changedValues == ModelPropertyChanged.CONTEXT_INITIAL_VALUE || changedValues == ModelPropertyChanged.PROP_BUSY)
         {
            Downloading = source.Downloading;
         }
         if (changedValues == ModelPropertyChanged.CONTEXT_INITIAL_VALUE)
         {
            Url = source.Url;
            SourceType = source.SourceType;
         }
      }

      // internals
      public void SetActiveState(bool active)
      {
         // Writes the field with no change notification, so a bound view still shows the old
         // Active value until something else raises it.
         _Active = active; // for emulation only!
      }
   }
}
