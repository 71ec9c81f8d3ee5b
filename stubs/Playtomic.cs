// Stand-in for Playtomic, the online leaderboard service, which is gone: an in-process replacement.
// Scores stay in playtomic_scores.txt in the working directory, one a line, tab-separated:
// table, name, points, date saved (ISO 8601), then the custom data as key=value fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

public class Playtomic_PlayerScore
{
	public string Name;
	public long Points;
	public DateTime SDate;
	public Dictionary<string, string> CustomData = new Dictionary<string, string>();
}

public class Playtomic_Response
{
	public bool Success;
	public int NumItems;
	public List<Playtomic_PlayerScore> Scores = new List<Playtomic_PlayerScore>();
	public int ErrorCode;
	public string ErrorDescription;
}

public static class Playtomic
{
	private const string FILE = "playtomic_scores.txt";
	private static bool initialised;

	public static void Initialise(int game_id, string guid, string api_key)
	{
		initialised = true;
	}

	public static class Log
	{
		/// <summary>
		/// The service counted a view of the game; the replacement keeps no analytics.
		/// </summary>
		public static void View()
		{
		}
	}

	public static class Leaderboards
	{
		private static Dictionary<string, Playtomic_Response> responses = new Dictionary<string, Playtomic_Response>();

		/// <summary>
		/// Stores the score with its date. Without duplicates a name keeps only its best score in the
		/// table; highest says whether larger is better.
		/// </summary>
		public static IEnumerator Save(string table, Playtomic_PlayerScore score, bool highest, bool allowduplicates)
		{
			responses["Save"] = Answer(delegate(List<KeyValuePair<string, Playtomic_PlayerScore>> all){
				KeyValuePair<string, Playtomic_PlayerScore> old = all.Find(e => e.Key == table && e.Value.Name == score.Name);
				if( !allowduplicates && old.Value != null ){
					if( highest ? score.Points <= old.Value.Points : score.Points >= old.Value.Points ){
						return new Playtomic_Response{ Success = true };
					}
					all.Remove(old);
				}
				score.SDate = DateTime.Now;
				all.Add(new KeyValuePair<string, Playtomic_PlayerScore>(table, score));
				File.WriteAllLines(FILE, all.Select(e => string.Join("\t", new[]{ e.Key, e.Value.Name, e.Value.Points.ToString(),
					e.Value.SDate.ToString("o") }.Concat(e.Value.CustomData.Select(d => d.Key+"="+d.Value)))));
				return new Playtomic_Response{ Success = true };
			});
			yield break;
		}

		/// <summary>
		/// Answers the table's scores best first, mode "last7days" only those saved in the last seven
		/// days, page 1-based of perpage; NumItems is the total. The last flag is taken as called.
		/// </summary>
		public static IEnumerator List(string table, bool highest, string mode, int page, int perpage, bool friendslist)
		{
			responses["List"] = Answer(delegate(List<KeyValuePair<string, Playtomic_PlayerScore>> all){
				List<Playtomic_PlayerScore> scores = all.Where(e => e.Key == table && (mode != "last7days" || e.Value.SDate >= DateTime.Now.AddDays(-7)))
					.Select(e => e.Value).OrderBy(s => highest ? -s.Points : s.Points).ToList();
				return new Playtomic_Response{ Success = true, NumItems = scores.Count, Scores = scores.Skip((page-1)*perpage).Take(perpage).ToList() };
			});
			yield break;
		}

		public static Playtomic_Response GetResponse(string action)
		{
			return responses[action];
		}

		/// <summary>
		/// Hands the stored scores to work. Before Initialise, or when the file can't be read or
		/// written, the answer fails with an error code and description, as the service did.
		/// </summary>
		private static Playtomic_Response Answer(Func<List<KeyValuePair<string, Playtomic_PlayerScore>>, Playtomic_Response> work)
		{
			if( !initialised ){
				return new Playtomic_Response{ ErrorCode = 1, ErrorDescription = "Playtomic.Initialise was not called" };
			}
			try{
				List<KeyValuePair<string, Playtomic_PlayerScore>> all = new List<KeyValuePair<string, Playtomic_PlayerScore>>();
				foreach(string line in File.Exists(FILE) ? File.ReadAllLines(FILE) : new string[0]){
					string[] fields = line.Split('\t');
					Playtomic_PlayerScore score = new Playtomic_PlayerScore{ Name = fields[1], Points = long.Parse(fields[2]),
						SDate = DateTime.Parse(fields[3], null, DateTimeStyles.RoundtripKind) };
					foreach(string[] data in fields.Skip(4).Select(field => field.Split('=', 2))){
						score.CustomData[data[0]] = data[1];
					}
					all.Add(new KeyValuePair<string, Playtomic_PlayerScore>(fields[0], score));
				}
				return work(all);
			}
			catch( Exception e ){
				return new Playtomic_Response{ ErrorCode = 2, ErrorDescription = e.Message };
			}
		}
	}
}
