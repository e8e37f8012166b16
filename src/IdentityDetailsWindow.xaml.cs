/*
 * Shows one IdentityModel in a window and lets the user copy it as a plain-text profile. The
 * record becomes the DataContext for the window's bindings. The copy button rebuilds the text from
 * that same record each time it is pressed.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RandomIdentityGenerator
{
    public partial class IdentityDetailsWindow : Window
    {
        private IdentityModel _person;

        public IdentityDetailsWindow(IdentityModel person)
        {
            InitializeComponent();
            _person = person;
            this.DataContext = _person;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e) => this.Close();

        /// <summary>
        /// Builds a sectioned profile (personal, contact, employment and accounts) and puts it on
        /// the clipboard. Dates use month/day/year, and salary uses the current culture's currency
        /// format, so 52000.5 shows as $52,000.50 under a US culture.
        /// </summary>
        private void BtnCopy_Click(object sender, RoutedEventArgs e)
        {
            var sb = new StringBuilder();
            sb.AppendLine("=== IDENTITY PROFILE ===");
            sb.AppendLine($"Name: {_person.GivenName} {_person.Surname}");
            sb.AppendLine($"SSN: {_person.SSN}");
            sb.AppendLine($"DOB: {_person.Birthday:MM/dd/yyyy} (Age: {_person.Age})");
            sb.AppendLine($"Gender: {_person.Gender}");
            sb.AppendLine($"Marital Status: {_person.MaritalStatus} (Dependents: {_person.Dependents})");
            sb.AppendLine($"Blood Type: {_person.BloodType}");
            sb.AppendLine();
            sb.AppendLine("=== CONTACT INFO ===");
            sb.AppendLine($"Address: {_person.StreetAddress}, {_person.City}, {_person.State} {_person.ZipCode}");
            sb.AppendLine($"Phone: {_person.TelephoneNumber}");
            sb.AppendLine($"Personal Email: {_person.PersonalEmail}");
            sb.AppendLine();
            sb.AppendLine("=== EMPLOYMENT ===");
            sb.AppendLine($"Company: {_person.Company}");
            sb.AppendLine($"Job Title: {_person.Occupation}");
            sb.AppendLine($"Department: {_person.Department}");
            sb.AppendLine($"Hire Date: {_person.HireDate:MM/dd/yyyy}");
            sb.AppendLine($"Salary: {_person.Salary:C}");
            sb.AppendLine($"Company Email: {_person.CompanyEmail}");
            sb.AppendLine($"Employee Number: {_person.EmployeeNumber}");
            sb.AppendLine();
            sb.AppendLine("=== SYSTEM ACCOUNTS ===");
            sb.AppendLine($"Username: {_person.Username}");
            sb.AppendLine($"Password: {_person.Password}");
            sb.AppendLine($"System GUID: {_person.Guid}");

            Clipboard.SetText(sb.ToString());
            // The new label and background stay after copying; nothing resets them while the
            // window is open.
            BtnCopy.Content = "COPIED!";
            BtnCopy.Background = new SolidColorBrush(Colors.DarkBlue);
        }
    }
}
