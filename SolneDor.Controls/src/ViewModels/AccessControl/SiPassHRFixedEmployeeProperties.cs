/*
 * Holds fixed string constants naming employee properties, one per field, with no behaviour or
 * state.
 */
namespace SolneDor.Controls.ViewModels.AccessControl
{
	/// <summary>
	/// Not static, so it can be instantiated, but it holds no instance data.
	/// </summary>
	public class SiPassHRFixedEmployeeProperties
	{
		/// <summary>
		/// Each value is the PascalCase form of the constant's words, for example CARD_NUMBER is
		/// "CardNumber"; compared as plain strings, case matters. Being const, these values are
		/// compiled into the code that uses them, so a change takes effect there only after
		/// recompiling.
		/// </summary>
		public const string CARD_NUMBER = "CardNumber";
		public const string FIRST_NAME = "FirstName";
		public const string LAST_NAME = "LastName";
		public const string EMPLOYEE_NUMBER = "EmployeeNumber";
		public const string EMPLOYEE_ID = "EmployeeId";
		public const string CARD_STATUS = "CardStatus";
		public const string START_DATE = "StartDate";
		public const string START_DATE_TIME = "StartDateTime";
		public const string END_DATE = "EndDate";
		public const string END_DATE_TIME = "EndDateTime";
		public const string CARD_TRACE = "CardTrace";
		public const string PIN_NUMBER = "PinNumber";
		public const string WORKGROUP = "Workgroup";
		public const string TITLE = "Title";
		public const string DATE_OF_BIRTH = "DateOfBirth";
		public const string ADDRESS = "Address";
		public const string PHONE_NUMBER = "PhoneNumber";
		public const string MOBILE_NUMBER = "MobileNumber";
		public const string PAGER_NUMBER = "PagerNumber";
		public const string EMAIL_ADDRESS = "EmailAddress";
		public const string USE_EMAIL = "UseEmail";
		public const string PAYROLL_NUMBER = "PayrollNumber";
		public const string CAR_REGO1 = "CarRego1";
		public const string CAR_MODEL1 = "CarModel1";
		public const string CAR_COLOUR1 = "CarColour1";
		public const string CAR_REGO2 = "CarRego2";
		public const string CAR_MODEL2 = "CarModel2";
		public const string CAR_COLOUR2 = "CarColour2";
		public const string CARD_TEMPLATE = "CardTemplate";
		public const string PRINT_DATE = "PrintDate";
		public const string PRINT_NUMBER = "PrintNumber";
		public const string ISOLATE = "Isolate";
		public const string VISITOR = "Visitor";
		public const string VOID = "Void";
		public const string LAST_UPDATED_TIME = "LastUpdatedTime";
		public const string IMAGE_UPDATE_DATE = "ImageUpdateDate";
		public const string ACCESSIBILITY = "Accessibility";
		public const string IMAGE_NAME = "ImageName";
		public const string MOBILE_SP = "MobileSP";
		public const string PAGER_SP = "PagerSP";
		public const string GENERAL_DATA = "GeneralData";
		public const string REFERENCE = "Reference";
		public const string PIN_ERROR_DISABLED = "PinErrorDisabled";
		public const string TIMED_REENTRY_EXCLUSION = "TimedReEntryExclusion";
		public const string REVISION = "Revision";
		public const string PIN_AS_CARD = "PinAsCard";
		public const string SELF_AUTHORISE = "SelfAuthorise";
		public const string APB_EXCLUSION = "APBExclusion";
		public const string SUPERVISOR = "Supervisor";
	}
}
