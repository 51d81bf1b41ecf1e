/*
 * Maps a challenge version to its expiration date text, which ChallengeConfig parses.
 */
using System;

public class ChallengeExpirationConfig
{
    [JsonSerializable("Version")]
    public int Version { get; set; }

    [JsonSerializable("ExpirationDate")]
    public string ExpirationDate { get; set; }
}
