/*
 * An editable form of one access rule, tied to the item editor that owns it. Its Remove command
 * asks that editor to drop this instance, and GetAccessControlRule copies the current values into
 * a plain AccessControlRule.
 */
using System;
using System.Windows;
using System.Windows.Input;
using SolneDor.Controls;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public class AccessControlRuleViewModel : DependencyObject
    {
        /// <summary>
        /// The owning editor, used here only to remove this rule.
        /// </summary>
        private AccessControlMasterDataItemViewModel ItemEditorVm;

        #region Properties
        public string Name { get; set; }
        public string ID { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidTo { get; set; }
        public bool AlwaysValid { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Set only by the constructor, and null when the rule was created without a point.
        /// </summary>
        public AccessControlPoint Point { get; protected set; }
        public ICommand RemoveCommand { get; protected set; }
        #endregion

        /// <summary>
        /// Creats a new accession right
        /// </summary>
        /// <param name="itemEditorVm">Reference to the ViewModel</param>
        /// <param name="point">The accessright if not null</param>
        public AccessControlRuleViewModel(AccessControlMasterDataItemViewModel itemEditorVm, AccessControlPoint point)
        {
            ItemEditorVm = itemEditorVm;
            // The command ignores its parameter and always removes this instance through the
            // editor.
            RemoveCommand = new RelayCommand(delegate(object param) { RemoveCommandHandler(); });

            // With a point, Name and ID come from it, while ValidFrom, ValidTo, AlwaysValid and
            // Type keep their defaults until the caller sets them, as AddCommandHandler does.
            if (point != null)
            {
                Point = point;
                Name = point.Name;
                ID = point.ID;
            }
            else
            {
                // Without a point, the rule starts with empty strings and spans the widest
                // possible DateTime range.
                Name = "";
                ID = "";
                ValidFrom = DateTime.MinValue;
                ValidTo = DateTime.MaxValue;
            }
        }

        /// <summary>
        /// Removes the right
        /// </summary>
        private void RemoveCommandHandler()
        {
            ItemEditorVm.RemoveRule(this);
        }

        /// <summary>
        /// Gets this accesrights as a rule object
        /// </summary>
        /// <returns>AccessRight</returns>
        public AccessControlRule GetAccessControlRule()
        {
            // A new rule is made on each call; Point is copied as a reference, so the rule and
            // this view model share the same point object.
            AccessControlRule rule = new AccessControlRule();
            rule.Point = this.Point;
            rule.Name = this.Name;
            rule.ValidFrom = this.ValidFrom;
            rule.ValidTo = this.ValidTo;
            rule.ID = this.ID;
            rule.AlwaysValid = this.AlwaysValid;
            rule.Type = Type;

            return rule;
        }
    }
}
