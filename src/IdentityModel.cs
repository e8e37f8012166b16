/*
 * Holds one generated person as a flat set of settable properties. IdentityEngine's Faker fills
 * them rule by rule, the details window binds to them and the exports write them out. Property
 * names match the CSV header and the SQLite columns one to one. Strings start empty rather than
 * null, and Guid is kept as text. Age is stored rather than computed, so it is only as current as
 * the moment of generation.
 */
using System;

namespace RandomIdentityGenerator
{
    public class IdentityModel
    {
        public string SSN { get; set; } = string.Empty;
        public string Gender { get; set; } = string.Empty;
        public string GivenName { get; set; } = string.Empty;
        public string Surname { get; set; } = string.Empty;
        public string StreetAddress { get; set; } = string.Empty;
        public string City { get; set; } = string.Empty;
        public string State { get; set; } = string.Empty;
        public string ZipCode { get; set; } = string.Empty;
        public string PersonalEmail { get; set; } = string.Empty;
        public string CompanyEmail { get; set; } = string.Empty;
        public string Username { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        public string TelephoneNumber { get; set; } = string.Empty;
        public DateTime Birthday { get; set; }
        public int Age { get; set; }
        public string MaritalStatus { get; set; } = string.Empty;
        public int Dependents { get; set; }
        public DateTime HireDate { get; set; }
        public string Occupation { get; set; } = string.Empty;
        public string Department { get; set; } = string.Empty;
        /// <summary>
        /// A decimal that the generator rounds to two places.
        /// </summary>
        public decimal Salary { get; set; }
        public string Company { get; set; } = string.Empty;
        public string BloodType { get; set; } = string.Empty;
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Guid { get; set; } = string.Empty;
        public string EmployeeId { get; set; } = string.Empty;
        public string EmployeeNumber { get; set; } = string.Empty;
    }
}
