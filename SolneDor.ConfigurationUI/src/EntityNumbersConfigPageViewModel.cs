/*
 * Base view model for a configuration page that assigns numbers to entities; subclasses choose the
 * caption, the entity type and which stored list is edited. The constructor reads the caption
 * through a virtual call, and any change in the EntityNumbers view model marks the page as
 * modified. UpdateViewModel fills the view model from the stored list, and UpdateEntity rewrites
 * that same list in place from the current entries.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System.Collections.Generic;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
    public class EntityNumbersConfigPageViewModel : ConfigPageViewModel
    {
        /// <summary>
        /// Returns null here, so IsDisplayAgentPrefixVisible stays false unless a subclass
        /// overrides this property.
        /// </summary>
        public virtual string DisplayAgentPrefix
        {
            get { return null; }
            set {  }
        }
        
        public bool IsDisplayAgentPrefixVisible
        {
            get { return DisplayAgentPrefix != null; }
        }

        public EntityNumbersViewModel EntityNumbers { get; private set; }

        protected EntityNumbersConfigPageViewModel()
            : base()
        {
            // A virtual call from the constructor, so a subclass override runs before that
            // subclass's own constructor body.
            PageCaption = GetPageCaption();

            EntityNumbers = new EntityNumbersViewModel();
            EntityNumbers.PropertyChanged += delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                base.Modified(this, System.EventArgs.Empty);
            };
        }

        protected virtual string GetPageCaption()
        {
            return Resource1.Unknown;
        }

        protected virtual EntityType GetEntityType()
        {
            return EntityType.Unknown;
        }

        protected virtual List<EntityNumberEntry> GetEntityNumbersList()
        {
            return new List<EntityNumberEntry>();
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            EntityNumbers.AddEntries(LayerHeavyweightEntity.InstallationID, GetEntityNumbersList(), GetEntityType());
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // The list is cleared and refilled in place, so the stored entity only changes when an
            // override returns the entity's own list; the base version returns a new list that
            // nothing keeps.
            var list = GetEntityNumbersList();
            list.Clear();

            foreach(var entry in EntityNumbers.Entries)
            {
                // Entries with a negative number, such as the initial -1, are dropped; 0 is kept
                // as a valid number.
                if (entry.Number >= 0)
                    list.Add(new EntityNumberEntry(entry.EntityID, entry.Number));
            }
        }
    }
}
