/*
 * Holds a login timeout as a bindable string of whole seconds and converts it to and from
 * milliseconds.
 */
using System.Windows;
using System.Diagnostics.CodeAnalysis;


namespace SolneDor.Controls
{
  using SolneDor.Base.Configuration;

  [SuppressMessage("ReSharper", "InconsistentNaming")]
  public class LoginTimeoutViewModel : DependencyObject
  {
    public static readonly DependencyProperty TimeoutProperty =
        DependencyProperty.Register("Timeout", typeof(string), typeof(LoginTimeoutViewModel),
                                    new UIPropertyMetadata(""));

    public string Timeout
    {
      get { return (string)GetValue(TimeoutProperty); }
      set { SetValue(TimeoutProperty, value); }
    }

    /// <summary>
    /// Negative input is ignored, and integer division truncates, so 2500 becomes "2".
    /// </summary>
    public void SetTimeout(int value)
    {
      if (value >= 0)
        Timeout = string.Format("{0}", value / 1000);
    }

    public int GetTimeout()
    {
      // Unparsable text, including the empty default, yields -1, so it is invalid; positive
      // seconds scale back, so "2" returns 2000.
      if (!int.TryParse(Timeout, out var value))
        value = -1;

      if (value > 0)
        value = value * 1000;

      return value;
    }

    public bool IsTimeoutValid()
    {
      // Zero counts as valid.
      return GetTimeout() >= 0;
    }
  }
}
