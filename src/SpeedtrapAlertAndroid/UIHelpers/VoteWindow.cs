using System;
using Android.App;
using Android.Support.V7.App;
using BraveRia.SpeedtrapAlert.Communication;
using BraveRia.SpeedtrapAlert.Speedtraps;
using BraveRia.SpeedtrapAlert.Warning;
using SpeedtrapAlertAndroid.Communication;
using SpeedtrapAlertAndroid.Warning;

namespace SpeedtrapAlertAndroid.UIHelpers
{
	/// <summary>
	/// The vote on a passed realtime camera (layout vote_window): shown over the activity while the
	/// warning system offers the vote and closed when the vote ends; a like or dislike is sent to
	/// the server as POI feedback.
	/// </summary>
	public class VoteWindow : IDisposable
	{
		protected Activity _Activity;
		protected WarningSystem _WarningSystem;
		protected AlertDialog _Dialog;
		protected Speedtrap _Speedtrap;

		public VoteWindow(Activity activity, WarningSystem warningSystem)
		{
			_Activity = activity;
			_WarningSystem = warningSystem;
			warningSystem.SpeedtrapVoting += OnSpeedtrapVoting;
		}

		public void Dispose()
		{
			_WarningSystem.SpeedtrapVoting -= OnSpeedtrapVoting;
			Close();
		}

		/// <summary>
		/// Nothing opens the vote for the camera, NoVoting ends it.
		/// </summary>
		protected void OnSpeedtrapVoting(object sender, SpeedtrapVotingEventArgs e)
		{
			_Activity.RunOnUiThread(() =>
			{
				if (e.EventType == SpeedtrapVotingEvent.Nothing)
					Show(e.Speedtrap);
				else if (e.Speedtrap == _Speedtrap)
					Close();
			});
		}

		protected void Show(Speedtrap speedtrap)
		{
			Close();
			_Speedtrap = speedtrap;

			var view = _Activity.LayoutInflater.Inflate(Resource.Layout.vote_window, null);
			view.FindViewById(Resource.Id.button_like).Click += (sender, e) => Vote(SpeedtrapFeedbackType.Confirmed);
			view.FindViewById(Resource.Id.button_dislike).Click += (sender, e) => Vote(SpeedtrapFeedbackType.NotHere);
			view.FindViewById(Resource.Id.button_close).Click += (sender, e) => Close();
			_Dialog = new AlertDialog.Builder(_Activity).SetTitle(speedtrap.Alert?.Name).SetView(view).Show();
		}

		protected void Vote(SpeedtrapFeedbackType feedbackType)
		{
			App.Current.CommunicationSystem.AddClient(new POIFeedbackClient(App.Current.RadarSourcesManager.ServerUrl, _Speedtrap, feedbackType));
			Close();
		}

		protected void Close()
		{
			_Dialog?.Dismiss();
			_Dialog = null;
			_Speedtrap = null;
		}
	}
}
