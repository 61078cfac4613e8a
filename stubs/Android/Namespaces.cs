// Stand-in for the Android platform: TEMPORARY placeholders so that the namespaces the core library imports exist (issue 6 fills the stand-in).
namespace Android.Content { public abstract class Context { } }
namespace Android.Content.Res { public class Resources { } }
namespace Android.Locations { public class Location { } }
namespace Android.Media { public class AudioManager { } }
namespace Android.Net { public abstract class Uri { } }
namespace Android.Net.Wifi { public class WifiManager { } }
namespace Android.OS { public class Bundle { } }
namespace Android.Preferences { public class PreferenceManager { } }
namespace Android.Support.V4.App { public class Fragment { } }
namespace Android.Telephony { public class TelephonyManager { } }
namespace Android.Text { public class SpannableString { } }
