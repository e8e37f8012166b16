/*
 * Renders a résumé PDF for a generated person with QuestPDF. GeneratePdf takes header values from
 * the IdentityModel and fills a missing email, phone or title from a Bogus Faker or from fixed
 * defaults. It then lays out a Letter-size page whose single column the Compose helpers fill in a
 * fixed order: header, summary, experience, education, skills and projects. One Faker instance is
 * passed down through every helper. The website, the previous job, the education entry and the
 * bullet points are random on every call, while the summary wording, skills and projects are fixed
 * text.
 */
using System;
using System.IO;
using System.Linq;
using Bogus;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace RandomIdentityGenerator
{
    /// <summary>
    /// All members are static, so callers use GeneratePdf directly without creating an instance.
    /// </summary>
    public class ResumeGenerator
    {
        /// <summary>
        /// Writes the file at outputPath synchronously; exceptions from rendering or file access
        /// propagate to the caller.
        /// </summary>
        public static void GeneratePdf(IdentityModel person, string outputPath)
        {
            // Setup QuestPDF Community license
            QuestPDF.Settings.License = LicenseType.Community;

            // Initialize Bogus for generating realistic IT bullets/descriptions
            var faker = new Faker("en");

            // --- IDENTITY VARIABLES ---
            string fullName = $"{person.GivenName} {person.Surname}";
            // ?? replaces only null, so an empty email or phone is kept as it is, and random
            // fill-ins differ between calls for the same person.
            string email = person.CompanyEmail ?? faker.Internet.Email();
            string phone = person.TelephoneNumber ?? faker.Phone.PhoneNumberFormat();
            string jobTitle = person.Occupation ?? "System Engineer";
            // No part is null-checked, and null parts render as empty, e.g. City "Austin", State
            // null and ZipCode "73301" give "Austin,  73301".
            string location = $"{person.City}, {person.State} {person.ZipCode}";
            // The website always comes from Faker and never from the person.
            string website = faker.Internet.DomainName();

            // ==========================================
            // THE PDF DOCUMENT (FLUENT API)
            // ==========================================
            Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.Letter);
                    // The margin is 45 points, and every Text below inherits 10 pt black Arial
                    // unless it sets its own size or style.
                    page.Margin(45);
                    page.PageColor("#ffffff");
                    page.DefaultTextStyle(x => x.FontSize(10).FontFamily("Arial").FontColor("#000000"));

                    // Column items stack in call order, so the order of the Compose calls below is
                    // the section order in the PDF; content that does not fit continues on the
                    // following pages.
                    page.Content().Column(column =>
                    {
                        // --- 1. HEADER ---
                        ComposeHeader(column, fullName, jobTitle, email, phone, location, website);

                        // --- 2. SUMMARY ---
                        ComposeSummary(column, jobTitle, faker);

                        // --- 3. EXPERIENCE ---
                        ComposeExperience(column, person, faker);

                        // --- 4. EDUCATION ---
                        ComposeEducation(column, faker);

                        // --- 5. SKILLS ---
                        ComposeSkills(column);

                        // --- 6. PERSONAL PROJECTS ---
                        ComposeProjects(column, faker);
                    });
                });
            }).GeneratePdf(outputPath);
        }

        // ==========================================
        // HELPER METHODS FOR STRUCTURE
        // ==========================================

        private static void ComposeHeader(ColumnDescriptor column, string name, string title, string email, string phone, string location, string website)
        {
            // Name, dash and title share one centered 16 pt line with only the name semibold; the
            // contact line below joins phone, location, email and website with bullet separators.
            column.Item().AlignCenter().Text(text =>
            {
                text.Span(name).FontSize(16).SemiBold();
                text.Span("  –  ").FontSize(16);
                text.Span(title).FontSize(16);
            });

            column.Item().AlignCenter().Text($"{phone}  •  {location}  •  {email}  •  {website}").FontSize(10);
        }

        private static void ComposeSummary(ColumnDescriptor column, string title, Faker faker)
        {
            // Only the title varies; the rest of the summary is fixed text, and faker is not used
            // here.
            column.Item().PaddingTop(12).Text($"Dedicated {title} with a passion for continuous learning and finding creative solutions in rapidly adapting technology landscapes. Proven ability to transform operational chaos into harmonious, efficient ecosystems. Committed to balancing professional excellence with strong core values. Seeking a long-term role to anchor down and drive value for a forward-thinking organization.").LineHeight(1.2f);
        }

        private static void SectionHeader(ColumnDescriptor column, string title)
        {
            // Every section title sits 15 pt below the previous content, above a 1 pt grey rule.
            column.Item().PaddingTop(15).BorderBottom(1).BorderColor("#bdbdbd").PaddingBottom(2)
                  .Text(title).FontSize(11).SemiBold().LineHeight(1.2f);
        }

        private static void ComposeExperience(ColumnDescriptor column, IdentityModel person, Faker faker)
        {
            SectionHeader(column, "WORK EXPERIENCE");

            // Current Job
            string jobStartDate = person.HireDate.ToString("MM/yyyy");
            string currentBullets = GetRandomItBullets(faker, 4);
            // The current job uses the person's hire date, city and state. A null Company or
            // Occupation falls back to a random company name or "Senior Engineer", so with a null
            // Occupation the header says "System Engineer" while this entry says "Senior
            // Engineer".
            ComposeJob(column, person.Company ?? faker.Company.CompanyName(), $"{person.City}, {person.State}", person.Occupation ?? "Senior Engineer", $"{jobStartDate} to Present", currentBullets);

            // Past Job
            DateTime prevEndDate = person.HireDate.AddMonths(-1);
            // The previous job ends one month before the hire date and lasts 2 to 6 whole years,
            // e.g. a hire in March of year Y with a draw of 4 gives February Y−4 to February Y.
            DateTime prevStartDate = prevEndDate.AddYears(-faker.Random.Int(2, 6));
            string prevBullets = GetRandomItBullets(faker, 3);
            ComposeJob(column, faker.Company.CompanyName(), $"{faker.Address.City()}, {faker.Address.StateAbbr()}", faker.Name.JobTitle(), $"{prevStartDate:MM/yyyy} to {prevEndDate:MM/yyyy}", prevBullets);
        }

        private static void ComposeJob(ColumnDescriptor column, string company, string location, string title, string dates, string bullets)
        {
            // The first row has a single relative item, so company and location take the full
            // width. The second row puts the italic title on the left and the dates in an
            // auto-sized cell at the right edge.
            column.Item().PaddingTop(8).Row(row =>
            {
                row.RelativeItem().Text(text =>
                {
                    text.Span(company).SemiBold();
                    text.Span($" – {location}");
                });
            });
            column.Item().Row(row =>
            {
                row.RelativeItem().Text(title).Italic();
                row.AutoItem().Text(dates);
            });
            // bullets is one newline-joined string, so each bullet renders on its own line within
            // a single text block.
            column.Item().PaddingTop(4).Text(bullets).LineHeight(1.2f);
        }

        private static void ComposeEducation(ColumnDescriptor column, Faker faker)
        {
            SectionHeader(column, "EDUCATION AND CERTIFICATIONS");
            string degree = faker.PickRandom(new[] { "BS in Computer Science", "AS in Information Technology", "BS in Cybersecurity", "AS in Computer Technology" });
            // The school name is a random city with " University" appended, so it is unrelated to
            // the person's location.
            string school = faker.Address.City() + " University";

            column.Item().PaddingTop(6).Text(text =>
            {
                text.Span(school + ": ").SemiBold();
                text.Span(degree);
            });
        }

        private static void ComposeSkills(ColumnDescriptor column)
        {
            SectionHeader(column, "TECHNICAL SKILLS & COMPETENCIES");

            // Skills are the same fixed lines on every résumé.
            column.Item().PaddingTop(6).Text(text =>
            {
                text.Span("System Administration: ").SemiBold();
                text.Span("Windows Server, Linux (Ubuntu, CentOS), Active Directory, Group Policy, User Management.");
            });
            column.Item().PaddingTop(3).Text(text =>
            {
                text.Span("Cloud & Identity: ").SemiBold();
                text.Span("Microsoft Azure, Exchange Online, Teams, Entra ID, SharePoint, Intune.");
            });
            column.Item().PaddingTop(3).Text(text =>
            {
                text.Span("Virtualization & Backups: ").SemiBold();
                text.Span("VMware, Hyper-V, Proxmox VE, KVM, Veeam, Cloud Backup Solutions.");
            });
            column.Item().PaddingTop(3).Text(text =>
            {
                text.Span("Networking & Security: ").SemiBold();
                text.Span("Cisco, Fortinet, Palo Alto, VLAN Management, MFA, Conditional Access, DNS, DHCP.");
            });
        }

        private static void ComposeProjects(ColumnDescriptor column, Faker faker)
        {
            SectionHeader(column, "PERSONAL PROJECTS");

            column.Item().PaddingTop(6).Text(text =>
            {
                text.Span("Homelab: ").SemiBold();
                text.Span("Self-hosted virtualization cluster utilizing Docker containers for automation and network monitoring.");
            });
            column.Item().PaddingTop(3).Text(text =>
            {
                text.Span("Open Source: ").SemiBold();
                text.Span("Contributor to various infrastructure-as-code modules hosted on GitHub.");
            });
        }

        private static string GetRandomItBullets(Faker faker, int count)
        {
            string[] pool = new[] {
                "Engineered an immutable backup solution utilizing enterprise software, ensuring 99.9% uptime and zero data loss.",
                "Facilitated the enterprise-wide migration to a modern cloud environment for over 1,500 active users.",
                "Deployed comprehensive vulnerability and patch management systems, achieving a 100% compliance rating in security audits.",
                "Configured zero-touch deployment protocols, significantly reducing end-user device build-out times by 80%.",
                "Led a team of cross-functional engineers to successfully migrate legacy infrastructure to the cloud, reducing operational costs by 22%.",
                "Developed and maintained extensive technical documentation and runbooks for internal knowledge bases.",
                "Automated routine administrative tasks using PowerShell and Python, saving the IT department 15 hours per week.",
                "Implemented Single Sign-On (SSO) and Multi-Factor Authentication (MFA) across all enterprise applications."
            };
            // Draws count distinct entries from the eight-item pool in random order, so count must
            // not exceed 8; the callers above ask for 4 and 3.
            var chosen = faker.PickRandom(pool, count);
            // Each entry gets a bullet prefix and the entries are joined with newlines, e.g. two
            // picks A and B yield "• A\n• B".
            return string.Join("\n", chosen.Select(b => $"• {b}"));
        }
    }
}
