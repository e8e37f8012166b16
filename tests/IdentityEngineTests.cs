/*
 * Tests IdentityEngine's preview, CSV and SQLite output through its public methods only, checking
 * counts, company and email forms, CSV quoting and field counts, the fallback company and domain,
 * hire-date and age bounds, and occupations against the embedded jobs resource. xUnit builds a new
 * instance for each test, so each test gets its own temporary directory, and Dispose deletes it
 * afterwards.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using RandomIdentityGenerator;
using Xunit;

public class IdentityEngineTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("rig-").FullName;
    /// <summary>
    /// Fifteen years back, passed as the company start date by most tests.
    /// </summary>
    private readonly DateTime _start = DateTime.Now.AddYears(-15);

    public void Dispose()
    {
        // Pooled SQLite connections can keep the database file open, which would make the
        // recursive delete fail where open files are locked.
        SqliteConnection.ClearAllPools();
        Directory.Delete(_dir, true);
    }

    /// <summary>
    /// Keeps only ASCII letters and digits, lowercased, so "O'Neil" becomes "oneil", the form the
    /// email assertions expect.
    /// </summary>
    private static string Clean(string name) => Regex.Replace(name, "[^a-zA-Z0-9]", "").ToLower();

    [Fact]
    public void Preview_GivesThatManyRecordsOfTheCompanyWithEmailsAtTheDomain()
    {
        var people = new IdentityEngine().GeneratePreview(25, "Acme Widgets", "acme.test", _start);

        Assert.Equal(25, people.Count);
        Assert.All(people, p =>
        {
            Assert.Equal("Acme Widgets", p.Company);
            Assert.Equal($"{Clean(p.GivenName)}.{Clean(p.Surname)}@acme.test", p.CompanyEmail);
        });
    }

    [Fact]
    public void ExportToCsv_WritesHeaderAndOneRowPerRecord_QuotingTheCompany()
    {
        string path = Path.Combine(_dir, "out.csv");
        new IdentityEngine().ExportToCsv(5, path, "Smith, \"Jones\" & Co", "smith.test", _start);

        var lines = File.ReadAllLines(path);
        Assert.StartsWith("SSN,Gender,GivenName,", lines[0]);
        // One header line plus five records.
        Assert.Equal(6, lines.Length);
        Assert.All(lines.Skip(1), row => Assert.Contains(",\"Smith, \"\"Jones\"\" & Co\",", row));
    }

    [Fact]
    public void ExportToCsv_UnderADecimalCommaCulture_KeepsEveryRowAtTheHeadersFieldCount()
    {
        string path = Path.Combine(_dir, "de.csv");
        var culture = CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma; the finally block restores the culture so other
        // tests are unaffected even if the export throws.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try { new IdentityEngine().ExportToCsv(5, path, "Acme", "acme.test", _start); }
        finally { CultureInfo.CurrentCulture = culture; }

        var lines = File.ReadAllLines(path);
        // Quoted fields are removed before counting, so only an unquoted comma, such as one in
        // "1,5", would raise a row's count above the header's.
        Assert.All(lines.Skip(1), row => Assert.Equal(lines[0].Count(c => c == ','), Regex.Replace(row, "\"[^\"]*\"", "").Count(c => c == ',')));
    }

    [Fact]
    public void ExportToSqlite_FillsTheIdentitiesTable()
    {
        string path = Path.Combine(_dir, "out.sqlite");
        new IdentityEngine().ExportToSqlite(7, path, "Acme", "acme.test", _start);

        using var conn = new SqliteConnection($"Data Source={path}");
        conn.Open();
        using var cmd = conn.CreateCommand();
        cmd.CommandText = "SELECT COUNT(*) FROM Identities";
        // SQLite returns COUNT(*) as a 64-bit integer, hence 7L.
        Assert.Equal(7L, cmd.ExecuteScalar());
    }

    [Fact]
    public void BlankCompanyAndDomain_FallBackToGeneratedOnes_TheDomainMadeFromTheCompany()
    {
        var people = new IdentityEngine().GeneratePreview(20, "  ", null, _start);

        Assert.All(people, p =>
        {
            Assert.False(string.IsNullOrWhiteSpace(p.Company));
            Assert.EndsWith("@" + Clean(p.Company) + ".com", p.CompanyEmail);
        });
    }

    [Fact]
    public void HireDate_IsNeverBeforeThe18thBirthdayNorTheCompanyStart()
    {
        DateTime companyStart = DateTime.Now.AddYears(-5), before = DateTime.Now;
        var people = new IdentityEngine().GeneratePreview(300, "Acme", "acme.test", companyStart);

        Assert.All(people, p =>
        {
            // The earliest allowed hire is the later of the 18th birthday and the company start,
            // capped at the moment just before generation, so someone not yet 18 only has to be
            // hired no earlier than that moment.
            var earliest = p.Birthday.AddYears(18) > companyStart ? p.Birthday.AddYears(18) : companyStart;
            Assert.True(p.HireDate >= (earliest < before ? earliest : before), $"{p.HireDate} before {earliest}");
            Assert.True(p.HireDate <= DateTime.Now);
        });
    }

    [Fact]
    public void Age_AgreesWithBirthday()
    {
        var today = DateTime.Now.Date;
        Assert.All(new IdentityEngine().GeneratePreview(300, "Acme", "acme.test", _start), p =>
        {
            // Together with the next line, this makes Age the number of birthdays passed by today:
            // Birthday + Age years is not after today, and Birthday + Age + 1 years is.
            Assert.True(p.Birthday.Date.AddYears(p.Age) <= today, $"{p.Birthday:d} is not yet {p.Age}");
            Assert.True(p.Birthday.Date.AddYears(p.Age + 1) > today, $"{p.Birthday:d} is over {p.Age}");
        });
    }

    [Fact]
    public void Occupations_ComeFromTheEmbeddedJobs_WithTheirFieldAsDepartment()
    {
        using var stream = typeof(IdentityEngine).Assembly.GetManifestResourceStream("RandomIdentityGenerator.jobs.json");
        Assert.NotNull(stream);
        var jobs = JsonSerializer.Deserialize<JobsDataset>(stream)!.Records;

        Assert.All(new IdentityEngine().GeneratePreview(100, "Acme", "acme.test", _start), p =>
            Assert.Equal(jobs.First(j => j.JobTitle == p.Occupation).Field, p.Department));
    }
}
