/*
 * Delegate shape for modification events: a sender plus plain EventArgs.
 */
using SolneDor.Base;
using System;

namespace SolneDor.Controls
{
    public delegate void ModifiedEventHandler(object sender, EventArgs e);
}
