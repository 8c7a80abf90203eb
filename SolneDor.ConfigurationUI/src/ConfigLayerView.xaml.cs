using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SolneDor.ConfigurationUI
{
  /// <summary>
  /// Control to show the configuration tree and the right panel of the currently selected config item
  /// </summary>
  public partial class ConfigLayerView : UserControl
  {
    /// <summary>
    /// Static, so pages are shared by every ConfigLayerView and each node's page is built only
    /// once. Entries leave only when their configuration closes.
    /// </summary>
    static readonly Dictionary<ConfigLayerNodeEntry, UserControl> CreatedControls = new Dictionary<ConfigLayerNodeEntry, UserControl>();
    /// <summary>
    /// Last selected node per configuration, so switching DataContext back reshows the same page.
    /// Cleared when that configuration closes.
    /// </summary>
    static readonly Dictionary<IConfigLayerViewModel, ConfigLayerNodeEntry> SelectionState = new Dictionary<IConfigLayerViewModel, ConfigLayerNodeEntry>();

    public ConfigLayerView()
    {
      InitializeComponent();
      ColorUpdater.RegisterUpdate(this);
    }

    UserControl GetControlForNodeEntry(ConfigLayerNodeEntry entry)
    {
      UserControl items;
      if (!CreatedControls.TryGetValue(entry, out items))
      {
        items = ConfigPageFactory.CreateConfigPage(entry.ConfigPageViewModel);
        CreatedControls.Add(entry, items);
      }

      return items;
    }

    void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      var entry = e.NewValue as ConfigLayerNodeEntry;
      if (entry != null)
        SelectConfigPage(entry);
    }

    void SelectConfigPage(ConfigLayerNodeEntry entry)
    {
      var viewModel = DataContext as IConfigLayerViewModel;
      if (viewModel == null)
        return;

      var itemToShow = GetControlForNodeEntry(entry);
      if (itemToShow != null)
      {
        // Detach before attaching so repeated selections leave exactly one Closed handler.
        viewModel.Closed -= OnConfigLayerViewModelClosed;
        viewModel.Closed += OnConfigLayerViewModelClosed;
        entry.IsSelected = true;
        viewModel.SelectConfigPage(entry.ConfigPageViewModel);
        viewModel.SelectedConfigPage = itemToShow;
        // This is what TryRestoreSelection reads on a later DataContext change.
        SelectionState[viewModel] = entry;
      }
    }

    void OnConfigLayerViewModelClosed(IConfigLayerViewModel viewModel)
    {
      SelectionState.Remove(viewModel);

      var nodesToRemove = new List<ConfigLayerNodeEntry>(); // we can not modify a dictionary while iterating over its keys!
      foreach (ConfigLayerNodeEntry entry in CreatedControls.Keys)
      {
        // Only pages whose view model belongs to the closing configuration are dropped.
        if (entry.ConfigPageViewModel != null && entry.ConfigPageViewModel.ConfigLayerViewModel == viewModel)
          nodesToRemove.Add(entry);
      }

      nodesToRemove.ForEach(key => CreatedControls.Remove(key));

      // After cleanup nothing more is expected from this view model.
      viewModel.Closed -= OnConfigLayerViewModelClosed;
    }

    void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      //we are getting a new view model, select the General page
      ConfigLayerViewModel viewModel = DataContext as ConfigLayerViewModel;
      // Needs the concrete ConfigLayerViewModel, so other IConfigLayerViewModel implementations
      // get no default page.
      if (viewModel != null)
      {
        // A remembered selection wins over the default page.
        if (TryRestoreSelection( viewModel ))
          return;

        UserControl itemToShow = null;
        ConfigLayerNodeEntry selectedItem = viewModel.ConfigPagesTreeRoot;
        if (selectedItem.ConfigPageViewModel != null)
          itemToShow = GetControlForNodeEntry(selectedItem);

        //if we are in a folder node take its first child
        if (itemToShow == null)
        {
          if(selectedItem.ChildNodes.Count > 0)
          {
            selectedItem = selectedItem.ChildNodes[0]; //just take the first node
            if (selectedItem.ConfigPageViewModel != null)
              itemToShow = GetControlForNodeEntry(selectedItem);
          }
        }

        //if we don't have a custom control we take the first config page of the folder
        if (itemToShow == null)
        {
          // Looks at most two levels below the root. If none of those nodes has a page, nothing is
          // shown.
          if (selectedItem.ChildNodes.Count > 0)
          {
            selectedItem = selectedItem.ChildNodes[0]; //just take the first node
            if (selectedItem.ConfigPageViewModel != null)
              itemToShow = GetControlForNodeEntry(selectedItem);
          }
        }

        if (itemToShow != null)
        {
          // Unlike SelectConfigPage, this does not record the selection.
          viewModel.Closed -= OnConfigLayerViewModelClosed;
          viewModel.Closed += OnConfigLayerViewModelClosed;
          viewModel.SelectedConfigPage = itemToShow;
          viewModel.SelectConfigPage(selectedItem.ConfigPageViewModel);          
        }
      }
    }

    bool TryRestoreSelection(ConfigLayerViewModel viewModel)
    {
      ConfigLayerNodeEntry node;
      if (SelectionState.TryGetValue(viewModel, out node))
      {
        SelectConfigPage(node);
        return true;
      }

      return false;
    }

    // we handle the item click ourselves so that the selection works, and don't want to expand on double click
    void ConfigLayerTreeView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      var clickedItem = e.OriginalSource as UIElement;
      // Walk up from the clicked visual to its TreeViewItem. Clicks outside any item change
      // nothing.
      while (clickedItem != null && !(clickedItem is TreeViewItem))
        clickedItem = VisualTreeHelper.GetParent(clickedItem) as UIElement;

      TreeViewItem treeViewItem = clickedItem as TreeViewItem;
      if (treeViewItem != null)
      {
        var node = treeViewItem.DataContext as ConfigLayerNodeEntry;
        if (node != null)
        {
          node.UpdateIsExpandedState();
        }
      }
    }

    void ConfigLayerTreeView_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      e.Handled = true; //expand handling is done in custom MouseLeftButtonDown
    }

    private void ConfigLayerView_OnLoaded( object sender, RoutedEventArgs e )
    {
      ColorUpdater.UpdateTextBlock( this.headerLabel );
    }
  }
}
