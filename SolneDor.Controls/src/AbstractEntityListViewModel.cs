/*
 * Keeps a list of entity view models in step with the installations it follows. It follows either
 * one installation or, when given Guid.Empty, every installation the InstallationManager reports
 * at construction plus any that are announced later. The constructor fills the list by calling
 * AddInstallation for each followed ID, then subscribes to ConnectionStateChanged. Added and
 * reconnected installations go back through AddInstallation, and disconnected or removed ones go
 * through RemoveInstallation. Dispose unsubscribes.
 */
using System;
using SolneDor.Base;
using SolneDor.Controls.ViewModels;
using SolneDor.BusinessLogic;
using System.Collections.Generic;

namespace SolneDor.Controls
{
    /// <summary>
    /// Abstract base class for ViewModels that implement the ListContainer
    /// interface with items of <see cref="AbstractEntityViewModel"></see> type.
    /// </summary>
    /// <typeparam name="T">The type of the items that this container holds.</typeparam> 
    public abstract class AbstractEntityListViewModel<T> : AbstractListViewModel<T> where T : AbstractEntityViewModel, IDisposable
    {
        /// <summary>
        /// Guid.Empty means all installations are followed; any other value limits both the initial
        /// load and the handled events to that ID.
        /// </summary>
        private readonly Guid _installationID;

        /// <summary>
        /// AddInstallation is called from the base constructor, before the derived constructor body
        /// runs, so an override cannot rely on fields that body sets.
        /// </summary>
        protected abstract void AddInstallation(Guid installationID);

        public AbstractEntityListViewModel() : this(Guid.Empty)
        {
        }

        public AbstractEntityListViewModel(Guid installationID)
        {
            _installationID = installationID;
            if (_installationID.Equals(Guid.Empty))
            {
                foreach (Guid id in InstallationManager.GetInstance().GetInstallationIDs())
                {
                    AddInstallation(id);
                }
            }
            else
            {
                AddInstallation(_installationID);
            }

            // Subscribing comes after the initial load, so the events only apply later changes.
            InstallationManager.GetInstance().ConnectionStateChanged += ConnectionStateChanged;
        }

        /// <summary>
        /// Matches are collected first and removed in a second pass, so Elements is not changed
        /// while it is being enumerated.
        /// </summary>
        protected virtual void RemoveInstallation(Guid installationID)
        {
            List<T> elementsToRemove = new List<T>();
            foreach (T t in Elements)
            {
                if (t.InstallationID.Equals(installationID))
                {
                    elementsToRemove.Add(t);
                }
            }
            foreach (T elem in elementsToRemove)
            {
                Elements.Remove(elem);
            }
        }

        /// <summary>
        /// When called off the dispatcher thread, the method re-posts itself with BeginInvoke and
        /// returns, so Elements is only touched on that thread.
        /// </summary>
        private void ConnectionStateChanged(Guid installationID, ConnectionState newState)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.BeginInvoke(new Action<Guid, ConnectionState>(this.ConnectionStateChanged), new object[]
                {
                    installationID,
                    newState
                });
                return;
            }
            // With _installationID empty every event passes; with ID A only events for A pass, and
            // an event for B is ignored.
            if (this._installationID.Equals(Guid.Empty) || this._installationID.Equals(installationID))
            {
                if (newState == ConnectionState.InstallationAdded)
                {
                    this.InstallationAdded(installationID);
                    return;
                }
                if (newState == ConnectionState.Disconnected)
                {
                    this.InstallationDisconnected(installationID);
                    return;
                }
                if (newState == ConnectionState.Reconnected)
                {
                    this.InstallationReconnected(installationID);
                    return;
                }
                if (newState == ConnectionState.InstallationRemoved)
                {
                    this.InstallationRemoved(installationID);
                }
            }
        }

        private void InstallationAdded(Guid installationID)
        {
            AddInstallation(installationID);
        }

        private void InstallationDisconnected(Guid installationID)
        {
            RemoveInstallation(installationID);
        }

        private void InstallationReconnected(Guid installationID)
        {
            AddInstallation(installationID);
        }

        private void InstallationRemoved(Guid installationID)
        {
            RemoveInstallation(installationID);
        }

        /// <summary>
        /// Dispose only unsubscribes; it leaves Elements and its items as they are.
        /// </summary>
        public virtual void Dispose()
        {
            InstallationManager.GetInstance().ConnectionStateChanged -= this.ConnectionStateChanged;
        }
    }
}
