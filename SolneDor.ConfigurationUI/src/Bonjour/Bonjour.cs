/*
 * Declares COM interop types for a DNS service discovery library: error codes, option flags, and a
 * callback delegate that reports a failed operation. The delegate receives the failing service
 * object together with a DNSSDError value. Each type carries a TypeIdentifier with the same scope
 * GUID and its own name, so the runtime can treat it as equivalent to the matching type elsewhere.
 */
using System;
using System.Runtime.InteropServices;

namespace Bonjour
{

    /// <summary>
    /// The Guid gives this enum the same identity as the matching COM type, so values cross the
    /// interop boundary as plain integers.
    /// </summary>
    [Guid("3B0059E7-5297-4301-9AAB-1522F31EC8A7")]
    [TypeIdentifier("18fbed6d-f2b7-4ec8-a4a4-46282e635308", "Bonjour.DNSSDError")]
    public enum DNSSDError
    {
        kDNSSDError_NoError = 0,
        /// <summary>
        /// Error codes count down from -65537. No member has -65546, so that code would show only
        /// as a number.
        /// </summary>
        kDNSSDError_Unknown = -65537,
        kDNSSDError_NoSuchName = -65538,
        kDNSSDError_NoMemory = -65539,
        kDNSSDError_BadParam = -65540,
        kDNSSDError_BadReference = -65541,
        kDNSSDError_BadState = -65542,
        kDNSSDError_BadFlags = -65543,
        kDNSSDError_Unsupported = -65544,
        kDNSSDError_NotInitialized = -65545,
        kDNSSDError_AlreadyRegistered = -65547,
        kDNSSDError_NameConflict = -65548,
        kDNSSDError_Invalid = -65549,
        kDNSSDError_Firewall = -65550,
        kDNSSDError_Incompatible = -65551,
        kDNSSDError_BadInterfaceIndex = -65552,
        kDNSSDError_Refused = -65553,
        kDNSSDError_NoSuchRecord = -65554,
        kDNSSDError_NoAuth = -65555,
        kDNSSDError_NoSuchKey = -65556,
        kDNSSDError_NATTraversal = -65557,
        kDNSSDError_DoubleNAT = -65558,
        kDNSSDError_BadTime = -65559,
        kDNSSDError_BadSig = -65560,
        kDNSSDError_BadKey = -65561,
        kDNSSDError_Transient = -65562,
        kDNSSDError_ServiceNotRunning = -65563,
        kDNSSDError_NATPortMappingUnsupported = -65564,
        kDNSSDError_NATPortMappingDisabled = -65565,
        kDNSSDError_NoRouter = -65566,
        kDNSSDError_PollingMode = -65567,
    }

    [Guid("4085DD59-D0E1-4EFE-B6EE-DDBF7631B9C0")]
    [TypeIdentifier("18fbed6d-f2b7-4ec8-a4a4-46282e635308", "Bonjour.DNSSDFlags")]
    public enum DNSSDFlags
    {
        /// <summary>
        /// Members are single bits that can be combined with bitwise OR. Without a [Flags]
        /// attribute, ToString on a combination such as 0x10 | 0x400 = 0x410 prints 1040.
        /// </summary>
        kDNSSDFlagsMoreComing = 1,
        kDNSSDFlagsDefault = 4,
        kDNSSDFlagsNoAutoRename = 8,
        kDNSSDFlagsShared = 0x10,
        kDNSSDFlagsUnique = 0x20,
        kDNSSDFlagsBrowseDomains = 0x40,
        kDNSSDFlagsRegistrationDomains = 0x80,
        kDNSSDFlagsLongLivedQuery = 0x100,
        kDNSSDFlagsAllowRemoteQuery = 0x200,
        kDNSSDFlagsForceMulticast = 0x400,
        kDNSSDFlagsForce = 0x800,
        kDNSSDFlagsReturnIntermediates = 0x1000,
        kDNSSDFlagsNonBrowsable = 0x2000,
    }

    [TypeIdentifier("18fbed6d-f2b7-4ec8-a4a4-46282e635308", "Bonjour._IDNSSDEvents_OperationFailedEventHandler")]
    public delegate void _IDNSSDEvents_OperationFailedEventHandler([In, MarshalAs(UnmanagedType.Interface)] DNSSDService service, [In] DNSSDError error);

}
