// Stand-in for the game server itself: keeps what the game sends (in server.json in the data folder, so it outlives the game) and answers from it (no network, no other players).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

/// <summary>
/// The server's side of every request. Arguments and answers pass through JSON, as on the wire, so
/// every number arrives as a double and nothing is shared with the caller's objects. The only player
/// is this device (no one signs in): every list answered holds the player's own entries and nothing else.
/// Methods (arguments → answer keys):
///   tournament/status     {}                                        → tournament state (below)
///   tournament/join       type, firstName, facebookId               → state; error while one runs
///   tournament/submitScore tournamentId, leaderboard, score, stars  → state; the best score per board is kept
///   tournament/present    tournamentId                              → state + presentResult (0 failed, 1 presented, 2 already); the tournament is then over
///     state: joined, type, tournamentId, periodId, resultPresented, endsIn, closesIn (seconds), scores [{score, stars, firstName, facebookId, deviceId, userId, leaderboard}]
///   challenge/status      {}                                        → userEntry {challengeId, challengeEntryId, periodId, highestLevelCompleted, highestChestOpened}, secondsLeft
///   challenge/submit      userEntry (progress), any other keys      → submitted (true), userEntry; every submission is kept (ChallengeSubmissions)
///   challenge/reseat      userEntry (optional progress)             → userEntry
///   challenge/getOtherPlayers {}                                    → entries [], users [] (no other players)
///   features/get          targeting (not used to choose)            → upcoming [] (no features of the server's own), time (server seconds since 1970)
/// An unknown method answers an error.
/// A server outlives the game: what it keeps is read from server.json in the data folder (beside the
/// save) when it starts and written there after each request; its times are UTC text, so a
/// tournament's end may be moved in that file, as a save's values may.
/// </summary>
public class CloudServer
{
	public enum PresentResult
	{
		Failed = 0,
		Presented = 1,
		AlreadyPresented = 2
	}

	public CloudServer()
	{
		Load();
	}

	/// <summary>
	/// A duration the game's configuration gives (the server serves that configuration), in minutes
	/// under section/key, or the fallback.
	/// </summary>
	static TimeSpan ConfiguredMinutes(string section, TimeSpan fallback)
	{
		Synetro.ConfigurationManagerBase configuration = Synetro.ConfigurationManagerBase.Current;
		Hashtable values = configuration != null ? configuration.GetSection(section) as Hashtable : null;
		return values != null && values["DurationInMinutes"] != null ? TimeSpan.FromMinutes(Convert.ToDouble(values["DurationInMinutes"])) : fallback;
	}

	/// <summary>
	/// The device the client registered (its cloud id).
	/// </summary>
	public string DeviceId { get; set; }

	/// <summary>
	/// How long a tournament runs from the moment it is joined: as configured (TournamentConfig).
	/// </summary>
	static TimeSpan TournamentDuration
	{
		get { return ConfiguredMinutes("TournamentConfig", TimeSpan.FromMinutes(4320)); }
	}

	/// <summary>
	/// How long a challenge runs from its first request: as configured (ChallengeConfig).
	/// </summary>
	static TimeSpan ChallengeDuration
	{
		get { return ConfiguredMinutes("ChallengeConfig", TimeSpan.FromDays(7)); }
	}

	// tournament
	int tournamentCounter;
	bool tournamentJoined;
	int tournamentType;
	int tournamentId = -1;
	int periodId = -1;
	DateTime tournamentEnd;
	bool resultPresented;
	readonly List<Hashtable> tournamentScores = new List<Hashtable>();
	string playerFirstName = string.Empty;
	string playerFacebookId = string.Empty;

	// challenge
	int challengeCounter;
	Hashtable challengeEntry;
	DateTime challengeEnd = DateTime.MinValue;
	readonly List<Hashtable> challengeSubmissions = new List<Hashtable>();

	/// <summary>
	/// Every challenge submission received, in order (copies).
	/// </summary>
	public List<Hashtable> ChallengeSubmissions
	{
		get { return challengeSubmissions; }
	}

	public Hashtable Handle(string method, Hashtable args, out object error)
	{
		error = null;
		args = Wire(args) ?? new Hashtable();
		Hashtable answer;
		switch (method)
		{
		case "tournament/status":
			answer = TournamentState();
			break;
		case "tournament/join":
			answer = TournamentJoin(args, out error);
			break;
		case "tournament/submitScore":
			answer = TournamentSubmit(args, out error);
			break;
		case "tournament/present":
			answer = TournamentPresent(args);
			break;
		case "challenge/status":
			answer = ChallengeStatus();
			break;
		case "challenge/submit":
			answer = ChallengeSubmit(args);
			break;
		case "challenge/reseat":
			answer = ChallengeReseat(args);
			break;
		case "challenge/getOtherPlayers":
			answer = ChallengeOtherPlayers();
			break;
		case "features/get":
			answer = new Hashtable();
			answer["upcoming"] = new ArrayList();
			answer["time"] = (double)Seconds(DateTime.UtcNow);
			break;
		default:
			error = "Unknown server method " + method;
			answer = null;
			break;
		}
		Save();
		return error == null ? Wire(answer) : null;
	}

