/*
 * Data-contract result holding a list of bookmarks next to an overall error code and description
 * for the whole request. Each bookmark has a camera, a timestamp, a name, a description and its
 * own error fields. The outer error starts as Unknown and is changed through SetError. Each
 * BookmarkEntityInfo copies its error once from the Error passed to its constructor. Bookmarks
 * sort by name through CompareTo.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;

namespace SolneDor.GatewayService
{
    [DataContract]
    public class BookmarkEntities
    {
        [DataMember]
        [XmlElement(ElementName = "errorCode")]
        public int ErrorCode { get { return _error; } set { _error = value; SetError((ErrorCode)value); } }

        private int _error = (int)Error.Unknown.Code;

        [DataMember]
        [XmlElement(ElementName = "errorDescription")]
        public string ErrorDescription = Error.Unknown.ToString();

        [DataMember]
        [XmlElement(ElementName = "entities")]
        public List<BookmarkEntityInfo> Entities = new List<BookmarkEntityInfo>();

        // helper methods
        public void SetError(ErrorCode error, System.Globalization.CultureInfo culture)
        {
            ErrorUtils.SetError(out _error, out ErrorDescription, error, culture);
        }

        public void SetError(ErrorCode error)
        {
            SetError(error, null);
        }
    }

    [DataContract]
    public struct BookmarkEntityInfo : IComparable
    {
        [DataMember]
        public int ErrorCode;

        [DataMember]
        public string ErrorDescription;

        [DataMember]
        public long BookmarkID;

        [DataMember]
        public long CameraEntityID;

        [DataMember]
        public long Timestamp;

        [DataMember]
        public string Name;

        [DataMember]
        public string Description;

        public BookmarkEntityInfo(
            string name,
            long bookmarkID,
            string description,
            long cameraEntityID,
            long timestamp,
            Error error)
        {
            BookmarkID = bookmarkID;
            Name = name;
            CameraEntityID = cameraEntityID;
            Description = description;
            Timestamp = timestamp;

            // These per-item error fields are set once here from the Error object and are not tied
            // to the outer SetError helper.
            ErrorCode = (int)(error.Code);
            ErrorDescription = error.ToString();
        }

        public int CompareTo(object obj)
        {
            // Orders by Name only; any object that is not a BookmarkEntityInfo compares as equal
            // (0).
            if (obj is BookmarkEntityInfo)
            {
                return Name.CompareTo(((BookmarkEntityInfo)obj).Name);
            }
            return 0;
        }
    }



}
