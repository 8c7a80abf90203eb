using System;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    /// <summary>
    /// Provides means to retrieve one installation id.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public class InstallationChoice
    {
        /// <summary>
        /// Gets a single InstallationID. 
        /// The choice is made by showing a 
        /// <see cref="InstallationChoiceWindow"/> if more than one
        /// InstallationID is available.
        /// </summary>
        /// <param name="owner">The owner window which is needed to show the choice window.</param>
        /// <param name="canExecute">Predicate to determine if the installation of a specific InstallationID is available.</param>
        /// <returns>Returns the chosen InstallationID or <see cref="Guid.Empty"/>.</returns>
        public static Guid InstallationID(Window owner, Predicate<Guid> canExecute)
        {
            return InstallationID(owner, Resource1.InstallationChoice_Text, canExecute);
        }

        /// <summary>
        /// Gets a single InstallationID. 
        /// The choice is made by showing a 
        /// <see cref="InstallationChoiceWindow"/> if more than one
        /// InstallationID is available.
        /// </summary>
        /// <param name="owner">The owner window which is needed to show the choice window.</param>
        /// <param name="description">The description for the choice window.</param>
        /// <param name="canExecute">Predicate to determine if the installation of a specific InstallationID is available.</param>
        /// <returns>Returns the chosen InstallationID or <see cref="Guid.Empty"/>.</returns>
        public static Guid InstallationID(Window owner, string description, Predicate<Guid> canExecute)
        {
            // The installation IDs come from the process-wide InstallationManager.
            var manager = InstallationManager.GetInstance();
            var list = manager.GetInstallationIDs();

            // With no installations at all, the result is Guid.Empty.
            if (list.Count < 1)
                return Guid.Empty;

            // With a single installation, it is chosen without any dialog, but it must still pass
            // canExecute.
            if (list.Count == 1)
            {
                if (!canExecute(list[0]))
                    return Guid.Empty;

                return list[0];
            }

            if (list.Count > 1)
            {
                // The view model also receives canExecute, so that it can judge each connected
                // installation when listing them.
                var enclosingClassInstance = new InstallationChoiceListViewModel(InstallationChoiceMode.Connected, canExecute);

                var choice = new InstallationChoiceWindow {DataContext = enclosingClassInstance};

                enclosingClassInstance.Description = description;
                choice.Owner = owner;
                choice.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                // Give the user the ability to choice about the installation id.
                if (choice.ShowDialog() == true)
                {
                    // canExecute is checked again on the selected entry before that entry is
                    // returned.
                    if (!canExecute(enclosingClassInstance.SelectedEntry.InstallationID))
                        return Guid.Empty;

                    return enclosingClassInstance.SelectedEntry.InstallationID;
                }
            }
            return Guid.Empty;
        }
    }
}
