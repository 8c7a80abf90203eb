/*
 * Holds one write protection entry of an installation: its ID, its name and a start and stop time.
 * The times are stored only as long values; StartDateTime and StopDateTime convert them through
 * LongToDateTime on each read and through DateTimeToLong on write. Every setter is private, so an
 * instance does not change after construction.
 */
using System;
using System.Windows;
using SolneDor.Base;

namespace SolneDor.Controls
{
    /// <summary>
    /// Registers no dependency properties; its values live in the plain fields below.
    /// </summary>
    public class WriteProtection : DependencyObject
    {
        #region Fields

        Guid _installationIDProperty;

        long _idProperty;

        string _nameProperty;

        long _startProperty;

        long _stopProperty;
        #endregion Fields
        public Guid InstallationID
        {
            get
            {
                return this._installationIDProperty;
            }

            private set
            {
                this._installationIDProperty = value;
            }
        }

        public long ID
        {
            get
            {
                return this._idProperty;
            }
                         
            private set
            {
                this._idProperty = value;
            }
        }

        public string Name
        {
            get
            {
                return this._nameProperty;
            }

            private set
            {
                this._nameProperty = value;
            }
        }

        public long Start
        {
            get
            {
                return this._startProperty;
            }

            private set
            {
                this._startProperty = value;
            }
        }

        public DateTime StartDateTime
        {
            get
            {
                return Start.LongToDateTime();
            }

            // Writes through to Start, so Start and StartDateTime always describe the same stored
            // value.
            private set
            {
                Start = value.DateTimeToLong();
            }
        }

        public long Stop
        {
            get
            {
                return this._stopProperty;
            }

            private set
            {
                this._stopProperty = value;
            }
        }

        public DateTime StopDateTime
        {
            get
            {
                return Stop.LongToDateTime();
            }

            private set
            {
                Stop = value.DateTimeToLong();
            }
        }

        #region Constructor
        /// <summary>
        /// Start and stop are stored as given, with no conversion.
        /// </summary>
        public WriteProtection(
            Guid installationID, 
            long id, 
            string name, 
            long start, 
            long stop)
		{
            InstallationID = installationID;
            ID = id;
            Name = name;
            Start = start;
            Stop = stop;
        }

        /// <summary>
        /// Takes the times as DateTime and stores them converted with DateTimeToLong, so reading
        /// StartDateTime back yields what LongToDateTime makes of that long.
        /// </summary>
        public WriteProtection(
            Guid installationID,
            long id,
            string name,
            DateTime start,
            DateTime stop)
		{
            InstallationID = installationID;
            ID = id;
            Name = name;
            StartDateTime = start;
            StopDateTime = stop;
        }
        #endregion Constructor
    }
}
