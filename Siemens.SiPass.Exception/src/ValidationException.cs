/*
 * Defines an exception that carries a list of error codes from the enum below, so one throw can
 * report several validation failures. Constructors fill the list from a single code, a caller's
 * list, or serialized data, and the message-only constructors leave it empty. GetObjectData writes
 * a count and then one indexed entry per code, and the serialization constructor reads them back
 * under the same key names, so the two must stay in step. Code gives the first entry, or OK when
 * there is none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
namespace Siemens.SiPass.Exception
{
    [Serializable()]
    public class ValidationException : System.Exception
    {
        /// <summary>
        /// Starts empty, so the message-only constructors and the serialization constructor can add
        /// to it and Code returns OK rather than failing.
        /// </summary>
        private List<ErrorCodeEnum> mCodeList = new List<ErrorCodeEnum>();

        public ValidationException() : base() { }
        public ValidationException(string message) : base(message) { }
        public ValidationException(string message, System.Exception inner) : base(message, inner) { }
        public ValidationException(List<ErrorCodeEnum> pCodeList, string message = null, System.Exception inner = null)
            : base(message, inner)
        {
            // The caller's list is kept by reference, not copied, so later changes the caller
            // makes to it show through Codes and Code.
            this.mCodeList = pCodeList;
        }
        public ValidationException(ErrorCodeEnum pCode, string message = null, System.Exception inner = null)
            : base(message, inner)
        {
            // Wraps a single code in a new list so Codes and Code treat it the same way as the
            // list form.
            this.mCodeList = new List<ErrorCodeEnum>() { pCode };
        }
        //Method for serializing
        protected
                ValidationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Reads the count written by GetObjectData; for an exception serialized with two codes
            // this is 2, and the loop then reads ValidationResult_0 and ValidationResult_1.
            int count = info.GetInt32("ResultNumber");
            for (int i = 0; i < count; i++)
            {
                // This key format must match the one built in GetObjectData exactly, or GetInt32
                // will not find the entry on deserialization.
                string key = "ValidationResult_" + i.ToString();
                // Each code is read back as its integer value and cast to the enum, so the enum
                // numbers must not change between writing and reading.
                ErrorCodeEnum code = (ErrorCodeEnum)info.GetInt32(key);
                mCodeList.Add(code);
            }
        }
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The count goes first so the reading side knows how many indexed keys to fetch; an
            // empty list writes 0 and no entries.
            info.AddValue("ResultNumber", mCodeList.Count);
            int index = 0;
            foreach (var code in mCodeList)
            {
                string key = "ValidationResult_" + index.ToString();
                // The index runs from 0 in list order, so codes come back in the same order and
                // Code still returns the same first entry.
                info.AddValue(key, code);
                ++index;
            }
            // The base call adds the standard exception data such as message and inner exception
            // alongside the codes.
            base.GetObjectData(info, context);
        }
        /// <summary>
        /// Returns the live list itself, so callers that add or remove entries change this
        /// exception's codes.
        /// </summary>
        public List<ErrorCodeEnum> Codes
        {
            get { return mCodeList; }
        }
        public ErrorCodeEnum Code
        {
            get
            {
                // For example, a list of VENUE_EMPTY_NAME then VENUE_NAME_TOO_LONG yields
                // VENUE_EMPTY_NAME, while an empty list yields OK (0).
                if (mCodeList.Count != 0)
                {
                    return mCodeList.First();
                }
                else
                {
                    return ErrorCodeEnum.OK;
                }
            }
        }
    }
    /// <summary>
    /// Codes are grouped by area in numeric ranges: 0-99 general, 100s venues, 200s bookings, up to
    /// 1100s admin. New codes should fall in their area's range, and existing numbers should not
    /// change, since the serialization code stores and restores them as integers.
    /// </summary>
    [Serializable()]
    public enum ErrorCodeEnum
    {
        #region General Errors [0xx]
        // no error
        OK                          = 0,
        UNKNOWN                     = 1,
        SERVER_INTERNAL             = 2,
        UNAUTHORISED                = 3,  
        INVALID_LOGIN               = 4,
        TOO_MANY_WEB_CLIENTS        = 5,
        ACCESS_DENIED               = 6,
        SQL_DEADLOCK                = 7,
	    #endregion
		 
		#region Venue Errors [1XX]
        /// <summary>
        /// Venue codes run from 100; the next free number in this group is 109.
        /// </summary>
        UNKNOWN_VENUE               = 100,
        VENUE_INACCESSIBLE          = 101,
        VENUE_HAS_BOOKINGS          = 102,
        VENUE_OUTDATED              = 103,
        VENUE_HAS_VIEWS             = 104,
        VENUE_EMPTY_NAME            = 105,
        VENUE_DUPLICATE_NAME        = 106,
        VENUE_NAME_TOO_LONG         = 107,
        VENUE_HAS_EXTERNAL_SYSTEMS  = 108,
		#endregion
		 
		#region Venue booking Errors [2XX]
        /// <summary>
        /// Booking codes cover single bookings (200-208) and recurring ones (209-212).
        /// </summary>
        UNKNOWN_VENUE_BOOKING                 = 200,
        VENUE_BOOKING_OUTDATED                = 201,
        VENUE_BOOKING_EMPTY_NAME              = 202,
        VENUE_BOOKING_NAME_TOO_LONG           = 203,
        VENUE_BOOKING_NO_OWNER                = 204,
        VENUE_BOOKING_INVALID_USERNAME        = 205,
        VENUE_BOOKING_DUPLICATE_PARTICIPANT   = 206,
        VENUE_BOOKING_DUPLICATE_OWNER         = 207,
        VENUE_BOOKING_DUPLICATE_WORKGROUP     = 208,		
        UNKNOWN_RECURRING_VENUE_BOOKING       = 209,
        RECURRING_VENUE_BOOKING_INVALID_USERNAME       = 210,
        RECURRING_VENUE_BOOKING_OUTDATED               = 211,
        RECURRING_VENUE_BOOKING_INCORRECT              = 212,
        #endregion   
        
        #region Cardholder Errors [3XX]
        UNKNOWN_CARDHOLDER                         = 300,
        EMPLOYEE_NAME_EMPTY                        = 301,
        EMPLOYEE_END_DATE_BEFORE_START_DATE        = 302,
        EMPLOYEE_NO_PRIMARY_WORKGROUP              = 303,
        EMPLOYEE_TOO_MANY_PRIMARY_WORKGROUPS       = 304,
        EMPLOYEE_NO_APB_WORKGROUP                  = 305,
        EMPLOYEE_TOO_MANY_APB_WORKGROUPS           = 306,
        EMPLOYEE_CARD_NUMBER_INVALID               = 307,
        EMPLOYEE_CARD_END_DATE_BEFORE_START_DATE   = 308,
        EMPLOYEE_CARD_NUMBER_DUPLICATE             = 309,
        EMPLOYEE_PIN_DUPLICATE                     = 310,
        EMPLOYEE_CARD_CREDENTIAL_PROFILE_DUPLICATE = 311,	
		EMPLOYEE_LICENSE_LIMIT = 312,
		EMPLOYEE_DOES_NOT_EXIST = 313,
		EMPLOYEE_INVALID_GID = 314,
        #endregion
		
        #region Access Level Errors [4XX]
        ACCESS_LEVEL_DOES_NOT_EXIST = 400,
        ACCESS_LEVEL_EMPTY          = 401,
        ACCESS_LEVEL_ASSIGNED_TO_VENUE = 402,
        #endregion
		
        #region Access Group Errors [5XX]
        ACCESS_GROUP_DOES_NOT_EXIST    = 500,
        ACCESS_GROUP_EMPTY             = 501,
        ACCESS_GROUP_ASSIGNED_TO_VENUE = 502,
        #endregion

        #region Workgroup Errors [6XX]
        WORKGROUP_DOES_NOT_EXIST = 600,
        #endregion

        #region Time Schedule Errors [7XX]
        TIME_SCHEDULE_DOES_NOT_EXIST           = 700,
        #endregion

        #region Point Errors [8XX]
        UNKNOWN_POINT_TYPE                  = 800,
        UNKNOWN_POINT_GROUP_TYPE            = 801,
        #endregion

        #region Access Rule Errors [9XX]
        UNKNOWN_ACCESS_RULE                  = 900,
        UNKNOWN_ACCESS_CONTROL_TYPE          = 901,
        ACCESS_RULE_WITHOUT_TIME_SCHEDULE    = 902,
        #endregion

        #region Dependency Errors [1XXX]
        // Returned when an object is about to be deleted but it is in use by another object
        DEPENDENCY_ERROR           = 1000,
        /// <summary>
        /// Each specific dependency code names the kind of object that blocks the deletion,
        /// alongside the general code 1000.
        /// </summary>
        DEPENDENCY_ERROR_CARDHOLDER= 1001,
        DEPENDENCY_ERROR_WORKGROUP = 1002,
        DEPENDENCY_ERROR_VENUE     = 1003,
        DEPENDENCY_ERROR_ACCESS_GROUP = 1004,
        DEPENDENCY_ERROR_ASP_ACTIVITY = 1005,
        #endregion

        #region Admin Errors [11XX]
        /// <summary>
        /// Admin codes describe generic field and object problems that are not tied to one area.
        /// </summary>
        NO_FIELD_REQUESTED      = 1100,
        UNKNOWN_FIELD           = 1101,
        IN_USE_CANNOT_UPDATE    = 1102,
        OBJECT_DOES_NOT_EXIST   = 1103,
        INVALID_ID              = 1104,
        DUPLICATE_NAME          = 1105,
        FIELD_EMPTY             = 1106,
        FIELD_LENGTH_EXCEEDED   = 1107,
        #endregion

    }
}
