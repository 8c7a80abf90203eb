/*
 * Holds a password typed by the user and, when applied, tries it on each sequence still awaiting
 * verification. A sequence moves from UnverifiedSequences to VerifiedSequences only if it accepts
 * and confirms the password, is not already among the offline multi-sequences, and has an exported
 * entity. On the move, its alias is extended with its display time range.
 */
using SolneDor.Base;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SolneDor.BusinessLogic.ViewerCore;
using JetBrains.Annotations;

namespace SolneDor.Controls.ViewModels
{
  public class PasswordViewmodel : INotifyPropertyChanged
  {
    private string _password = string.Empty;

    public ObservableCollection<ISequence> UnverifiedSequences { get; } = new ObservableCollection<ISequence>();
    public ObservableCollection<ISequence> VerifiedSequences { get; } = new ObservableCollection<ISequence>();

    public string Password
    {
      get => _password;
      set
      {
        if (value != _password)
        {
          _password = value;
          OnPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Each read builds a new RelayCommand bound to ApplyPassword.
    /// </summary>
    public ICommand ApplyCommand => new RelayCommand(ApplyPassword);

    private void ApplyPassword(object param)
    {
      // A blank or whitespace-only password does nothing, so both collections stay unchanged.
      if (string.IsNullOrWhiteSpace(_password))
      {
        return;
      }

      var _unverified = new List<ISequence>();
      foreach (var sequence in UnverifiedSequences)
      {
        // Because of short-circuiting, CheckPass runs only after SetPass returns true. Sequences
        // that fail either call stay in UnverifiedSequences.
        if (sequence.SetPass(_password) && sequence.CheckPass(_password))
        {
          // Check if we have already verified this sequence. It may be that it is element of
          // a multi-sequnce but we have already verified their common parent multi-sequence.
          if (MultiSequence.OfflineSequences.Values.SelectMany(s => s.Sequences).All(s =>
                s.ID != sequence.ID || s.FirstTime != sequence.FirstTime || s.LastTime != sequence.LastTime) && sequence.ExportedEntity != null)
          {
            // By default we don't set the Alias in creation, so we have to do it now.
            sequence.ExportedEntity.Name = sequence.Alias;
            // This runs after the exported name has been copied, so only the displayed alias
            // carries the first-to-last time range.
            sequence.Alias += $" : {TimeConversion.LongToDateTime(sequence.DisplayFirstTime)} - {TimeConversion.LongToDateTime(sequence.DisplayLastTime)}";
            _unverified.Add(sequence);
          }
        }
      }

      // Sequences are moved after the loop, because changing UnverifiedSequences while it is being
      // enumerated would throw.
      foreach (var verified in _unverified)
      {
        UnverifiedSequences.Remove(verified);
        VerifiedSequences.Add(verified);
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
