/*
 * Carries the data of a license service request: a mode, an INR value and a product ID, plus
 * optional contact and address fields. The constructors fill either the three identifying fields
 * alone or every field.
 */
namespace SolneDor.BusinessLogic
{
    public class LicenseServiceRequest
    {
        public int Mode;
        public long INR;
        public string ProductID;

        public string Name;
        public string EMail;
        public string Phone;
        public string Address1;
        public string Address2;
        public string Zip;
        public string City;
        public string Country;

        /// <summary>
        /// Leaves every field at its default, so Mode and INR are zero and all strings are null.
        /// </summary>
        public LicenseServiceRequest()
        {
        }
        /// <summary>
        /// Contact and address fields stay null.
        /// </summary>
        public LicenseServiceRequest(int mode, long inr, string productID)
        {
            Mode = mode;
            INR = inr;
            ProductID = productID;
        }

        /// <summary>
        /// Stores each argument as given, with no check for null or empty values.
        /// </summary>
        public LicenseServiceRequest(int mode, long inr, string productID,
            string name, string email, string phone,
            string address1, string address2, string zip, string city, string country)
        {
            Mode = mode;
            INR = inr;
            ProductID = productID;

            Name = name;
            EMail = email;
            Phone = phone;
            Address1 = address1;
            Address2 = address2;
            Zip = zip;
            City = city;
            Country = country;
        }
    }
}
