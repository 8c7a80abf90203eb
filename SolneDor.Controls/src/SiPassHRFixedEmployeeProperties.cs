/*
 * Holds employee property names as string constants whose values equal their identifiers, so
 * callers can refer to a property by a compile-checked name instead of a literal.
 */
using System;
using SolneDor.BusinessLogic.Data.SiPassHR;
using SolneDor.Base;
using SolneDor.Base.TracingService;


namespace SolneDor.Controls
{
    public class SiPassHRFixedEmployeeProperties
    {
        /// <summary>
        /// Because these are const, their values are copied into calling assemblies at compile
        /// time, so changing a value here only takes effect in callers after they are rebuilt.
        /// </summary>
        public const string CardNumber = "CardNumber";
        public const string FirstName = "FirstName";
        public const string LastName = "LastName";
        public const string EmployeeNumber = "EmployeeNumber";
        public const string EmployeeId = "EmployeeId";
        public const string CardStatus = "CardStatus";
        public const string StartDate = "StartDate";
        public const string StartDateTime = "StartDateTime";
        public const string EndDate = "EndDate";
        public const string EndDateTime = "EndDateTime";
        public const string CardTrace = "CardTrace";
        public const string PinNumber = "PinNumber";
        public const string Workgroup = "Workgroup";
        public const string Title = "Title";
        public const string DateOfBirth = "DateOfBirth";
        public const string Address = "Address";
        public const string PhoneNumber = "PhoneNumber";
        public const string MobileNumber = "MobileNumber";
        public const string PagerNumber = "PagerNumber";
        public const string EmailAddress = "EmailAddress";
        public const string UseEmail = "UseEmail";
        public const string PayrollNumber = "PayrollNumber";
        /// <summary>
        /// The suffixes 1 and 2 give two separate sets of registration, model and colour names.
        /// </summary>
        public const string CarRego1 = "CarRego1";
        public const string CarModel1 = "CarModel1";
        public const string CarColour1 = "CarColour1";
        public const string CarRego2 = "CarRego2";
        public const string CarModel2 = "CarModel2";
        public const string CarColour2 = "CarColour2";
        public const string CardTemplate = "CardTemplate";
        public const string PrintDate = "PrintDate";
        public const string PrintNumber = "PrintNumber";
        public const string Isolate = "Isolate";
        public const string Visitor = "Visitor";
        public const string Void = "Void";
        public const string LastUpdatedTime = "LastUpdatedTime";
        public const string ImageUpdateDate = "ImageUpdateDate";
        public const string Accessibility = "Accessibility";
        public const string ImageName = "ImageName";
        public const string MobileSP = "MobileSP";
        public const string PagerSP = "PagerSP";
        public const string GeneralData = "GeneralData";
        public const string Reference = "Reference";
        public const string PinErrorDisabled = "PinErrorDisabled";
        public const string TimedReEntryExclusion = "TimedReEntryExclusion";
        public const string Revision = "Revision";
        public const string PinAsCard = "PinAsCard";
        public const string SelfAuthorise = "SelfAuthorise";
        public const string APBExclusion = "APBExclusion";
        public const string Supervisor = "Supervisor";
    }
}
