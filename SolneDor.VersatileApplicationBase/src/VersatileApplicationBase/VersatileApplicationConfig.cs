/*
 * Keeps module configurations in one shared XML file as a DataSet, in which each table holds one
 * module kind and each row one configuration keyed by its ConfigID. Read loads the file, falling
 * back to a backup copy, and copies the row for the requested ID into the public fields through
 * SetAll. If there is no such row, Write appends one. Write takes the named mutex
 * "mutex_va_config", reads the file again, then updates or adds this instance's row and rewrites
 * the whole file. GetAllConfigurationsAsNumberPair reads every table into a separate DataSet and
 * reports each configuration with its module type, bitness and restart mode. Table name, columns
 * and row values come from Tablename and the virtual GetAll, SetAll and WriteToRow.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Threading;
using SolneDor.Base;
using SolneDor.VersatileApplicationBase.VaCommon;

namespace SolneDor.VersatileApplicationBase
{
    public class VersatileApplicationConfig
    {
        #region public Fields

        /// <summary>
        /// Defaults used until SetAll copies values from a matching row. WriteToRow writes them
        /// back as strings.
        /// </summary>
        public string Name = "SolneDor Analytics";
        public long ServiceID = -1;
        public string ModulIP = "127.0.0.1";
        public string ServerIP = "127.0.0.1";
        public int ModulPort = 60606;
        public int Port = 60724;
        public int ServerPort = 60000;
        public string MasterServerIP = string.Empty;
        public int MasterServerPort = 60000;
        public long LastChanges = -1;

        #endregion

        #region protected Fields

        protected readonly IFileSystem FileSystem;
        protected readonly ILogger Log = LoggerFactory.GetLogger(typeof(VersatileApplicationConfig));
        /// <summary>
        /// Name of the table that Read and Write use. "Generic" is not a key of _moduleTypeMapping,
        /// so GetAllConfigurationsAsNumberPair logs rows in such a table as an unknown module type.
        /// </summary>
        protected string Tablename = "Generic";
        /// <summary>
        /// Parallel arrays filled by GetAll in Write and WriteNew. AddConfigRow pairs them by
        /// index, so there must be at least as many values as names.
        /// </summary>
        protected object[] ConfigDataObjects;
        protected string[] ConfigDataNames;
        #endregion

        #region private Fields

        /// <summary>
        /// DataSet name, which DataSet.WriteXml uses as the root element of the written file.
        /// </summary>
        private readonly string _dsname = "BrateRioConfig";

        /// <summary>
        /// Maps table names in the file to module types. Rows of tables not listed here are logged
        /// as errors and left out of GetAllConfigurationsAsNumberPair.
        /// </summary>
        private readonly Dictionary<string, VaModuleType> _moduleTypeMapping = new Dictionary<string, VaModuleType>()
        {
            {"SolneDorLPRConfig", VaModuleType.LPR},
            {"SolneDorTransgateConfig", VaModuleType.TRANSCODING},
            {"SolneDorSGSConfig", VaModuleType.SGS},
            {"SolneDorVcaApi", VaModuleType.API},
            {"SolneDorAVExport", VaModuleType.AV_EXPORT},
            {"SolneDorAnalyticsPipeline", VaModuleType.ANALYTICS_PIPELINE},
            {"GenericAccessControlConfig", VaModuleType.GENERIC_ACCESS_CONTROL},
            {"GenericDVRConfig", VaModuleType.GenericDVR},
            {"BrateRioAnalyticsServer", VaModuleType.DIGITAL_BARRIERS},
            {"EventInterface", VaModuleType.EVENT_INTERFACE},
            {"AXIS_BWC_Connector", VaModuleType.AXIS_BODY_CAM_CONNECTOR}
        };

        /// <summary>
        /// The DataSet that Read, Write and WriteNew load and change; WriteXml always saves this
        /// one, never a local copy.
        /// </summary>
        private DataSet _configDataSet;
        public string Filename;
        public string BackupName;
        public int ConfigID;
        public bool Force32Bit;
        public int RestartMode;
        #endregion

        #region constructor

        /// <summary>
        /// The directory is created only if it is missing. A failure there only logs a warning, and
        /// later file access then fails inside the read and write catches.
        /// </summary>
        public VersatileApplicationConfig(IFileSystem fileSystem)
        {
            FileSystem = fileSystem;
            _configDataSet = new DataSet(_dsname);
            Filename = FileUtils.CombinePath(EnvironmentUtils.GetConfigurationDirectory(), "va.conf.xml");
            BackupName = FileUtils.CombinePath(EnvironmentUtils.GetConfigurationDirectory(), "va.conf.xml.bk");
            var f = FileSystem.FileInfo.New(Filename);
            if (f.Directory != null && f.Directory.Exists == false)
            {
                try
                {
                    f.Directory.Create();
                }
                catch
                {
                    Log.Warn(nameof(VersatileApplicationConfig), @"Can not create missing directory.");
                }
            }
        }

        #endregion

        #region public Methods

        /// <summary>
        /// Reads into a local DataSet, so _configDataSet and the fields stay untouched. Any parse
        /// error, for example a missing LastChanges column, ends the whole scan and returns the
        /// entries collected up to that point.
        /// </summary>
        public List<VideoAnalyticsConfigNumberPair> GetAllConfigurationsAsNumberPair(bool createBackup = true)
        {
            List<VideoAnalyticsConfigNumberPair> l = new List<VideoAnalyticsConfigNumberPair>();
            try
            {
                DataSet ds = new DataSet(_dsname);
                Log.Debug(nameof(GetAllConfigurationsAsNumberPair), Filename);
                // The result of ReadXml is ignored; if neither file nor backup can be read, the
                // scan has no rows to work on.
                ReadXml(ref ds, createBackup);
                List<int> ids = new List<int>();
                foreach (DataTable dt in ds.Tables)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        var configID = int.Parse(dt.Rows[i]["ConfigID"].ToString());

                        // IDs are unique across all tables: the first row seen for an ID wins.
                        // Because the ID is recorded before the type lookup, an unknown table's
                        // row also hides later rows with the same ID.
                        if (ids.Contains(configID) == false)
                        {
                            ids.Add(configID);
                            if (_moduleTypeMapping.TryGetValue(dt.TableName, out var type))
                            {
                                // Worked cases: AV_EXPORT gives x64 false and CheckForce32Bit
                                // leaves it. LPR gives x64 true and stays 64-bit whatever x86
                                // holds. Any other type with x86 "True" becomes 32-bit, and with
                                // "False" stays 64-bit.
                                var x64 = !Is32Bit(type);
                                x64 = CheckForce32Bit(x64, type, dt, i);
                                var restarttype = GetRestart(dt, i);
                                l.Add(new VideoAnalyticsConfigNumberPair(type, configID,
                                    long.Parse(dt.Rows[i]["LastChanges"].ToString()), x64,
                                    restarttype));
                            }
                            else
                            {
                                Log.Error(nameof(GetAllConfigurationsAsNumberPair),
                                    $@"Unknown module type for {dt.TableName}");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(nameof(GetAllConfigurationsAsNumberPair), $@"Error: {ex}");
            }

            return l;
        }

        /// <summary>
        /// A missing PeriodicRestart column or a non-integer value yields 0.
        /// </summary>
        private static int GetRestart(DataTable dt, int i)
        {
            try
            {
                return int.Parse(dt.Rows[i]["PeriodicRestart"].ToString());
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Only types not already 32-bit, other than LPR, consult the x86 column. If that column is
        /// missing or not a boolean, the module falls back to 32-bit.
        /// </summary>
        private static bool CheckForce32Bit(bool x64, VaModuleType type, DataTable dt, int i)
        {
            if (x64 && type != VaModuleType.LPR)
            {
                try
                {
                    x64 = !bool.Parse(dt.Rows[i]["x86"].ToString());
                }
                catch
                {
                    x64 = false;
                }
            }

            return x64;
        }

        private static bool Is32Bit(VaModuleType type)
        {
            return type == VaModuleType.AV_EXPORT || type == VaModuleType.DIGITAL_BARRIERS;
        }

        /// <summary>
        /// The 20-byte threshold keeps an empty or nearly empty file from overwriting a good
        /// backup. Any existing backup is replaced.
        /// </summary>
        private void CreateBackup()
        {
            IFileInfo fi = FileSystem.FileInfo.New(Filename);
            if (fi.Exists && fi.Length > 20)
            {
                fi.CopyTo(BackupName, true);
                Log.Info(nameof(CreateBackup), @"Configuration backup created.");
            }
        }

        /// <summary>
        /// Copies the backup over the main file under the same 20-byte threshold, overwriting it.
        /// </summary>
        public void RestoreBackup()
        {
            IFileInfo fi = FileSystem.FileInfo.New(BackupName);
            if (fi.Exists && fi.Length > 20)
            {
                fi.CopyTo(Filename, true);
                Log.Info(nameof(RestoreBackup), @"Configuration backup restored.");
            }
        }

        private void WriteXml()
        {
            // File.Create truncates any existing file, so the file ends up holding exactly the
            // current contents of _configDataSet.
            using (var filestream = FileSystem.File.Create(Filename))
            {
                _configDataSet.WriteXml(filestream);
                //Write dataSet
            }
        }

        private bool ReadXml(ref DataSet ds)
        {
            return ReadXml(ref ds, true);
        }

        /// <summary>
        /// Returns true when data was loaded from the file or from the backup, and false only when
        /// both fail. Only a successful read of the main file refreshes the backup, so the backup
        /// always holds the last file that parsed.
        /// </summary>
        private bool ReadXml(ref DataSet ds, bool createBackup)
        {
            try
            {
                // DataSet.Clear drops rows but keeps existing tables and columns, so a table from
                // an earlier read survives with no rows.
                ds.Clear();
                using (var filestream = FileSystem.File.OpenRead(Filename))
                    ds.ReadXml(filestream);
                if (createBackup)
                {
                    try
                    {
                        CreateBackup();
                    }
                    catch (Exception ex)
                    {
                        Log.Warn(nameof(ReadXml), $@"Creating backup failed. {ex}");
                    }
                }

                return true;
            }
            catch (TypeInitializationException ex)
            {
                Log.Error(nameof(ReadXml), $@"Reading Configuration failed. {ex}");
                Log.Error(nameof(ReadXml), @"Process will be terminated and restarted by service controller.");
                // The process is killed only when it is named VMS_VA. Otherwise the method reports
                // success even though ds may hold no data.
                if (Process.GetCurrentProcess().ProcessName.Equals("VMS_VA"))
                {
                    Process.GetCurrentProcess().Kill();
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Warn(nameof(ReadXml), $@"Reading Configuration failed. {ex}");
                try
                {
                    // Loads the backup instead and copies it over the main file, so the next read
                    // finds the restored file.
                    ds.Clear();
                    ds.ReadXml(BackupName);
                    RestoreBackup();
                    return true;
                }
                catch
                {
                    Log.Error(nameof(ReadXml), $@"Reading configuration backup failed.{ex}");
                    return false;
                }
            }
        }

        public void Read(int configID)
        {
            bool configFound = false;
            // A failed read, with no usable backup either, is retried under the config mutex and, if
            // it fails again, creates this module's table. The search below then finds the new row,
            // so a second WriteNew is skipped.
            if (ReadXml(ref _configDataSet) == false)
            {
                // Opens or creates the same named mutex that Write uses, so this retry cannot run
                // alongside another process's write.
                using (var mutex = new Mutex(false, "mutex_va_config"))
                {
                    try
                    {
                        mutex.WaitOne();
                    }
                    catch (AbandonedMutexException)
                    {
                    }

                    try
                    {
                        if (ReadXml(ref _configDataSet) == false)
                        {
                            WriteNew(configID);
                        }
                    }
                    finally
                    {
                        mutex.ReleaseMutex();
                    }
                }
            }

            // If several rows carry the ID, SetAll runs for each one and the last row's values
            // remain.
            foreach (DataTable dt in _configDataSet.Tables)
            {
                if (dt.TableName == Tablename)
                {
                    for (var i = 0; i < dt.Rows.Count; i++)
                    {
                        if (int.Parse(dt.Rows[i]["ConfigID"].ToString()) == configID)
                        {
                            SetAll(dt.Rows[i]);
                            configFound = true;
                        }
                    }
                }
            }

            if (configFound == false)
            {
                // No row for this ID adds a new row, and the table too if it is missing, to the
                // file as read again under the config mutex.
                ConfigID = configID;
                Write();
            }
        }

        /// <summary>
        /// Values are stored as strings. The first nine columns are written only if the table
        /// already has them. The last four are added when missing, so tables in older files gain
        /// them at the next update.
        /// </summary>
        protected virtual void WriteToRow(DataRow row)
        {
            if (row.Table.Columns.Contains("ConfigID"))
            {
                row["ConfigID"] = ConfigID.ToString();
            }

            if (row.Table.Columns.Contains("ServiceID"))
            {
                row["ServiceID"] = ServiceID.ToString();
            }

            if (row.Table.Columns.Contains("LastChanges"))
            {
                row["LastChanges"] = LastChanges.ToString();
            }

            if (row.Table.Columns.Contains("ServerIP"))
            {
                row["ServerIP"] = ServerIP;
            }

            if (row.Table.Columns.Contains("ModulIP"))
            {
                row["ModulIP"] = ModulIP;
            }

            if (row.Table.Columns.Contains("ServerPort"))
            {
                row["ServerPort"] = ServerPort.ToString();
            }

            if (row.Table.Columns.Contains("ModulPort"))
            {
                row["ModulPort"] = ModulPort.ToString();
            }

            if (row.Table.Columns.Contains("Name"))
            {
                row["Name"] = Name;
            }

            if (row.Table.Columns.Contains("Port"))
            {
                row["Port"] = Port.ToString();
            }

            if (row.Table.Columns.Contains("x86"))
            {
                row["x86"] = Force32Bit.ToString();
            }
            else
            {
                row.Table.Columns.Add("x86");
                row["x86"] = Force32Bit.ToString();
            }

            if (row.Table.Columns.Contains("PeriodicRestart"))
            {
                row["PeriodicRestart"] = RestartMode.ToString();
            }
            else
            {
                row.Table.Columns.Add("PeriodicRestart");
                row["PeriodicRestart"] = RestartMode.ToString();
            }

            if (row.Table.Columns.Contains("MasterServerIP"))
            {
                row["MasterServerIP"] = MasterServerIP;
            }
            else
            {
                row.Table.Columns.Add("MasterServerIP");
                row["MasterServerIP"] = MasterServerIP;
            }

            if (row.Table.Columns.Contains("MasterServerPort"))
            {
                row["MasterServerPort"] = MasterServerPort.ToString();
            }
            else
            {
                row.Table.Columns.Add("MasterServerPort");
                row["MasterServerPort"] = MasterServerPort.ToString();
            }
        }

        /// <summary>
        /// Clearing the rows and calling GetAll before taking the lock means the values written are
        /// the ones held in the fields when Write was called.
        /// </summary>
        public void Write()
        {
            _configDataSet.Clear();
            // Initialize Data
            GetAll(out ConfigDataObjects, out ConfigDataNames);
            //to secure a safe write the mutex is used
            try
            {
                // Mutex.OpenExisting throws when no process has created the named mutex yet, which
                // leads to the catch branch.
                var mutex2 = Mutex.OpenExisting("mutex_va_config");
                mutex2.WaitOne();
                ReadWriteAtom();

                mutex2.ReleaseMutex();
            }
            catch (Exception)
            {
                // If the named mutex does not exist yet, this process creates it and owns it at
                // once; if another process created it meanwhile, this one waits for it, so the
                // following write still runs under the lock.
                var mutex2 = new Mutex(true, "mutex_va_config", out var createdNew);
                if (createdNew == false)
                {
                    mutex2.WaitOne();
                }
                ReadWriteAtom();
                mutex2.ReleaseMutex();
            }
        }

        /// <summary>
        /// Reads the file again inside the lock, so rows that other processes wrote since this
        /// instance last read are kept when the file is rewritten.
        /// </summary>
        private void ReadWriteAtom()
        {
            try
            {
                // If the file exists but neither it nor its backup can be read, the write is
                // abandoned. If the file is absent, a new file is written from the rows built
                // here.
                if (ReadXml(ref _configDataSet) == false && FileSystem.File.Exists(Filename))
                {
                    Log.Error(nameof(ReadWriteAtom), @"Configuration could not be read, the file is left unchanged.");
                    return;
                }

                if (_configDataSet.Tables.Contains(Tablename))
                {
                    var rowFound = false;
                    for (var i = 0; i < _configDataSet.Tables[Tablename].Rows.Count; i++)
                    {
                        // Rows are matched on their first column, so a subclass's GetAll must put
                        // the config ID first in its names and values; that position must also
                        // hold ConfigID in existing rows. If no row matches, a new row is added
                        // from the GetAll values.
                        if (int.Parse(_configDataSet.Tables[Tablename].Rows[i].ItemArray[0].ToString()) ==
                            int.Parse(ConfigDataObjects[0].ToString()))
                        {
                            // Only the first matching row is updated, and its values come from the
                            // fields through WriteToRow, not from ConfigDataObjects.
                            WriteToRow(_configDataSet.Tables[Tablename].Rows[i]);

                            WriteXml();
                            rowFound = true;
                            break;
                        }
                    }

                    if (rowFound == false)
                    {
                        AddConfigRow();
                        WriteXml();
                    }
                }
                else
                {
                    // A new table gets exactly the GetAll columns. The extra columns that
                    // WriteToRow adds appear only at a later update of that row.
                    _configDataSet.Tables.Add(Tablename);
                    foreach (string t in ConfigDataNames)
                    {
                        _configDataSet.Tables[Tablename].Columns.Add(t);
                    }

                    _configDataSet.Tables[Tablename].Rows.Add(ConfigDataObjects);
                    WriteXml();
                }
            }
            catch (Exception ex)
            {
                Log.Error(nameof(ReadWriteAtom), $@"Writing the config information to file failed. {ex}");
            }
        }

        /// <summary>
        /// Reached only from Read, under the mutex, after both the file and its backup failed to
        /// read. It writes the DataSet directly instead of going through ReadWriteAtom.
        /// </summary>
        private void WriteNew(int configId)
        {
            ConfigID = configId;
            GetAll(out ConfigDataObjects, out ConfigDataNames);
            AddConfigRow();
            WriteXml();
        }

        private void AddConfigRow()
        {
            if (_configDataSet.Tables.Contains(Tablename) == false)
            {
                _configDataSet.Tables.Add(Tablename);
            }

            var table = _configDataSet.Tables[Tablename];
            // Missing columns are added and existing ones are kept. Cells of the new row in
            // columns that GetAll does not name stay DBNull.
            foreach (string t in ConfigDataNames)
            {
                if (table.Columns.Contains(t) == false)
                {
                    table.Columns.Add(t);
                }
            }

            var row = table.NewRow();
            for (var i = 0; i < ConfigDataNames.Length; i++)
            {
                row[ConfigDataNames[i]] = ConfigDataObjects[i];
            }

            table.Rows.Add(row);
        }

        /// <summary>
        /// Overrides return column names and values of equal length, with the config ID first,
        /// since ReadWriteAtom matches rows on index 0.
        /// </summary>
        public virtual void GetAll(out object[] ob, out string[] str)
        {
            ob = new object[0];
            str = new string[0];
        }

        /// <summary>
        /// A missing or unparsable ConfigID, Name, ServiceID, ModulIP, ServerIP, ModulPort or Port
        /// column throws out of Read. Later columns fall back to defaults.
        /// </summary>
        protected virtual void SetAll(DataRow row)
        {
            ConfigID = int.Parse(row["ConfigID"].ToString());
            Name = row["Name"].ToString();
            ServiceID = long.Parse(row["ServiceID"].ToString());
            ModulIP = row["ModulIP"].ToString();
            ServerIP = row["ServerIP"].ToString();
            ModulPort = int.Parse(row["ModulPort"].ToString());
            Port = int.Parse(row["Port"].ToString());
            // Both values share one try block. If LastChanges holds "abc", ServerPort is also
            // reset to 60000, even when it parsed. If ServerPort fails, LastChanges becomes -1
            // without being read.
            try
            {
                ServerPort = int.Parse(row["ServerPort"].ToString());
                LastChanges = long.Parse(row["LastChanges"].ToString());
            }
            catch
            {
                ServerPort = 60000;
                LastChanges = -1;
            }

            try
            {
                Force32Bit = bool.Parse(row["x86"].ToString());
            }
            catch
            {
                Force32Bit = false;
            }

            try
            {
                RestartMode = int.Parse(row["PeriodicRestart"].ToString());
            }
            catch
            {
                RestartMode = 0;
            }

            try
            {
                // A missing column throws and gives an empty string. A DBNull cell also converts
                // to an empty string.
                MasterServerIP = row["MasterServerIP"].ToString();
            }
            catch (Exception)
            {
                MasterServerIP = string.Empty;
            }

            try
            {
                MasterServerPort = int.Parse(row["MasterServerPort"].ToString());
            }
            catch (Exception)
            {
                MasterServerPort = 60000;
            }

            // Logs the values that took effect after all the fallbacks above.
            Log.Info(nameof(SetAll), @"Module configuration:");
            Log.Info(nameof(SetAll), @"  Config ID: " + ConfigID);
            Log.Info(nameof(SetAll), @"  Name: " + Name);
            Log.Info(nameof(SetAll), @"  Service ID: " + ServiceID);
            Log.Info(nameof(SetAll), @"  Module IP: " + ModulIP);
            Log.Info(nameof(SetAll), @"  Module port: " + ModulPort);
            Log.Info(nameof(SetAll), @"  Server IP: " + ServerIP);
            Log.Info(nameof(SetAll), @"  Server Port: " + ServerPort);
            Log.Info(nameof(SetAll), @"  Force 32bit mode: " + Force32Bit);
            Log.Info(nameof(SetAll), @"  Restart mode: " + RestartMode);
            Log.Info(nameof(SetAll), @"  Master Server IP: " + MasterServerIP);
            Log.Info(nameof(SetAll), @"  Master Server Port: " + MasterServerPort);
        }

        #endregion
    }
}
