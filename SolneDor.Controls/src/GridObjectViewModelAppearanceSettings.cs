/*
 * Picks a grid object's border brush and default background image from its view-model flags, and
 * writes both back onto that view model. Objects in the alarm window get either the selected brush
 * or the view model's own alarm-window brush. Other objects run through a chain of checks in which
 * each later match overwrites the earlier choice, and the detailed alarm view type decides last.
 * The background image is chosen by tile kind.
 */
using SolneDor.BusinessLogic;
using SolneDor.ImageResources;
using System;
using System.Windows.Media;

namespace SolneDor.Controls
{
    public class GridObjectViewModelAppearanceSettings
    {
        private readonly GridObjectViewModel _gridObjectViewModel;

        public GridObjectViewModelAppearanceSettings(GridObjectViewModel gridObjectViewModel)
        {
            _gridObjectViewModel = gridObjectViewModel;
        }

        /// <summary>
        /// Sets the border, then the background image; neither step reads what the other writes.
        /// </summary>
        internal void Update()
        {
            SetBorderColor();
            SetDefaultBackgroundImage();
        }

        public void SetBorderColor()
        {
            if (_gridObjectViewModel.IsIncludedInAlarmWindow)
            {
                SetBorderColorIncludedInAlarmWindow();
            }
            else
            {
                SetBorderColorNotIncludedInAlarmWindow();
            }
        }

        private void SetBorderColorIncludedInAlarmWindow()
        {
            Brush color;
            if (_gridObjectViewModel.IsSelected)
            {
                color = GuiConstants.GridObjectSelectedBorder;
            }
            else
            {
                color = _gridObjectViewModel.BorderBrushForAlarmWindow;
            }
            _gridObjectViewModel.BorderColor = color;
        }

        private void SetBorderColorNotIncludedInAlarmWindow()
        {
            // When ColorizeBorders is off, the border stays a fresh SolidColorBrush whose default
            // color is transparent.
            Brush color = new SolidColorBrush();

            // The order of checks sets priority. A selected archive object in alarm mode ends with
            // the special-cases brush because that check comes after the alarm-mode one.
            if (_gridObjectViewModel.ColorizeBorders)
            {
                color = GuiConstants.GridObjectStandardBorder;
                if (_gridObjectViewModel.IsSelected)
                {
                    color = GuiConstants.GridObjectSelectedBorder;
                }
                if (_gridObjectViewModel.AlarmMode)
                {
                    color = GuiConstants.GridObjectAlarmModeBorder;
                }
                if (_gridObjectViewModel.IsArchive && _gridObjectViewModel.IsSelected)
                {
                    color = GuiConstants.GridObjectSelectedSpecialCasesBorder;
                }
                if (_gridObjectViewModel.IsArchiveMode && _gridObjectViewModel.IsSelected)
                {
                    color = GuiConstants.GridObjectSelectedSpecialCasesBorder;
                }
                if (_gridObjectViewModel.IsIsearch && _gridObjectViewModel.IsSelected)
                {
                    color = GuiConstants.GridObjectSelectedSpecialCasesBorder;
                }
                // Runs after every other rule, so its brush replaces whatever they chose.
                color = SetBorderColorOfDetailedAlarmView(color);
            }
            _gridObjectViewModel.BorderColor = color;
        }

        private Brush SetBorderColorOfDetailedAlarmView(Brush color)
        {
            // Only values not listed here keep the incoming brush. None yields the selected brush
            // even for an unselected object, so a standard border becomes the selected one.
            switch (_gridObjectViewModel.TypeOfDetailedAlarmview)
            {
                case DetailedAlarmviewType.Alarm:
                case DetailedAlarmviewType.Recording:
                    color = GuiConstants.GridObjectSelectedSpecialCasesBorder;
                    break;
                case DetailedAlarmviewType.Analytics:
                    color = GuiConstants.GridObjectAlarmModeBorder;
                    break;
                case DetailedAlarmviewType.None:
                    color = GuiConstants.GridObjectSelectedBorder;
                    break;
            }
            return color;
        }

        private void SetDefaultBackgroundImage()
        {
            Int64 media = 11004L;

            // The alarm tile wins over the focus tile when both flags are set; if neither is set,
            // the default id stays.
            if (_gridObjectViewModel.IsAlarmTile)
            {
                media = 11008L;
            }
            else if (_gridObjectViewModel.IsFocusTile)
            {
                media = 11007L;
            }
            // Each call replaces the previous identifier with a new one.
            _gridObjectViewModel.BackgroundImageID = new ImageIdentifier
            {
                InstallationID = Guid.Empty,
                MediaID = media,
                Size = 800
            };
        }
    }
}
