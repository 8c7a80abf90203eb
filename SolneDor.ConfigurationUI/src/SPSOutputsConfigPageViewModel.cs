using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
  #region SPSOutputsConfigPageViewModel
  /// <summary>
  /// ViewModel for the SPSOutputConfiguration
  /// </summary>
  public class SPSOutputsConfigPageViewModel : ConfigPageViewModel
  {
    #region private data

    private ObservableCollection<SPSOutputWrapper> _outputs;
    private RelayCommand _add;
    private RelayCommand _add10;
    private RelayCommand _delete;
    #endregion

    #region public interface
    /// <summary>
    /// Determines whether new In/Outputs can be created or existing ones deleted.
    /// </summary>
    public bool CanCreateDeleteOutputs
    {
      get { return ((SPSConfigLayerViewModel)ConfigLayerViewModel).CanCreateDeleteInputsOutputs; }
    }


    /// <summary>
    /// List of all Outputs
    /// </summary>
    public ObservableCollection<SPSOutputWrapper> Outputs
    {
      get 
      { 
        return _outputs; 
      }
      private set
      {
        if (Equals(_outputs, value))
          return;
        _outputs = value;
        RaisePropertyChanged("Outputs");
      }
    }

    /// <summary>
    /// Indicate change of settings and set modified to 'true
    /// </summary>
    void OnOutputsChange()
    {
      OnPagePropertyChanged(this, new System.Windows.DependencyPropertyChangedEventArgs());
    }


    /// <summary>
    /// Command for create new Output
    /// </summary>
    public RelayCommand Add
    {
      get 
      { 
        return _add; 
      }
      private set
      {
        if (Equals(_add, value))
          return;
        _add = value;
        RaisePropertyChanged("Add");
      }
    }

    /// <summary>
    /// Command for create 10 new Output
    /// </summary>
    public RelayCommand Add10
    {
      get 
      { 
        return _add10; 
      }
      private set
      {
        if (Equals(_add10, value))
          return;
        _add10 = value;
        RaisePropertyChanged("Add10");
      }
    }

    void DoAdd(int count)
    {
      // Wenn das HInzufügen von Outputs deaktiviert ist, keine neuen Outputs erzeugen
      if (!CanCreateDeleteOutputs)
        return;

      // Neue Outputs hinzufügen - Typ passend wählen
      for (int i = 0; i < count; i++)
      {
        // The new number is the current count plus one, so numbers stay contiguous only while the
        // list is already numbered 1..n without gaps; each added item raises one CollectionChanged
        // event and so one modified notification.
        Outputs.Add(SPSOutputWrapper.CreateNew(
          Outputs.Count + 1,
          CanCreateDeleteOutputs,
          OnOutputsChange));
      }
    }

    /// <summary>
    /// Command for delete selected Outputs 
    /// </summary>
    public RelayCommand Delete
    {
      get
      {
        return _delete;
      }
      private set
      {
        if (Equals(_delete, value))
          return;
        _delete = value;
        RaisePropertyChanged("Delete");
      }
    }

    void DoDelete()
    {
      // Wenn das Hinzufügen von Outputs deaktiviert ist, nichts tun
      if (!CanCreateDeleteOutputs)
        return;

      // Gewählte Outputs
      var liste = new List<SPSOutputWrapper>(Outputs);
      // Only items flagged for deletion are removed; the working copy keeps the collection
      // untouched until the single replace below.
      liste.RemoveAll(output => output.Delete);

      // Outputs durchnummerieren
      var outputNumber = 0;
      // Survivors are renumbered from 1 in list order, so deleting output 2 of 4 leaves numbers 1,
      // 2, 3 with the old 3 and 4 shifted down.
      liste.ForEach(output => { output.OutputNumber = ++outputNumber; });
      // Replacing the whole content at once avoids renumbering items while they are still in the
      // bound collection.
      Outputs.ClearAndAddRange(liste);
    }
    #endregion

    #region constructor

    /// <summary>
    /// Default constructor.
    /// </summary>
    public SPSOutputsConfigPageViewModel()
    {
      // The caption is set with modification tracking suspended, so building the page does not
      // mark it as changed.
      IgnoreModified = true;
      PageCaption = Resource1.Configuration_SPS_Outputs;
      IgnoreModified = false;
    }

    #endregion

    #region ConfigPageViewModel

    /// <summary>
    /// See base class.
    /// </summary>
    public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
    {
      base.UpdateViewModel(entityAgent, ignoreModified);

      // Tracking stays off while the list and commands are rebuilt, so reloading from the entity
      // does not mark the page as modified.
      IgnoreModified = true;

      // SpsOutputOn- und SpsOutputOff-Entitäten herausfiltern
      var spsOutputOn = ((SPS)LayerHeavyweightEntity).Children.FindAll(e => e is SPSOutputOn).ConvertAll(new Converter<HeavyweightEntity, SPSOutputOn>(e => e as SPSOutputOn));
      var spsOutputOff = ((SPS)LayerHeavyweightEntity).Children.FindAll(e => e is SPSOutputOff).ConvertAll(new Converter<HeavyweightEntity, SPSOutputOff>(e => e as SPSOutputOff));

      // Sortieren
      spsOutputOn.Sort((spsoon1, spsoon2) => spsoon1.OutputNumber - spsoon2.OutputNumber);
      // Both lists are sorted by number before being merged, so the wrapper list follows the
      // stored numbering; the subtraction comparer assumes numbers small enough not to overflow.
      spsOutputOff.Sort((spsooff1, spsooff2) => spsooff1.OutputNumber - spsooff2.OutputNumber);

      List<SPSOutputWrapper> outputListe = SPSOutputWrapper.Convert(
        spsOutputOn,
        spsOutputOff,
        CanCreateDeleteOutputs,
        OnOutputsChange);

      // A new collection is created on each reload, so handlers attached to an earlier collection
      // no longer fire for this page.
      Outputs = new ObservableCollection<SPSOutputWrapper>(outputListe);

      // Wir hören auf Veränderungen an der Outputliste, sobald die Outputs gesetzt sind.
      // dadurch wird sicher gestellt, dass die Events nicht bereits im Konstruktor ausgelöst werden
      Outputs.CollectionChanged += (sender, e) => OnOutputsChange();

      // Hinzufügen
      Add = new RelayCommand(obj => DoAdd(1));
      // Zehn hinzufügen
      Add10 = new RelayCommand(obj => DoAdd(10));
      // Löschen
      Delete = new RelayCommand(obj => DoDelete());

      IgnoreModified = false;
    }


    /// <summary>
    /// See base class.
    /// </summary>
    public override void UpdateEntity(IEntityAgent entityAgent)
    {
    }
    #endregion

  }
  #endregion
}
