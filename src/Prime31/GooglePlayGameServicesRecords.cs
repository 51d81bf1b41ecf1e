/*
 * Plain data records for Google Play Game Services: events, leaderboard metadata, player levels,
 * quests, snapshot metadata, multiplayer participants and turn-based invitations. Each type is a
 * set of public fields with no behaviour, apart from the quest state accessor. Snapshot metadata
 * and invitations override ToString to encode themselves with Json and pretty-print the text.
 */
using UnityEngine;


namespace Prime31
{
	public class GPGEvent
	{
		public long count;
		public string eventDescription;
		public string eventId;
		public string imageUrl;
		public string name;
		public bool visible;
	}


	public class GPGLeaderboardMetadata
	{
		public string title;
		public double order;
		public string leaderboardId;
		public string iconUrl;
	}


	public class GPGPlayerLevel
	{
		public int level;
		public long minExperiencePoints;
		public long maxExperiencePoints;
	}


	public class GPGQuest
	{
		public string questId;
		public string name;
		public string questDescription;
		public string iconUrl;
		public string bannerUrl;
		public int state;
		public System.DateTime startTimestamp;
		public System.DateTime expirationTimestamp;
		public System.DateTime acceptedTimestamp;
		public GPGQuestMilestone currentMilestone;


		/// <summary>
		/// Casts the raw int state straight to GPGQuestState; an int with no matching enum member
		/// passes through the cast unchanged.
		/// </summary>
		public GPGQuestState stateEnum
		{
			get { return ( GPGQuestState )state; }
		}
	}


	public class GPGSnapshotMetadata
	{
		public double lastModifiedTimestamp;
		public string description;
		public string name;


		public override string ToString()
		{
			return JsonFormatter.prettyPrint( Json.encode( this ) );
		}
	}


	public class GPGMultiplayerParticipant
	{
	    public string participantId;
		public string displayName;
		public string iconImageUrl;
		public string hiResImageUrl;
		public bool isConnectedToRoom;
		public string status;
	}


	public class GPGTurnBasedInvitation
	{
		public GPGTurnBasedParticipant invitingParticipant;
		public GPGTurnBasedMatch match;


		public override string ToString()
		{
			return JsonFormatter.prettyPrint( Json.encode( this ) );
		}
	}


}
