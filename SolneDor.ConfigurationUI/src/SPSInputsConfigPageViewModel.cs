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
  #region SPSInputsConfigPageViewModel
  /// <summary>
  /// ViewModel for the SPSInputConfiguration
  /// </summary>
  public class SPSInputsConfigPageViewModel : ConfigPageViewModel
  {
    #region private data

    private ObservableCollection<SPSInputWrapper> _inputs;
    private RelayCommand _add;
    private RelayCommand _add10;
    private RelayCommand _delete;
    #endregion

    #region public interface
    /// <summary>
    /// Determines whether new In/Outputs can be created or existing ones deleted.
    /// </summary>
    public bool CanCreateDeleteInputs
    {
      get { return ((SPSConfigLayerViewModel)ConfigLayerViewModel).CanCreateDeleteInputsOutputs; }
    }


    /// <summary>
    /// List of all Input
    /// </summary>
    public ObservableCollection<SPSInputWrapper> Inputs
    {
      get 
      { 
        return _inputs; 
      }
      private set
      {
        if (Equals(_inputs, value))
          return;
        _inputs = value;
        RaisePropertyChanged("Inputs");
      }
    }

    /// <summary>
    /// Indicate change of settings and set modified to 'true
    /// </summary>
    void OnInputsChange()
    {
      OnPagePropertyChanged(this, new System.Windows.DependencyPropertyChangedEventArgs());
    }


    /// <summary>
    /// Command for create new Input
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
    /// Command for create 10 new Input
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
      // Wenn das HInzufügen von Inputs deaktiviert ist, keine neuen Inputs erzeugen
      if (!CanCreateDeleteInputs)
        return;

      // Neue Inputs hinzufügen - Typ passend wählen
      for (int i = 0; i < count; i++)
      {
        // The new number is the current count plus one, so numbers stay contiguous only while the
        // list is already numbered 1..n without gaps; each added item raises one CollectionChanged
        // event and so one modified notification.
        Inputs.Add(SPSInputWrapper.CreateNew(
          Inputs.Count + 1,
          CanCreateDeleteInputs,
          OnInputsChange)); 
      }
    }

    /// <summary>
    /// Command for delete selected inputs 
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
      // Wenn das Hinzufügen von Inputs deaktiviert ist, nichts tun
      if (!CanCreateDeleteInputs)
        return;

      // Gewählte Inputs (neue und bestehende) entfernen
      var liste = new List<SPSInputWrapper>(Inputs);
      // Only items flagged for deletion are removed; the working copy keeps the collection
      // untouched until the single replace below.
      liste.RemoveAll(input => input.Delete);

      // Inputs durchnummerieren
      var inputNumber = 0;
      // Survivors are renumbered from 1 in list order, so deleting input 2 of 4 leaves numbers 1,
      // 2, 3 with the old 3 and 4 shifted down.
      liste.ForEach(input => { input.InputNumber = ++inputNumber; });
      // Replacing the whole content at once avoids renumbering items while they are still in the
      // bound collection.
      Inputs.ClearAndAddRange(liste);
    }
    #endregion

    #region constructor

    /// <summary>
    /// Default constructor.
    /// </summary>
    public SPSInputsConfigPageViewModel()
    {
      // The caption is set with modification tracking suspended, so building the page does not
      // mark it as changed.
      IgnoreModified = true;
      PageCaption = Resource1.Configuration_SPS_Inputs;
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

      // SpsInputOn- und SpsInputOff-Entitäten herausfiltern
      var spsInputOn = ((SPS)LayerHeavyweightEntity).Children.FindAll(e => e is SPSInputOn).ConvertAll(new Converter<HeavyweightEntity, SPSInputOn>(e => e as SPSInputOn));
      var spsInputOff = ((SPS)LayerHeavyweightEntity).Children.FindAll(e => e is SPSInputOff).ConvertAll(new Converter<HeavyweightEntity, SPSInputOff>(e => e as SPSInputOff));

      // Sortieren
      spsInputOn.Sort((spsion1, spsion2) => spsion1.InputNumber - spsion2.InputNumber);
      // Both lists are sorted by number before being merged, so the wrapper list follows the
      // stored numbering; the subtraction comparer assumes numbers small enough not to overflow.
      spsInputOff.Sort((spsioff1, spsioff2) => spsioff1.InputNumber - spsioff2.InputNumber);

      List<SPSInputWrapper> inputListe = SPSInputWrapper.Convert(
        spsInputOn,
        spsInputOff,
        CanCreateDeleteInputs,
        OnInputsChange);

      // A new collection is created on each reload, so handlers attached to an earlier collection
      // no longer fire for this page.
      Inputs = new ObservableCollection<SPSInputWrapper>(inputListe);

      // Wir hören auf Veränderungen an der Inputliste, sobald die Inputs gesetzt sind.
      // dadurch wird sicher gestellt, dass die Events nicht bereits im Konstruktor ausgelöst werden
      Inputs.CollectionChanged += (sender, e) => OnInputsChange();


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