	// ---- tournament

	bool TournamentEnded
	{
		get { return tournamentJoined && DateTime.UtcNow >= tournamentEnd; }
	}

	Hashtable TournamentState()
	{
		Hashtable state = new Hashtable();
		state["joined"] = tournamentJoined;
		state["type"] = tournamentJoined ? tournamentType : 0;
		state["tournamentId"] = tournamentId;
		state["periodId"] = periodId;
		state["resultPresented"] = resultPresented;
		state["endsIn"] = tournamentJoined ? Math.Max(0, (int)(tournamentEnd - DateTime.UtcNow).TotalSeconds) : 0;
		// Joining is open whenever no tournament runs.
		state["closesIn"] = tournamentJoined ? 0 : (int)TournamentDuration.TotalSeconds;
		state["scores"] = new ArrayList(tournamentScores);
		return state;
	}

	Hashtable TournamentJoin(Hashtable args, out object error)
	{
		error = null;
		if (tournamentJoined)
		{
			error = "A tournament is already joined";
			return null;
		}
		tournamentCounter++;
		tournamentJoined = true;
		tournamentType = ReadInt(args, "type", 0);
		tournamentId = tournamentCounter;
		periodId = tournamentCounter;
		tournamentEnd = DateTime.UtcNow + TournamentDuration;
		resultPresented = false;
		tournamentScores.Clear();
		playerFirstName = ReadString(args, "firstName");
		playerFacebookId = ReadString(args, "facebookId");
		return TournamentState();
	}

	Hashtable TournamentSubmit(Hashtable args, out object error)
	{
		error = null;
		if (!tournamentJoined || ReadInt(args, "tournamentId", -1) != tournamentId)
		{
			error = "Not in this tournament";
			return null;
		}
		if (TournamentEnded)
		{
			error = "The tournament has ended";
			return null;
		}
		int leaderboard = ReadInt(args, "leaderboard", 0);
		int score = ReadInt(args, "score", 0);
		Hashtable mine = tournamentScores.Find(s => ReadInt(s, "leaderboard", -1) == leaderboard);
		if (mine == null)
		{
			mine = new Hashtable();
			mine["leaderboard"] = leaderboard;
			mine["score"] = 0;
			mine["stars"] = 0;
			mine["firstName"] = playerFirstName;
			mine["facebookId"] = playerFacebookId;
			mine["deviceId"] = DeviceId ?? string.Empty;
			mine["userId"] = string.Empty;
			tournamentScores.Add(mine);
		}
		if (score > ReadInt(mine, "score", 0))
		{
			mine["score"] = score;
			mine["stars"] = ReadInt(args, "stars", 0);
		}
		return TournamentState();
	}

	Hashtable TournamentPresent(Hashtable args)
	{
		PresentResult result;
		if (!tournamentJoined || !TournamentEnded || ReadInt(args, "tournamentId", tournamentId) != tournamentId)
		{
			result = PresentResult.Failed;
		}
		else if (resultPresented)
		{
			result = PresentResult.AlreadyPresented;
		}
		else
		{
			result = PresentResult.Presented;
			resultPresented = true;
		}
		Hashtable state = TournamentState();
		state["presentResult"] = (int)result;
		if (result != PresentResult.Failed)
		{
			// The standings went out with this answer; the tournament is over and a new one may be joined.
			tournamentJoined = false;
			tournamentScores.Clear();
		}
		return state;
	}

	// ---- challenge

	/// <summary>
	/// The running challenge, started at the first challenge request and again once it has ended;
	/// the player's entry in it carries the server's ids and the progress submitted.
	/// </summary>
	void EnsureChallengePeriod()
	{
		if (challengeEntry == null || DateTime.UtcNow >= challengeEnd)
		{
			challengeCounter++;
			challengeEnd = DateTime.UtcNow + ChallengeDuration;
			challengeEntry = new Hashtable();
			challengeEntry["challengeId"] = challengeCounter;
			challengeEntry["challengeEntryId"] = challengeCounter;
			challengeEntry["periodId"] = challengeCounter;
			challengeEntry["highestLevelCompleted"] = -1;
			challengeEntry["highestChestOpened"] = 0;
		}
	}

	Hashtable ChallengeStatus()
	{
		EnsureChallengePeriod();
		Hashtable answer = new Hashtable();
		answer["userEntry"] = challengeEntry;
		answer["secondsLeft"] = Math.Max(0, (int)(challengeEnd - DateTime.UtcNow).TotalSeconds);
		return answer;
	}

