/*
 * Keeps template view models that mirror a ReportModeTemplates model, with the shared empty entry
 * placed first as the not-selected choice. Instances come only from CreateViewModel, since the
 * constructor is private. AddChildModel merges model templates in, matching existing entries by ID
 * or name. UpdateModel writes the entries back into the model.
 */
namespace SolneDor.Controls
{
    using SolneDor.Base;
    using SolneDor.BusinessLogic.HeavyweightEntities;
    using SolneDor.Controls.ViewModels;

    public class TemplateListViewModel : AbstractListViewModel<TemplateViewModel>
    {
        /// <summary>
        /// Builds count templates with IDs from 100 upward and names such as "Dummy 100"; a count
        /// of 0 or less gives an empty model.
        /// </summary>
        public static ReportModeTemplates CreateTestModel(int count)
        {
            var model = new ReportModeTemplates();

            for (int i = 0; i < count; i++)
            {
                var childModel = new ReportModeTemplate();
                childModel.ID = 100 + i;
                childModel.Name = "Dummy " + childModel.ID;
                model.Templates.Add(childModel);
            }

            return model;
        }

        public static TemplateListViewModel CreateViewModel(ReportModeTemplates model)
        {
            var viewModel = new TemplateListViewModel();
            viewModel.Elements.Add(TemplateViewModel.EmptyTemplateViewModel); // add at first position

            foreach (var child in model.Templates)
            {
                viewModel.AddChildModel(child);
            }

            return viewModel;
        }

        private TemplateListViewModel()
        {
        }

        public void Sort()
        {
            Elements.Sort(this.CompareTemplates);
        }

        /// <summary>
        /// Null entries sort after all others and the empty template before every non-null one, so
        /// Sort keeps it first. Other pairs are ordered by NatCompare.Compare on Text.
        /// </summary>
        private int CompareTemplates(TemplateViewModel p1, TemplateViewModel p2)
        {
            // p1 and p2 are null
            if (p1 == null && p2 == null)
            {
                return 0;
            }

            // p1 is null but p2 is valid
            if (p1 == null)
            {
                return 1;
            }

            // p2 is null but p1 is valid
            if (p2 == null)
            {
                return -1;
            }

            // p1 and p2 are empty
            if (p1.Equals(TemplateViewModel.EmptyTemplateViewModel) && p2.Equals(TemplateViewModel.EmptyTemplateViewModel))
            {
                return 0;
            }

            // p1 is empty and p2 is not empty
            if (p1.Equals(TemplateViewModel.EmptyTemplateViewModel))
            {
                return -1;
            }

            // p2 is empty and p1 is not empty
            if (p2.Equals(TemplateViewModel.EmptyTemplateViewModel))
            {
                return 1;
            }

            // p1 and p2 are valid.
            return NatCompare.Compare(p1.Text, p2.Text);
        }

        /// <summary>
        /// This only merges: model templates add entries or update matching ones, and entries
        /// without a counterpart in the model are kept.
        /// </summary>
        public void UpdateViewModel(ReportModeTemplates model)
        {
            foreach (var child in model.Templates)
            {   
                this.AddChildModel(child);
            }
        }

        public void UpdateModel(ReportModeTemplates model)
        {
            model.Templates.Clear();

            // create a model for each view model, skipping the empty template
            foreach (var viewModel in this.Elements)
            {
                var childModel = viewModel.CreateModel();
                if (childModel != null)
                {
                    model.Templates.Add(childModel);
                }
            }
        }

        public void AddChildModel(ReportModeTemplate model)
        {

            var view = this.GetChildViewModel(model);
            // The shared empty entry has ID -1 and the not-selected title, so a template matching
            // either finds it. It is one static instance used by every list, so it is never
            // updated in place, and a new entry is added instead.
            if (view == null || view.Equals(TemplateViewModel.EmptyTemplateViewModel))
            {
                this.Elements.Add(TemplateViewModel.CreateViewModel(model));
            }
            else
            {
                view.UpdateViewModel(model);
            }
        }

        public TemplateViewModel GetChildViewModel(ReportModeTemplate model)
        {
            foreach (var o in this.Elements)
            {
                // The first match wins. A template with ID 5 named "A" updates an earlier entry
                // with ID 7 and text "A", and that entry then takes ID 5.
                if (o.ID == model.ID || o.Text == model.Name)
                {
                    return o;
                }
            }

            return null;
        }
    }
}
