using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.IO.Abstractions;

namespace SolneDor.Base
{
  public class LoggerConfiguration
  {
    private readonly IFileSystem _fileSystem;


    public LoggerConfiguration(IFileSystem fileSystem)
    {
      _fileSystem = fileSystem;
    }
    
    
    /// <summary>
    /// Updates logger line in the <paramref name="configFile"/> with <paramref name="mapping"/>.
    /// And creates backup of file prior to saving updated config file.
    /// </summary>
    /// <param name="configFile">Path to configuration file, must be valid and exist</param>
    /// <param name="mapping">Map of old logger names to new logger names</param>
    public void UpdateLoggers(string configFile, Dictionary<string, string> mapping)
    {
      // A missing file is skipped without error.
      if (!_fileSystem.File.Exists(configFile))
        return;
      
      // Read in full before anything is written back to the same path.
      var lines = _fileSystem.File.ReadLines(configFile).ToArray();
      var updatedLines = new List<string>(lines.Length);
      
      var replacedSomething = false;
      foreach (var line in lines)
      {
        var modified = UpdateLine(line, mapping);
        if (modified.Item1)
          replacedSomething = true;
        
        updatedLines.Add(modified.Item2);
      }
      // Unchanged files get no backup and are not written.
      if (!replacedSomething)
      {
        return;
      }
      
      // The backup is made before the overwrite, so the old content survives a failed write.
      _fileSystem.File.Copy(configFile, GetBackupFilename(configFile)); 
      _fileSystem.File.WriteAllLines(configFile, updatedLines);
    }


    /// <summary>
    /// Checks whether the <paramref name="line"/> contains logger, if yes then its
    /// name gets replaced if match is found in <paramref name="mapping"/>.
    /// </summary>
    /// <returns>Item1 - flag indicating whether line was modified,
    /// Item2 - update logger line or the original</returns>
    private static Tuple<bool, string> UpdateLine(string line, Dictionary<string, string> mapping)
    {
      if (!IsLineWithLogger(line))
        return new Tuple<bool, string>(false, line);
      
      return ReplaceLoggerName(line, mapping);
    }

    /// <returns>Item1 - flag indicating whether line was modified,
    /// Item2 - update logger line or the original</returns>
    private static Tuple<bool, string> ReplaceLoggerName(string line, Dictionary<string, string> mapping)
    {
      // Only the first matching key is applied, in dictionary order, and all of its occurrences in
      // the line are replaced.
      foreach (var key in mapping.Keys)
      {
        if (line.Contains(key))
          return new Tuple<bool, string>(true, line.Replace(key, mapping[key]));
      }
      return new Tuple<bool, string>(false, line);
    }

    private static bool IsLineWithLogger(string line)
    {
      // Only lines holding both "logger" and "name" are candidates.
      return !string.IsNullOrWhiteSpace(line)
             && line.Contains("logger")
             && line.Contains("name");
    }

    
    /// <summary>
    /// Proposes a new filename for backup of configuration file.
    /// </summary>
    private string GetBackupFilename(string configFile)
    {
      var propose = configFile + ".bkp";

      var i = 0;
      // Example: if x.bkp exists it tries x.001.bkp, then x.002.bkp.
      while (_fileSystem.File.Exists(propose))
        propose = $"{configFile}.{++i:000}.bkp";
      
      return propose;
    }
  }
}
