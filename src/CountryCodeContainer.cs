/*
 * Holds a list of country code strings under the CountryCodes key.
 */
using System.Collections.Generic;

public class CountryCodeContainer
{
    [JsonSerializable("CountryCodes", typeof(string))]
    public List<string> CountryCodes { get; set; }
}
