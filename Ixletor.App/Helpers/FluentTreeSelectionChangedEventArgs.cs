/*
 * Event arguments that carry one optional string for a tree selection change.
 */
using Microsoft.AspNetCore.Components;

namespace Ixletor.App.Helpers;

public class FluentTreeSelectionChangedEventArgs : EventArgs
{
	public string? SelectedNode { get; set; }
}
