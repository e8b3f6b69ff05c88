/*
 * Event data that carries the selected tree node as a string.
 */
using System;

namespace Ixletor.AppV.Helpers;

public class FluentTreeSelectionChangedEventArgs : EventArgs
{
    public string SelectedNode { get; set; }
}
