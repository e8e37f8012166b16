/*
 * Produces fake IdentityModel records and sends them to a preview list, a CSV file or a fresh
 * SQLite table. Job titles come from a JSON resource that is loaded once per process into a static
 * list shared by every instance. When that list is empty, Bogus's own job and department data are
 * used instead. Both exports generate lazily, so a large count is written record by record without
 * holding the whole batch in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Reflection;
using System.Text.RegularExpressions;
using Bogus;
using Microsoft.Data.Sqlite;

namespace RandomIdentityGenerator
{
    public class IdentityEngine
    {
        /// <summary>
        /// Stays empty until the static constructor fills it; an empty list is the signal for the
        /// rules below to fall back to Bogus data.
        /// </summary>
        private static List<JobRecord> _jobRecords = new List<JobRecord>();

        /// <summary>
        /// Runs once, before the type is first used. A missing resource, unreadable JSON or a null
        /// records array leaves the list empty. The catch keeps a load failure from making the type
        /// unusable.
        /// </summary>
        static IdentityEngine()
        {
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                string resourceName = "RandomIdentityGenerator.jobs.json";
                using (Stream? stream = assembly.GetManifestResourceStream(resourceName))
                {
                    if (stream != null)
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            string json = reader.ReadToEnd();
                            var dataset = JsonSerializer.Deserialize<JobsDataset>(json);
                            if (dataset != null && dataset.Records != null) _jobRecords = dataset.Records;
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Rules run in the order they are declared, and several read fields that earlier rules
        /// set, through the (f, u) overload. The emails need the names and Company, Age and
        /// HireDate need Birthday, and Department needs Occupation. Moving a rule above the one it
        /// reads would give it an empty string or a default date. f.Person is one Bogus person per
        /// record, so gender, names and birth date agree with each other.
        /// </summary>
        private Faker<IdentityModel> BuildFaker(string? targetCompany, string? targetDomain, DateTime companyStartDate)
        {
            return new Faker<IdentityModel>()
                .RuleFor(u => u.Guid, f => Guid.NewGuid().ToString())
                .RuleFor(u => u.EmployeeId, f => Guid.NewGuid().ToString())
                .RuleFor(u => u.EmployeeNumber, f => f.Random.Number(10000, 999999).ToString())
                .RuleFor(u => u.SSN, f => f.Random.Replace("###-##-####"))
                .RuleFor(u => u.Gender, f => f.Person.Gender.ToString())
                .RuleFor(u => u.GivenName, f => f.Person.FirstName)
                .RuleFor(u => u.Surname, f => f.Person.LastName)
                .RuleFor(u => u.StreetAddress, f => f.Address.StreetAddress())
                .RuleFor(u => u.City, f => f.Address.City())
                .RuleFor(u => u.State, f => f.Address.StateAbbr())
                .RuleFor(u => u.ZipCode, f => f.Address.ZipCode())

                .RuleFor(u => u.Company, f => !string.IsNullOrWhiteSpace(targetCompany) ? targetCompany.Trim() : f.Company.CompanyName())

                .RuleFor(u => u.PersonalEmail, (f, u) => f.Internet.Email(u.GivenName, u.Surname))
                .RuleFor(u => u.CompanyEmail, (f, u) => {
                    string domain = string.IsNullOrWhiteSpace(targetDomain) ? Regex.Replace(u.Company, "[^a-zA-Z0-9]", "").ToLower() + ".com" : targetDomain.Trim();
                    string cleanFirst = Regex.Replace(u.GivenName, "[^a-zA-Z0-9]", "");
                    string cleanLast = Regex.Replace(u.Surname, "[^a-zA-Z0-9]", "");
                    return $"{cleanFirst}.{cleanLast}@{domain}".ToLower();
                })

                .RuleFor(u => u.Username, f => f.Internet.UserName())
                .RuleFor(u => u.Password, f => f.Internet.Password(12, false, "", "@1A"))
                .RuleFor(u => u.TelephoneNumber, f => f.Phone.PhoneNumberFormat())
                .RuleFor(u => u.Birthday, f => f.Person.DateOfBirth)
                .RuleFor(u => u.Age, (f, u) => {
                    // The year difference is one too high until this year's birthday has passed:
                    // someone born in September, checked in June with a difference of 30, is 29.
                    // Comparing dates ignores the time of day.
                    int age = DateTime.Now.Year - u.Birthday.Year;
                    if (u.Birthday.Date > DateTime.Now.Date.AddYears(-age)) age--;
                    return age;
                })
                .RuleFor(u => u.MaritalStatus, f => f.PickRandom("Single", "Married", "Divorced", "Widowed"))
                .RuleFor(u => u.Dependents, f => f.Random.Number(0, 5))

                .RuleFor(u => u.Occupation, f => _jobRecords.Count > 0 ? f.PickRandom(_jobRecords).JobTitle : f.Name.JobTitle())
                .RuleFor(u => u.Department, (f, u) => {
                    // Takes the Field of the first job with exactly this title, so when several
                    // jobs share a title the first one wins. A record with an empty Field gives an
                    // empty department, because only null falls back to Bogus.
                    if (_jobRecords.Count > 0) { var rec = _jobRecords.Find(j => j.JobTitle == u.Occupation); return rec?.Field ?? f.Commerce.Department(); }
                    return f.Commerce.Department();
                })

                .RuleFor(u => u.Salary, f => Math.Round(f.Random.Decimal(40000, 160000), 2))
                .RuleFor(u => u.HireDate, (f, u) => {
                    // Hiring can start at the later of the 18th birthday and the company start
                    // date. If that moment is not yet past, the hire date is simply now, as for
                    // someone aged 16 against a company that started 15 years ago.
                    var earliestWorkable = u.Birthday.AddYears(18);
                    var startWindow = earliestWorkable > companyStartDate ? earliestWorkable : companyStartDate;
                    if (startWindow >= DateTime.Now) return DateTime.Now;
                    return f.Date.Between(startWindow, DateTime.Now);
                })
                .RuleFor(u => u.BloodType, f => f.PickRandom("A+", "A-", "B+", "B-", "AB+", "AB-", "O+", "O-"))
                .RuleFor(u => u.Latitude, f => f.Address.Latitude())
                .RuleFor(u => u.Longitude, f => f.Address.Longitude());
        }

        public List<IdentityModel> GeneratePreview(int count, string? company, string? domain, DateTime startDate)
        {
            // Builds a new Faker for each call and returns all count records in memory, unlike the
            // streaming exports.
            return BuildFaker(company, domain, startDate).Generate(count);
        }

        public void ExportToCsv(int count, string outputPath, string? company, string? domain, DateTime startDate)
        {
            var faker = BuildFaker(company, domain, startDate);
            // Overwrites any existing file and writes UTF-8. The header order must match the field
            // order in each row below.
            using (var writer = new StreamWriter(outputPath, false, Encoding.UTF8))
            {
                writer.WriteLine("SSN,Gender,GivenName,Surname,StreetAddress,City,State,ZipCode,PersonalEmail,CompanyEmail,Username,Password,TelephoneNumber,Birthday,Age,MaritalStatus,Dependents,HireDate,Occupation,Department,Salary,Company,BloodType,Latitude,Longitude,Guid,EmployeeId,EmployeeNumber");
                foreach (var u in faker.GenerateLazy(count))
                {
                    // Text that may hold commas or quotes goes through QuoteCsv. Codes, numbers,
                    // GUIDs and yyyy-MM-dd dates are written bare, in the invariant culture so that
                    // numbers keep a decimal point whatever the machine's culture.
                    writer.WriteLine(FormattableString.Invariant($"{u.SSN},{u.Gender},{QuoteCsv(u.GivenName)},{QuoteCsv(u.Surname)},{QuoteCsv(u.StreetAddress)},{QuoteCsv(u.City)},{u.State},{u.ZipCode},{QuoteCsv(u.PersonalEmail)},{QuoteCsv(u.CompanyEmail)},{QuoteCsv(u.Username)},{QuoteCsv(u.Password)},{u.TelephoneNumber},{u.Birthday:yyyy-MM-dd},{u.Age},{u.MaritalStatus},{u.Dependents},{u.HireDate:yyyy-MM-dd},{QuoteCsv(u.Occupation)},{QuoteCsv(u.Department)},{u.Salary},{QuoteCsv(u.Company)},{u.BloodType},{u.Latitude},{u.Longitude},{u.Guid},{u.EmployeeId},{u.EmployeeNumber}"));
                }
            }
        }

        public void ExportToSqlite(int count, string dbPath, string? company, string? domain, DateTime startDate)
        {
            var faker = BuildFaker(company, domain, startDate);
            // Each export starts from a new database file, so a table left by an earlier run never
            // collides with CREATE TABLE.
            if (File.Exists(dbPath)) File.Delete(dbPath);

            using (var conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = dbPath }.ToString()))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = @"
            CREATE TABLE Identities (
                SSN TEXT, Gender TEXT, GivenName TEXT, Surname TEXT, StreetAddress TEXT, City TEXT, State TEXT, ZipCode TEXT,
                PersonalEmail TEXT, CompanyEmail TEXT, Username TEXT, Password TEXT, TelephoneNumber TEXT, Birthday TEXT, Age INTEGER, MaritalStatus TEXT, Dependents INTEGER, HireDate TEXT,
                Occupation TEXT, Department TEXT, Salary REAL, Company TEXT, BloodType TEXT, Latitude REAL, Longitude REAL, Guid TEXT PRIMARY KEY, EmployeeId TEXT, EmployeeNumber TEXT
            )";
                    cmd.ExecuteNonQuery();

                    // One transaction around all the inserts means SQLite commits once instead of
                    // once per row. If any insert throws, the uncommitted rows are rolled back
                    // when the transaction is disposed.
                    using (var tx = conn.BeginTransaction())
                    {
                        var insertCmd = conn.CreateCommand();
                        insertCmd.CommandText = @"
            INSERT INTO Identities VALUES (
                @ssn, @gender, @given, @sur, @street, @city, @state, @zip, @pEmail, @cEmail, @user, @pass, @phone, @birth, @age, @marital, @deps, @hire, @occ, @dept, @sal, @comp, @blood, @lat, @long, @guid, @empId, @empNum
            )";
                        // The insert command and its parameters are created once, and only their
                        // values change per row. These names must match the placeholders in the
                        // INSERT, whose values follow the table's column order.
                        foreach (string p in new[] { "@ssn", "@gender", "@given", "@sur", "@street", "@city", "@state", "@zip", "@pEmail", "@cEmail", "@user", "@pass", "@phone", "@birth", "@age", "@marital", "@deps", "@hire", "@occ", "@dept", "@sal", "@comp", "@blood", "@lat", "@long", "@guid", "@empId", "@empNum" })
                            insertCmd.Parameters.Add(new SqliteParameter(p, DBNull.Value));

                        foreach (var u in faker.GenerateLazy(count))
                        {
                            insertCmd.Parameters["@ssn"].Value = u.SSN;
                            insertCmd.Parameters["@gender"].Value = u.Gender;
                            insertCmd.Parameters["@given"].Value = u.GivenName;
                            insertCmd.Parameters["@sur"].Value = u.Surname;
                            insertCmd.Parameters["@street"].Value = u.StreetAddress;
                            insertCmd.Parameters["@city"].Value = u.City;
                            insertCmd.Parameters["@state"].Value = u.State;
                            insertCmd.Parameters["@zip"].Value = u.ZipCode;
                            insertCmd.Parameters["@pEmail"].Value = u.PersonalEmail;
                            insertCmd.Parameters["@cEmail"].Value = u.CompanyEmail;
                            insertCmd.Parameters["@user"].Value = u.Username;
                            insertCmd.Parameters["@pass"].Value = u.Password;
                            insertCmd.Parameters["@phone"].Value = u.TelephoneNumber;
                            // Dates are stored as yyyy-MM-dd text, matching the CSV output and
                            // sorting correctly as strings.
                            insertCmd.Parameters["@birth"].Value = u.Birthday.ToString("yyyy-MM-dd");
                            insertCmd.Parameters["@age"].Value = u.Age;
                            insertCmd.Parameters["@marital"].Value = u.MaritalStatus;
                            insertCmd.Parameters["@deps"].Value = u.Dependents;
                            insertCmd.Parameters["@hire"].Value = u.HireDate.ToString("yyyy-MM-dd");
                            insertCmd.Parameters["@occ"].Value = u.Occupation;
                            insertCmd.Parameters["@dept"].Value = u.Department;
                            insertCmd.Parameters["@sal"].Value = u.Salary;
                            insertCmd.Parameters["@comp"].Value = u.Company;
                            insertCmd.Parameters["@blood"].Value = u.BloodType;
                            insertCmd.Parameters["@lat"].Value = u.Latitude;
                            insertCmd.Parameters["@long"].Value = u.Longitude;
                            insertCmd.Parameters["@guid"].Value = u.Guid;
                            insertCmd.Parameters["@empId"].Value = u.EmployeeId;
                            insertCmd.Parameters["@empNum"].Value = u.EmployeeNumber;
                            insertCmd.ExecuteNonQuery();
                        }
                        tx.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Wraps a value in double quotes and doubles any quote inside it, as CSV requires, so He
        /// said "hi" becomes "He said ""hi""". A null gives an empty quoted field.
        /// </summary>
        internal static string QuoteCsv(string? val) => "\"" + val?.Replace("\"", "\"\"") + "\"";
    }
}
