/*
 * Maps the embedded jobs JSON: a root object with a records array whose snake_case keys bind to
 * these properties. Every string defaults to empty, so a missing key never yields null.
 * IdentityEngine reads only JobTitle and Field from each record.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RandomIdentityGenerator
{
    public class JobRecord
    {
        [JsonPropertyName("soc_code")] public string SocCode { get; set; } = string.Empty;
        [JsonPropertyName("job_title")] public string JobTitle { get; set; } = string.Empty;
        [JsonPropertyName("description")] public string Description { get; set; } = string.Empty;
        [JsonPropertyName("entry_level_education")] public string EntryLevelEducation { get; set; } = string.Empty;
        [JsonPropertyName("related_work_experience")] public string RelatedWorkExperience { get; set; } = string.Empty;
        [JsonPropertyName("typical_on_the_job_training")] public string TypicalOnTheJobTraining { get; set; } = string.Empty;
        [JsonPropertyName("field")] public string Field { get; set; } = string.Empty;
    }

    public class JobsDataset
    {
        [JsonPropertyName("records")] public List<JobRecord> Records { get; set; } = new List<JobRecord>();
    }
}
