/*
 * Holds, read-only, who applied a classification in the archive details, the time value given for
 * it and the classification name.
 */
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Lanratra.Media.Contract;
using SolneDor.Base;
using SolneDor.Controls.ViewModels.GridObject;
using SolneDor.Media.GridObjects;
using SolneDor.TextResources;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.ArchiveMode
{
    public class ArchiveDetailsClassificationViewModel
    {
        public string UserName { get; }
        public long Time { get; }

        public string ClassificationName { get; }

        /// <summary>
        /// All three values are stored exactly as passed, with no null or range checks.
        /// </summary>
        public ArchiveDetailsClassificationViewModel(string userName, long time, string classificationName)
        {
            UserName = userName;
            Time = time;
            ClassificationName = classificationName;
        }
    }
}
