// Stand-in for MultiCharts: host services the plug-in calls (weekly sessions, data loader, serialization,
// registry, message box). Not the real libraries: plain versions that do the work from the stand-in's data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace PowerLanguage
{
	/// <summary> One weekly trading session: begins on a day at a time, ends on a day at a time. </summary>
	public class SessionObject
	{
		public DayOfWeek StartDay { get; set; }
		public TimeSpan StartTime { get; set; }
		public DayOfWeek EndDay { get; set; }
		public TimeSpan EndTime { get; set; }

		/// <summary> Length of the session (a week at most). </summary>
		public TimeSpan Duration
		{
			get
			{
				var d = TimeSpan.FromDays(((int)EndDay - (int)StartDay + 7) % 7) + EndTime - StartTime;
				return d > TimeSpan.Zero ? d : d + TimeSpan.FromDays(7);
			}
		}

		/// <summary> Time from the begin of the session that holds (or last began before) the given time to that time. </summary>
		public TimeSpan BeginOffsetToPast(DateTime time)
		{
			var begin = time.Date.AddDays(-(((int)time.DayOfWeek - (int)StartDay + 7) % 7)) + StartTime;
			return time - (begin > time ? begin.AddDays(-7) : begin);
		}
	}

	public class SessionList : List<SessionObject>
	{
		/// <summary> A session on each of the days from start to end (end at or before start: the next day). </summary>
		public static SessionList Daily(TimeSpan start, TimeSpan end, params DayOfWeek[] days)
		{
			var list = new SessionList();
			foreach (var d in days)
				list.Add(new SessionObject { StartDay = d, StartTime = start, EndDay = end > start ? d : (DayOfWeek)(((int)d + 1) % 7), EndTime = end });
			return list;
		}

		/// <summary> Index within the week of the session that holds the time (-1 when none); a time at a session's end (a bar's end) is in it. </summary>
		public int IndexOfSessionForDate(DateTime time) { return find(time, true); }

		/// <summary> The begin and end of the session that holds a trade's time (begin inclusive); false when none does. </summary>
		public bool Occurrence(DateTime time, out DateTime begin, out DateTime end)
		{
			int i = find(time, false);
			begin = i < 0 ? time : time - this[i].BeginOffsetToPast(time);
			end = i < 0 ? time : begin + this[i].Duration;
			return 0 <= i;
		}

		int find(DateTime time, bool end_of_bar)
		{
			int loose = -1;
			for (int i = 0; i < Count; ++i)
			{
				var off = this[i].BeginOffsetToPast(time);
				if (off > this[i].Duration)
					continue;
				if (end_of_bar ? off > TimeSpan.Zero : off < this[i].Duration)
					return i;
				if (loose < 0)
					loose = i;
			}
			return loose;
		}
	}
}

namespace PLDataLoader
{
	using PowerLanguage;

	/// <summary> Loads the trades of the trade source named by the request; calls back on the caller's thread. </summary>
	public class DataLoader_
	{
		public IDataLoaderResult BeginLoadData(InstrumentDataRequest request, Action<IDataLoaderResult> callback, object state)
		{
			return TradeSource.Find(request.Symbol).Load(request, callback);
		}
		public void EndLoadData(IDataLoaderResult result) { ((LoaderResult)result).Cancel(); }
	}
}

namespace SimplesNET
{
	public static class SerializeUtils
	{
		/// <summary> Binary serialization to a base64 string. </summary>
		public static string Save(object o)
		{
			using (var ms = new MemoryStream())
			{
				new BinaryFormatter().Serialize(ms, o);
				return Convert.ToBase64String(ms.ToArray());
			}
		}
		public static object Load(string s)
		{
			using (var ms = new MemoryStream(Convert.FromBase64String(s)))
				return new BinaryFormatter().Deserialize(ms);
		}
	}

	/// <summary> Strings under HKEY_CURRENT_USER\Software\key (Mono: a file-backed registry in ~/.mono/registry). </summary>
	public static class RegHelpers
	{
		/// <summary> Parent key of the plug-in's keys; tests may point it elsewhere. </summary>
		public static string Root = "Software\\";

		public static bool SaveRegistryString(string key, string name, string value, out string error)
		{
			error = null;
			try
			{
				using (var k = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Root + key))
					k.SetValue(name, value);
				return true;
			}
			catch (Exception ex)
			{
				error = ex.Message;
				return false;
			}
		}
		public static bool ReadRegistryString(string key, string name, ref string value, string def)
		{
			using (var k = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Root + key))
			{
				var v = null == k ? null : k.GetValue(name) as string;
				value = v ?? def;
				return null != v;
			}
		}
	}
}

namespace ProductPathInfo
{
	public static class ProductPathInfo
	{
		/// <summary> Texts of all messages. Without a running message loop (tests, --png) a message is only recorded and written to stderr. </summary>
		public static readonly List<string> Shown = new List<string>();

		public static DialogResult MessageBox(string text, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			Shown.Add(text);
			if (Application.MessageLoop)
				return System.Windows.Forms.MessageBox.Show(text, "MultiCharts", buttons, icon);
			Console.Error.WriteLine(text);
			return DialogResult.None;
		}
	}
}
