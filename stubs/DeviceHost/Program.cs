// Device host: stands in for the phone's user and screen. Runs the app on the platform stand-in (Android.StandIn.Device)
// and takes commands one a line from the command line, a script file (--script) or standard input, printing what happens.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.StandIn;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

static class Program
{
	const int SettleMilliseconds = 200;
	static int _Printed;

	static int Main(string[] args)
	{
		string data = "device-data", script = null;
		var commands = new List<string>();
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
			else if (args[i] == "--script" && i + 1 < args.Length) script = args[++i];
			else if (args[i] == "--locale" && i + 1 < args.Length) Device.LocaleName = args[++i];
			else commands.Add(args[i]);
		}
		Directory.CreateDirectory(data);
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.GetFullPath(data));
		Device.AppAssembly = typeof(SpeedtrapAlertAndroid.Resource).Assembly;
		SpeedtrapAlert.Billing.StoreBillingService.Install(new SpeedtrapAlert.Billing.StoreProduct(SpeedtrapAlertAndroid.Billing.BSystem.IAP_ID, "inapp", "Speedtrap Alert Pro", "All the features of Speedtrap Alert", 2990000, "EUR"));

		var lines = script != null ? File.ReadLines(script) : commands.Count > 0 ? commands : ReadInput();
		foreach (var line in lines.Select(l => l.Trim()).Where(l => l != "" && !l.StartsWith("#")))
		{
			Console.WriteLine("> " + line);
			try
			{
				Run(line);
			}
			catch (Exception e)
			{
				while (e is TargetInvocationException && e.InnerException != null)
					e = e.InnerException;
				Console.WriteLine($"! {e.GetType().Name}: {e.Message}");
				Console.Error.WriteLine(e.StackTrace);
			}
			PrintLog();
		}
		return 0;
	}

	static IEnumerable<string> ReadInput() { string line; while ((line = Console.ReadLine()) != null) yield return line; }

	static void Run(string line)
	{
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string Arg(int i) => i < words.Length ? words[i] : throw new ArgumentException($"{words[0]}: argument {i} is missing");
		int Row(int i) => i < words.Length ? int.Parse(words[i]) : -1;
		double? Number(int i) => i < words.Length ? double.Parse(words[i], System.Globalization.CultureInfo.InvariantCulture) : (double?)null;
		switch (words[0])
		{
			case "launch": Device.Launch(); break;
			case "open": Device.Open(Arg(1), words.Skip(2).Select(w => w.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "")); break;
			case "back": Device.Back(); break;
			case "stop": Device.Stop(); break;
			case "screen": Settle(); PrintScreen(); return;
			case "tap": Tap(View(Arg(1), Row(2))); break;
			case "check": Tap(View(Arg(1), Row(2)) as CompoundButton ?? throw new ArgumentException(words[1] + " is not checkable")); break;
			case "drag": if (!Device.Drag(View(Arg(1)) as RecyclerView ?? throw new ArgumentException(words[1] + " is not a list"), int.Parse(Arg(2)), int.Parse(Arg(3)))) Console.WriteLine("  (nothing happens)"); break;
			case "longtap": if (!View(Arg(1), Row(2)).PerformLongClick()) Console.WriteLine("  (nothing happens)"); break;
			case "type": ((View(Arg(1)) as TextView) ?? throw new ArgumentException(words[1] + " holds no text")).Text = line.Split(' ', 3).ElementAtOrDefault(2) ?? ""; break;
			case "menu": if (!Device.SelectMenuItem(Arg(1))) Console.WriteLine("  (nothing happens)"); break;
			case "button": (Device.TopDialog ?? throw new InvalidOperationException("No dialog is shown")).Press(Enum.Parse<DialogButtonType>(Arg(1), true)); break;
			case "result": Device.AnswerDocument(Arg(1)); break;
			case "fix": Device.Fix(Number(1).Value, Number(2).Value, Number(3), Number(4), Number(5)); Device.RunPending(); return;
			case "drive":
				foreach (var fix in File.ReadLines(Arg(1)).Where(l => l.Trim() != "" && !l.StartsWith("#")))
				{
					Console.WriteLine("  fix " + fix.Trim());
					Run("fix " + string.Join(' ', fix.Split(new[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries)));
					PrintLog();
				}
				break;
			case "wait": Device.Pump(int.Parse(Arg(1))); return;
			case "broadcast": Device.Broadcast(Arg(1), Arg(2)); break;
			case "grant": Device.Permissions.Add(Arg(1)); break;
			case "revoke": Device.Permissions.Remove(Arg(1)); break;
			case "notification":
				var n = Device.Notifications.TryGetValue(int.Parse(Arg(1)), out var shown) ? shown : throw new ArgumentException("No notification " + words[1]);
				(words.Length > 2 ? n.Actions[int.Parse(words[2])].Intent : n.ContentIntent).Send();
				break;
			case "widget":
				var views = Device.Widgets.FirstOrDefault(w => w.Key.EndsWith("." + Arg(1))).Value ?? throw new ArgumentException("No widget " + words[1]);
				views.ClickIntents[Device.ResourceId("Id", Arg(2))].Send();
				break;
			default: throw new ArgumentException("Unknown command " + words[0]);
		}
		Settle();
	}

	static void Settle() => Device.Pump(SettleMilliseconds);

	static View View(string name, int row = -1) => Device.FindView(name, row) ?? throw new ArgumentException($"No view {name}{(row >= 0 ? " in row " + row : "")} on the screen");

	static void Tap(View view)
	{
		if (!view.Enabled || !view.Clickable || view.Visibility != ViewStates.Visible)
			Console.WriteLine("  (not clickable)");
		else
			view.PerformClick();
	}

	static void PrintLog()
	{
		var log = Device.Log;
		for (; _Printed < log.Count; _Printed++)
			Console.WriteLine("  * " + log[_Printed]);
	}

	static void PrintScreen()
	{
		if (Device.Popup is PopupMenu popup)
		{
			Console.WriteLine("  popup menu: " + string.Join(", ", Enumerable.Range(0, popup.Menu.Size()).Select(popup.Menu.GetItem).Where(i => i.IsVisible).Select(i => $"{Device.ResourceName(i.ItemId, "Id")} \"{i.Title}\"")));
			return;
		}
		if (Device.TopDialog is Android.Support.V7.App.AlertDialog dialog)
		{
			Console.WriteLine($"  dialog \"{dialog.Title}\"" + (dialog.Message != null ? $": {dialog.Message}" : ""));
			if (dialog.View != null)
				PrintView(dialog.View, 2);
			foreach (var which in Enum.GetValues<DialogButtonType>().Where(b => dialog.ButtonText(b) != null))
				Console.WriteLine($"    [{which.ToString().ToLower()}] {dialog.ButtonText(which)}");
			return;
		}
		var activity = Device.TopActivity;
		if (activity == null)
		{
			Console.WriteLine("  (home screen)");
			return;
		}
		Console.WriteLine($"  {activity.GetType().Name} \"{activity.Title}\"");
		PrintView(Device.ContentOf(activity), 2);
		var items = Device.MenuOf(activity) is IMenu menu ? Enumerable.Range(0, menu.Size()).Select(menu.GetItem).Where(i => i.IsVisible).ToList() : new List<IMenuItem>();
		if (items.Count > 0)
			Console.WriteLine("    menu: " + string.Join(", ", items.Select(i => $"{Device.ResourceName(i.ItemId, "Id") ?? i.ItemId.ToString()} \"{i.Title}\"")));
	}

	static void PrintView(View v, int depth)
	{
		var name = Device.NameOf(v);
		var text = v is CompoundButton b && b.Text == "" ? null : v is TextView t ? t.Text : v is Toolbar bar ? bar.Title : null;
		bool show = name != null || !string.IsNullOrEmpty(text);
		var indent = new string(' ', depth * 2);
		if (show)
			Console.WriteLine(indent + (name ?? "-") + " " + v.GetType().Name
				+ (text != null ? $" \"{text}\"" : "")
				+ (v is CompoundButton c ? (c.Checked ? " checked" : " unchecked") : "")
				+ (v is ProgressBar p ? $" {p.Progress}/{p.Max}" : "")
				+ (v is ImageView i && i.Bitmap != null ? $" image {i.Bitmap.Width}x{i.Bitmap.Height}" : "")
				+ (v.Visibility != ViewStates.Visible ? " " + v.Visibility.ToString().ToLower() : "")
				+ (!v.Enabled ? " disabled" : ""));
		if (v.Visibility == ViewStates.Gone)
			return;
		if (v is RecyclerView list)
		{
			var rows = Device.Rows(list);
			for (int r = 0; r < rows.Count; r++)
			{
				Console.WriteLine($"{indent}  [{r}]");
				PrintView(rows[r].ItemView, depth + 2);
			}
		}
		else if (v is ViewGroup group)
			for (int k = 0; k < group.ChildCount; k++)
				PrintView(group.GetChildAt(k), show ? depth + 1 : depth);
	}
}
