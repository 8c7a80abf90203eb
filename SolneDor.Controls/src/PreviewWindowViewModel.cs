/*
 * Holds bindable state for a preview window: border color, content size (225 x 126 by default),
 * label height, text and visibility, and a GridObjectViewModel. Each setter goes through
 * MvvmLight's Set, which raises PropertyChanged only when the new value differs from the stored
 * one.
 */
using System.Windows.Media;
using GalaSoft.MvvmLight;
using SolneDor.Base;

namespace SolneDor.Controls
{
  public class PreviewWindowViewModel : ObservableObject
  {
    private Color _borderColor = SolneDorColors.FadedBlue;
    private int _contentWidth = 225;
    private int _contentHeight = 126;
    private double _labelHeight;
    private bool _labelBoxVisibility;
    private string _labelText;
    private GridObjectViewModel _gridObjectViewModel;

    public PreviewWindowViewModel()
    {
      // The constructor replaces the SolneDorColors.FadedBlue field default, so every new instance
      // starts with a CadetBlue border.
      BorderColor = Colors.CadetBlue;
    }

    public Color BorderColor
    {
      get { return _borderColor; }
      set { Set(ref _borderColor, value); }
    }

    public int ContentWidth
    {
      get { return _contentWidth; }
      set { Set(ref _contentWidth, value); }
    }

    public int ContentHeight
    {
      get { return _contentHeight; }
      set { Set(ref _contentHeight, value); }
    }

    public double LabelHeight
    {
      get { return _labelHeight; }
      set { Set(ref _labelHeight, value); }
    }

    public bool LabelBoxVisibility
    {
      get { return _labelBoxVisibility; }
      set { Set(ref _labelBoxVisibility, value); }
    }

    public string LabelText
    {
      get { return _labelText; }
      set { Set(ref _labelText, value); }
    }

    public GridObjectViewModel GridObjectViewModel
    {
      get { return _gridObjectViewModel; }
      set { Set(ref _gridObjectViewModel, value); }
    }
  }
}
