/*
 * Stores application settings as string key/value pairs in two places: string settings read and
 * write the executable's own configuration file, while boolean, numeric, enum and version settings
 * go through typed wrappers to a per-user Ext.config under LocalApplicationData. Ext.config begins
 * as a copy of the executable's configuration file. When a key is missing from Ext.config, it is
 * taken from that file on first read and saved into Ext.config. Each property call opens the file
 * again, and each setter saves it at once, so only the few plain fields and constants live in
 * memory. The start-with-Windows entry itself is kept in the current user's Run registry key
 * rather than in either file.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using DrataFen.Enums;
using Microsoft.Win32;
using DrataFen.Extensions;

namespace DrataFen.Config
{
	/// <summary>
	/// Nearly every member is static; Instance is the object through which the instance members,
	/// AppVersionString and PropertyChanged, can be reached.
	/// </summary>
	class AppConfig : INotifyPropertyChanged
	{
		public static AppConfig Instance = new AppConfig();
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raises PropertyChanged with the given name. None of the static setters below call it, so
		/// changes made through them send no notification.
		/// </summary>
		private void FireChange(string changed) {
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(changed));
		}
	  /// <summary>
	  /// Reads only the executable's configuration file, never Ext.config. The key must exist
	  /// there: the indexer yields null for an unknown key, and the .Value access then throws.
	  /// </summary>
	  private static string getValue(string key)
	  {
	   	return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[key].Value;
	  }
		//API coontrol
		public static readonly string ExtConfigPoint = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Fenêtre\Fenêtre Capture Tool\Ext.config";

		/**checks if the config file is valid */
		public static bool CheckIfValidConfig()
		{
			/**does the file exist?*/
			if (!File.Exists(ExtConfigPoint))
			{
				// A missing file is replaced by a fresh default copy and still counts as valid.
				CopyDefaultConfig();
				return true;
			}

			// Opening the mapped configuration parses the file, so malformed content throws here.
			// The one key is read only to force that load; its value is unused, and an absent key
			// gives null rather than an exception.
			try
			{
				var t = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap() { ExeConfigFilename = ExtConfigPoint }, ConfigurationUserLevel.None).AppSettings.Settings["show_preview_on_save"];
				return true;
			}
			catch (System.Exception)
			{
				/**does the file exist?*/
				if (File.Exists(ExtConfigPoint))
					File.Delete(ExtConfigPoint);

				// False means the unreadable file was deleted and every setting it held is back to
				// the defaults.
				CopyDefaultConfig();
				return false;
			}
		}

		/**recreates the ext. configuration file with the default config */
		public static void CopyDefaultConfig()
		{
			// CreateDirectory does nothing if the folder exists. It must run before the copy,
			// because File.Copy creates no folders.
			Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Fenêtre\Fenêtre Capture Tool\");
			// The source is the running application's own configuration file. File.Copy without
			// overwrite throws if Ext.config already exists, so every caller checks for or deletes
			// the file first.
			File.Copy(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, ExtConfigPoint);
		}

	 /// <summary>
	 /// Writes the executable's configuration file. The key must already be present, since nothing
	 /// is added here and the indexer gives null for an unknown key.
	 /// </summary>
	 private static void setValue(string key, string value) {
	   Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
	   config.AppSettings.Settings[key].Value = value;
	   // Save writes beside the executable, so the process needs write access to that folder.
	   config.Save();
	 }
	//ext config control
		private static string getValueExt(string key) {
			/**does the file exist?*/
			if (!File.Exists(ExtConfigPoint)) CopyDefaultConfig();

			// Opened afresh on each call, so a value saved by any earlier call is seen without a
			// cache.
			Configuration config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = ExtConfigPoint }, ConfigurationUserLevel.None);
			try {
				KeyValueConfigurationElement val =
					config.AppSettings.Settings[key];
				// A key present in the executable's configuration but absent from Ext.config is
				// copied across and saved. For example, the first read of such a key returns the
				// value from the executable's configuration, and later reads find it in
				// Ext.config.
				if (val == null || val.Value == null) {
					var v = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[key].Value;
					config.AppSettings.Settings.Add(key, v);
					config.Save();
					return v;
				}
				else {
					return val.Value;
				}
			}
			catch (System.Exception) {
				// Any exception while reading takes the same copy-and-save path as a missing key.
				var v = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[key].Value;
				config.AppSettings.Settings.Add(key, v);
				config.Save();
				return v;
			}
		}
		private static void setValueExt(string key, string value) {
			/**does the file exist?*/
			if (!File.Exists(ExtConfigPoint))
			{
				CopyDefaultConfig();
			}

			Configuration config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = ExtConfigPoint }, ConfigurationUserLevel.None);
			try {
				KeyValueConfigurationElement val =
					config.AppSettings.Settings[key];
				// Adds the key when absent, otherwise updates the existing element; both branches
				// save at once, so each setter call costs one file write.
				if (val == null || val.Value == null) {
					config.AppSettings.Settings.Add(key, value);
					config.Save();
				}
				else {
					config.AppSettings.Settings[key].Value = value;
					config.Save();

				}
			}
			catch (System.Exception) {
				config.AppSettings.Settings.Add(key, value);
				config.Save();
				return;
			}

		}

		//Value Wrapper
		private static uint getUint(string key) {
			// Values are kept as hexadecimal text without a prefix: "1e" reads as 30, and setUint
			// writes 30 back as "1e", so the pair round-trips.
			return Convert.ToUInt32(getValueExt(key), 16);
		}
		private static void setUint(string key, uint value) {
			setValueExt(key, Convert.ToString(value, 16));
		}
		private static int getInt(string key)
		{
			// Decimal is tried first and hex only if that fails: "12" reads as 12, while "1a"
			// fails as decimal and reads as 26. setInt always writes decimal, so text such as "10"
			// is always taken as ten, never sixteen.
			try
			{
				/**converts string to int*/
				return Convert.ToInt32(getValueExt(key));
			}
			catch(Exception)
			{
				return Convert.ToInt32(getValueExt(key), 16);
			}
		}
		private static void setInt(string key, int value) {
			setValueExt(key, value.ToString());
		}
		private static double getDouble(string key) {
			// Reading and writing both use the current culture, so the decimal separator in the
			// stored text follows the culture that was active when it was written.
			return Convert.ToDouble(getValueExt(key));
		}
		private static void setDouble(string key, double value) {
			setValueExt(key, value.ToString());
		}

		/// <summary>
		/// Never throws on bad text. Unparseable values fall back to 1280 for recording_scalex, 720
		/// for recording_scaley and 0 for any other key; the fallback is returned but not saved.
		/// </summary>
		private static int getInteger(string key) {
			if (int.TryParse(getValueExt(key), out int val))
				return val;
			else
			{
				if(key == "recording_scalex")
					return 1280; 
				else if(key == "recording_scaley")
					return 720;
				else
					return 0;
			}
		}
		private static void setInteger(string key, int value) {
			setValueExt(key, value.ToString());
		}
		/// <summary>
		/// Compares exactly with "True", the text setBool writes through Convert.ToString. Any
		/// other text, including lower-case "true" or an empty value, reads as false.
		/// </summary>
		private static bool getBool(string key) { return bool.TrueString == getValueExt(key); }
		private static void setBool(string key, bool value) { setValueExt(key, Convert.ToString(value)); }

		private static Version getVersionExt(string key) {

			if (!Version.TryParse(getValueExt(key), out Version val))
			{
				val = new Version(0, 0, 0, 0);
				setVersionExt(key, val);
			}
				
			return val;
		}

		private static void setVersionExt(string key, Version value) {
			setValueExt(key, value.ToString());
		}

        /**AppData\Local*/
        //--- Ext.config keys ---//

		public static bool auto_run
		{
			get 
			{
				// Looks in the current user's Run key; the result depends only on whether the
				// value exists, not on its content.
				using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
				{
					return regKey.GetValue("DrataFentureTool") != null;
				}
			}
			set
			{
				var regKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
				if (value)
				{
					// Stores the path of the running assembly, so the entry points to wherever the
					// executable is at the time of the call.
					regKey.SetValue("DrataFentureTool", Assembly.GetExecutingAssembly().Location);
				}
				else
				{
					// Passing false makes deleting an absent value a no-op instead of an
					// exception.
					regKey.DeleteValue("DrataFentureTool", false);
				}
				regKey.Dispose();
			}
		}

		public string AppVersionString
		{
			get
			{
				// An instance member, so it is reached through Instance; the text itself comes
				// from App.
				return App.VersionString;
			}
		}

		public static string defaultOrgName
		{
			// String settings such as this one are read and written only in the executable's
			// configuration file; their copies in Ext.config are never consulted.
			get { return getValue("defaultOrgName"); }
			set { setValue("defaultOrgName", value); }
		}

		// Indicates if we are in admin mode
		public static bool AdmingMode { get { return false; } }

		//-- Default configuration keys --//

		public static string defaultTeamName {
			get { return getValue("defaultTeamName"); }
			set { setValue("defaultTeamName", value); }
		}

		public static string defaultChannelName {
			get { return getValue("defaultChannelName"); }
			set { setValue("defaultChannelName", value); }
		}

		//-- Save options --//

		public static string localSavePath {
			get { return getValue("localSavePath"); }
			set { setValue("localSavePath", value); }
		}


        //-- Drawing Options --//

		public static string defaultFontName
		{
			get { return getValue("defaultFontName"); }
			set { setValue("defaultFontName", value); }
		}
		public static string default_drawing_color {
			get { return getValue("default_drawing_color"); }
			set { setValue("default_drawing_color", value); }
		}
		public static string default_text_color {
			get { return getValue("default_text_color"); }
			set { setValue("default_text_color", value); }
		}
		public static string default_textbackground_color {
			get { return getValue("default_textbackground_color"); }
			set { setValue("default_textbackground_color", value); }
		}
		public static string default_line_color {
			get { return getValue("default_line_color"); }
			set { setValue("default_line_color", value); }
		}
		public static string default_pencil_color {
			get { return getValue("default_pencil_color"); }
			set { setValue("default_pencil_color", value); }
		}


		//-- Saving Recordings --//

		public static string localRecordingsSavePath {
			get { return getValue("localRecordingsSavePath"); }
			set { setValue("localRecordingsSavePath", value); }
		}

		//-- Recordings options --//

		public static bool preview_sound {
			get { return getBool("preview_sound"); }
			set { setBool("preview_sound", value); }
		}

		public static bool enableBubbleOnClick
        {
			get { return getBool("enableBubbleOnClick"); }
			set { setBool("enableBubbleOnClick", value); }
        }

		public static bool show_drawing_options_for_recording {
			get { return getBool("show_drawing_options_for_recording"); }
			set { setBool("show_drawing_options_for_recording", value); }
		}
		public static bool background_updating {
			get { return getBool("background_updating"); }
			set { setBool("background_updating", value); }
		}
		public static bool record_audio {
			get { return getBool("record_audio"); }
			set { setBool("record_audio", value); }
		}
		public static bool record_input_audio {
			get { return getBool("record_input_audio"); }
			set { setBool("record_input_audio", value); }
		}
		public static string audio_input_device {
			get { return getValue("audio_input_device"); }
			set { setValue("audio_input_device", value); }
		}

		public static double input_audio_volume {
			get { return getDouble("input_audio_volume"); }
			set { setDouble("input_audio_volume", value); }
		}
		public static double output_audio_volume {
			get { return getDouble("output_audio_volume"); }
			set { setDouble("output_audio_volume", value); }
		}

		public static bool default_text_border {
			get { return getBool("default_text_border"); }
			set { setBool("default_text_border", value); }
		}
		public static bool default_text_background {
			get { return getBool("default_text_background"); }
			set { setBool("default_text_background", value); }
		}

		public static bool open_after_saving {
			get { return getBool("open_after_saving"); }
			set { setBool("open_after_saving", value); }
		}

		public static bool save_last_saved_folder {
			get { return getBool("save_last_saved_folder"); }
			set { setBool("save_last_saved_folder", value); }
		}

		//--- Preview Options ---//
		public static bool show_preview_on_save {
			get { return getBool("show_preview_on_save"); }
			set { setBool("show_preview_on_save", value); }
		}

		public static string last_saved_folder {
			get { return getValue("last_saved_folder"); }
			set { setValue("last_saved_folder", value); }
		}

		public static int default_text_size {
			get { return getInt("default_text_size"); }
			set { setInt("default_text_size", value); }
		}

		/// <summary>
		/// Plain text in the executable's configuration, separate from last_version, which is a
		/// parsed Version kept in Ext.config.
		/// </summary>
		public static string current_version {
			get { return getValue("current_version"); }
			set { setValue("current_version", value); }
		}

		public static int update_freq {
			get { return getInt("update_freq"); }
			set { setInt("update_freq", value); }
		}
	

		public static bool show_cursor {
			get { return getBool("show_cursor"); }
			set { setBool("show_cursor", value); }
		}

		public static bool allow_stop_start_recording {
			get { return getBool("allow_stop_start_recording"); }
			set { setBool("allow_stop_start_recording", value); }
		}

		public static string default_email_option {
			get { return getValue("default_email_option"); }
			set { setValue("default_email_option", value); }
		}
		/** do we send via outlook only */
		public static bool outlookdisabled { get; set; }

		public static bool preview_popup {
			get { return getBool("preview_popup"); }
			set { setBool("preview_popup", value); }
		}

		public static bool always_show_move_icon {
			get { return getBool("always_show_move_icon"); }
			set { setBool("always_show_move_icon", value); }
		}

		public static bool always_clipboard {
			get { return getBool("always_clipboard"); }
			set { setBool("always_clipboard", value); }
		}
		/// <summary>
		/// The enum is stored as its underlying number in hex and cast back without checking that
		/// the number names a defined member.
		/// </summary>
		public static OutputType output_type {
			get {
				return (OutputType)getUint("output_type");
			}

			set {
				setUint("output_type", (uint)value);
			}
		}
		public static RecordingQualityOption recording_quality {
			get {
				return (RecordingQualityOption)getUint("recording_quality");
			}

			set {
				setUint("recording_quality", (uint)value);
			}
		}

		public static bool show_image_on_preview {
			get { return getBool("show_image_on_preview"); }
			set { setBool("show_image_on_preview", value); }
		}

		public static bool autosave_region_capture
		{
			get { return getBool("autosave_region_capture"); }
			set { setBool("autosave_region_capture", value); }
        }

		public static bool scale_recordings
		{
			get { return getBool("scale_recordings");}
			set { setBool("scale_recordings", value); }
        }

        //- Drawing Options -//
        public static int email_mode = 1;
		public static int default_line_width {
			get { return getInt("default_line_width"); }
			set { setInt("default_line_width",value); }
		}

		/// <summary>
		/// Goes through getInteger, so bad stored text yields 1280 instead of throwing, unlike the
		/// getInt-based widths.
		/// </summary>
		public static int recording_scalex
        {
			get { return getInteger("recording_scalex"); }
			set { setInteger("recording_scalex", value); }
        }

		/// <summary>
		/// Same path as recording_scalex, falling back to 720.
		/// </summary>
		public static int recording_scaley
		{
			get { return getInteger("recording_scaley"); }
			set { setInteger("recording_scaley",value); }
		}

		public static int default_pencil_width {
			get { return getInt("default_pencil_width"); }
			set { setInt("default_pencil_width", value); }
		}

		/// <summary>
		/// Hex text as well: a quality of 90 is stored as "5a".
		/// </summary>
		public static uint jpeg_qual {
			get { return getUint("jpeg_qual"); }
			set { setUint("jpeg_qual", value); }
		}

		public static EImageFormat img_fmt {
			get { return (EImageFormat)getUint("img_fmt"); }
			set { setUint("img_fmt", (uint)value); }
		}

		public static GIFQuality gif_qual {
			get { return (GIFQuality)getUint("gif_qual"); }
			set { setUint("gif_qual", (uint)value); }
		}

		public static uint rec_fps {
			get { return getUint("rec_fps"); }
			set { setUint("rec_fps", value); }
		}

		public static float cap_delay {
			// Stored as whole tenths of a second in hex. Setting 1.25 gives 12.5, which is floored
			// to 12 and saved as "c"; reading gives back 12 / 10 = 1.2.
			get { return ((float)getUint("cap_delay")) / 10f; }
			set { setUint("cap_delay", (uint)Math.Floor(value * 10f)); }
		}
		public static float rec_delay {
			get { return ((float)getUint("rec_delay")) / 10f; }
			set { setUint("rec_delay", (uint)Math.Floor(value * 10f)); }
		}
		public static float cap_window_delay {
			// Same tenths encoding as cap_delay; the division promotes the uint to float.
			get { return getUint("cap_window_delay") / 10f; }
			set { setUint("cap_window_delay", (uint)Math.Floor(value * 10f)); }
		}


		public static bool cap_back_close {
			get { return getBool("cap_back_close"); }
			set { setBool("cap_back_close", value); }
		}
		public static bool cap_window_highlight {
			get { return getBool("cap_window_highlight"); }
			set { setBool("cap_window_highlight", value); }
		}

		public static bool auto_record {
			get { return getBool("auto_record"); }
			set { setBool("auto_record", value); }
		}


		public static bool first_boot {
			get { return getBool("first_boot"); }
			set { setBool("first_boot", value); }
		}

		public static bool use_cache {
			get { return getBool("use_cache"); }
			set { setBool("use_cache", value); }
		}

		public static bool reg_adv_edit {
			get { return getBool("reg_adv_edit"); }
			set { setBool("reg_adv_edit", value); }
		}


		public static Version last_version {
			get { return getVersionExt("last_version"); }
			set { setVersionExt("last_version", value); }
		}

		public static bool reg_rclick_back {
			get { return getBool("reg_rclick_back"); }
			set { setBool("reg_rclick_back", value); }
		}

		public static bool rec_mp4 {
			get { return getBool("rec_mp4"); }
			set { setBool("rec_mp4", value); }
		}
		/// <summary>
		/// Only a flag kept in Ext.config; the Run registry entry itself is read and written by
		/// auto_run.
		/// </summary>
		public static bool startup_withwindows
		{
			get{ return getBool("startup_withwindows"); }
			set{ setBool("startup_withwindows", value);}
		}

		public static bool open_minimized
		{
			get{ return getBool("open_minimized"); }
			set{ setBool("open_minimized", value);}
		}

		public static bool windowsstartup_adjustedbyuser
		{
			get{ return getBool("windowsstartup_adjustedbyuser"); }
			set{ setBool("windowsstartup_adjustedbyuser", value);}
		}

		public static bool show_file_path_in_windows_notification
		{
			get{ return getBool("show_file_path_in_windows_notification"); }
			set{ setBool("show_file_path_in_windows_notification", value);}
		}

		public static bool enable_outlook_remindmelater
		{
			get{ return getBool("enable_outlook_remindmelater"); }
			set{ setBool("enable_outlook_remindmelater", value);}
		}

		public static bool always_maximized
		{
			get{ return getBool("always_maximized"); }
			set{ setBool("always_maximized", value);}
		}

		public static bool dontremindoutlook
		{
			get{ return getBool("dontremindoutlook"); }
			set{ setBool("dontremindoutlook", value);}
		}

		//--- Release Date ---//
		public static string ReleaseDate {
			get{
				// Fixed text returned by code, not read from either configuration file.
				return "1-07-2022";
			}
		}
		
		public static string zalsavex_projects_folder
		{
			get{ return getValue("zalsavex_projects_folder"); }
			set{ setValue("zalsavex_projects_folder",value);}
		}

		public static string zalsavex_root_accounts_folder
		{
			get{ return getValue("zalsavex_root_accounts_folder"); }
			set{ setValue("zalsavex_root_accounts_folder",value);}
		}
		
		/// <summary>
		/// No setter, so this value changes only when the executable's configuration file is
		/// edited.
		/// </summary>
		public static string zalsavex_base_url
		{
			get {return getValue("zalsavex_base_url");}
		}

		public static string ffmpeg_download_url
		{
			get {return getValue("ffmpeg_download_url");}
		}
		
		public static string default_zalsavex_application
		{
			get{ return getValue("default_zalsavex_application"); }
			set{ setValue("default_zalsavex_application",value);}
		}

		public static string default_zalsavex_category
		{
			get{ return getValue("default_zalsavex_category"); }
			set{ setValue("default_zalsavex_category",value);}
		}

		public static string default_zalsavex_enviroment
		{
			get{ return getValue("default_zalsavex_enviroment"); }
			set{ setValue("default_zalsavex_enviroment",value);}
		}

		public static string default_zalsavex_description
		{
			get{ return getValue("default_zalsavex_description"); }
			set{ setValue("default_zalsavex_description",value);}
		}

		/// <summary>
		/// These three numbers are fixed in code and are not stored in either configuration file.
		/// </summary>
		public static int vnabcallapplication_solviviasupplierroleid{ get{ return 4; } }
		public static int vnabcallapplication_vnabsupportroleid{ get{ return 3; } }
		public static int vnabcallapplication_vnabfbuserid{ get{ return 2582; } }

		public static bool can_show_notifications
		{
			get{ return getBool("can_show_notifications"); }
			set{ setBool("can_show_notifications", value); }
		}
	}
}
