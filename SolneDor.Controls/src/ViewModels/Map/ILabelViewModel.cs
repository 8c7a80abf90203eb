/*
 * Settable state of a map label: name, visibility, X and Y position, its own width and height,
 * window width and height, and z-order.
 */
using System.Windows;

using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.Map
{
    public interface ILabelViewModel
    {
        string Name { get; set; }
        bool Visible { get; set; }
        double X { get; set; }
        double Y { get; set; }
        double WindowHeight { get; set; }
        double WindowWidth { get; set; }
        double Height { get; set; }
        double Width { get; set; }
        double ZIndex { get; set; }
    }
}
