/*
 * Password protection choices for an export; UserSpecificPassword shares its underlying value with
 * USER_SPECIFIC_PASSWORD.
 */
namespace Lanratra.Export.Advanced.Contract.Export.Enums
{
    public enum ProtectionMode
    {
        NONE,
        USER_SPECIFIC_PASSWORD,
        DOMAIN_SPECIFIC_PASSWORD,

        // Other spellings that callers use.
        UserSpecificPassword = USER_SPECIFIC_PASSWORD,
    }

}