	/// <summary>
	/// Keeps the submission; the entry's progress only grows, its ids stay the server's.
	/// </summary>
	Hashtable ChallengeSubmit(Hashtable args)
	{
		EnsureChallengePeriod();
		challengeSubmissions.Add(args);
		MergeChallengeProgress(args["userEntry"] as Hashtable);
		Hashtable answer = new Hashtable();
		answer["submitted"] = true;
		answer["userEntry"] = challengeEntry;
		return answer;
	}

	Hashtable ChallengeReseat(Hashtable args)
	{
		EnsureChallengePeriod();
		MergeChallengeProgress(args["userEntry"] as Hashtable);
		Hashtable answer = new Hashtable();
		answer["userEntry"] = challengeEntry;
		return answer;
	}

	void MergeChallengeProgress(Hashtable entry)
	{
		if (entry == null)
		{
			return;
		}
		foreach (string key in new[] { "highestLevelCompleted", "highestChestOpened" })
		{
			if (entry[key] != null)
			{
				challengeEntry[key] = Math.Max(ReadInt(challengeEntry, key, 0), ReadInt(entry, key, 0));
			}
		}
	}

	/// <summary>
	/// The other players in the player's challenge: none, the server knows no one else.
	/// </summary>
	Hashtable ChallengeOtherPlayers()
	{
		EnsureChallengePeriod();
		Hashtable answer = new Hashtable();
		answer["entries"] = new ArrayList();
		answer["users"] = new ArrayList();
		return answer;
	}

	// ---- the state file

	static string StatePath
	{
		get { return Path.Combine(UnityEngine.Application.persistentDataPath, "server.json"); }
	}

	void Load()
	{
		Hashtable state = File.Exists(StatePath) ? MiniJsonExtensions.hashtableFromJson(File.ReadAllText(StatePath)) : null;
		if (state == null)
		{
			return;
		}
		tournamentCounter = ReadInt(state, "tournamentCounter", 0);
		tournamentJoined = true.Equals(state["tournamentJoined"]);
		tournamentType = ReadInt(state, "tournamentType", 0);
		tournamentId = ReadInt(state, "tournamentId", -1);
		periodId = ReadInt(state, "periodId", -1);
		tournamentEnd = ReadTime(state, "tournamentEnd");
		resultPresented = true.Equals(state["resultPresented"]);
		tournamentScores.AddRange(Tables(state["tournamentScores"]));
		playerFirstName = ReadString(state, "playerFirstName");
		playerFacebookId = ReadString(state, "playerFacebookId");
		challengeCounter = ReadInt(state, "challengeCounter", 0);
		challengeEntry = state["challengeEntry"] as Hashtable;
		challengeEnd = ReadTime(state, "challengeEnd");
		challengeSubmissions.AddRange(Tables(state["challengeSubmissions"]));
	}

	void Save()
	{
		Hashtable state = new Hashtable();
		state["tournamentCounter"] = tournamentCounter;
		state["tournamentJoined"] = tournamentJoined;
		state["tournamentType"] = tournamentType;
		state["tournamentId"] = tournamentId;
		state["periodId"] = periodId;
		state["tournamentEnd"] = tournamentEnd.ToString("u", CultureInfo.InvariantCulture);
		state["resultPresented"] = resultPresented;
		state["tournamentScores"] = new ArrayList(tournamentScores);
		state["playerFirstName"] = playerFirstName;
		state["playerFacebookId"] = playerFacebookId;
		state["challengeCounter"] = challengeCounter;
		state["challengeEntry"] = challengeEntry;
		state["challengeEnd"] = challengeEnd.ToString("u", CultureInfo.InvariantCulture);
		state["challengeSubmissions"] = new ArrayList(challengeSubmissions);
		using (System.Text.Json.JsonDocument json = System.Text.Json.JsonDocument.Parse(state.toJson()))
		{
			File.WriteAllText(StatePath, System.Text.Json.JsonSerializer.Serialize(json.RootElement, new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
		}
	}

	static DateTime ReadTime(Hashtable table, string key)
	{
		object value = table[key];
		return value == null ? DateTime.MinValue : DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
	}

	static IEnumerable<Hashtable> Tables(object list)
	{
		foreach (object item in list as ArrayList ?? new ArrayList())
		{
			yield return (Hashtable)item;
		}
	}

	// ---- helpers

	/// <summary>
	/// A copy as it would arrive over the wire (numbers as doubles).
	/// </summary>
	static Hashtable Wire(Hashtable table)
	{
		return table == null ? null : MiniJsonExtensions.hashtableFromJson(MiniJsonExtensions.toJson(table));
	}

	static long Seconds(DateTime utc)
	{
		return (long)(utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
	}

	static int ReadInt(Hashtable table, string key, int defaultValue)
	{
		object value = table[key];
		return value == null ? defaultValue : Convert.ToInt32(value);
	}

	static string ReadString(Hashtable table, string key)
	{
		object value = table[key];
		return value == null ? string.Empty : value.ToString();
	}
}
