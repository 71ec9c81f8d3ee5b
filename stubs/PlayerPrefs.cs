// Stand-in for PreviewLabs.PlayerPrefs, the settings store: values set since the last Flush are kept
// in memory, and Flush writes them as key=value lines into playerprefs.txt in the working directory.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PreviewLabs
{
	public static class PlayerPrefs
	{
		private const string FILE = "playerprefs.txt";
		private static Dictionary<string, string> unsaved = new Dictionary<string, string>();

		public static int GetInt(string key, int default_value)
		{
			string value = Get(key);
			return value == null ? default_value : int.Parse(value);
		}

		public static bool GetBool(string key, bool default_value)
		{
			string value = Get(key);
			return value == null ? default_value : bool.Parse(value);
		}

		public static void SetInt(string key, int value)
		{
			unsaved[key] = value.ToString();
		}

		public static void SetBool(string key, bool value)
		{
			unsaved[key] = value.ToString();
		}

		public static void Flush()
		{
			Dictionary<string, string> all = Load();
			foreach(KeyValuePair<string, string> pair in unsaved){
				all[pair.Key] = pair.Value;
			}
			File.WriteAllLines(FILE, all.Select(pair => pair.Key+"="+pair.Value));
			unsaved.Clear();
		}

		private static string Get(string key)
		{
			string value;
			if( unsaved.TryGetValue(key, out value) || Load().TryGetValue(key, out value) ){
				return value;
			}
			return null;
		}

		private static Dictionary<string, string> Load()
		{
			Dictionary<string, string> all = new Dictionary<string, string>();
			if( File.Exists(FILE) ){
				foreach(string line in File.ReadAllLines(FILE)){
					int equals = line.IndexOf('=');
					all[line.Substring(0, equals)] = line.Substring(equals+1);
				}
			}
			return all;
		}
	}
}
