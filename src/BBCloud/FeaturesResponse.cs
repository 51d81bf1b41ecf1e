/*
 * Turns the response's upcoming list into feature schedule objects and gives each one the
 * response's server time and its raw meta table. A new list is built on every read.
 */
using System.Collections;
using System.Collections.Generic;

namespace BBCloud
{
    public class FeaturesResponse : Cloud.Response
    {
        public List<FeatureManager.FeatureScheduleInfoDTO> Features
        {
            get
            {
                var features = new List<FeatureManager.FeatureScheduleInfoDTO>();
                //read the collection of hashtables
                var featureList = (ArrayList)data["upcoming"];
                foreach (Hashtable entry in featureList)
                {
                    var feature = JsonSerializer.HashtableToObject<FeatureManager.FeatureScheduleInfoDTO>(entry);
                    // Every feature gets the same top-level time value, truncated from double to
                    // long.
                    feature.ServerTime = (long)(double)data["time"];

                    //raw metadata has to be set manually
                    feature.RawMetaData = (Hashtable)entry["meta"];

                    features.Add(feature);
                }
                return features;
            }
        }
    }
}
