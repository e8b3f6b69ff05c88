/*
 * State for a string-choice filter, inactive with "%" selected at start.
 */
namespace Ixletor.AppV.Helpers.Filters;

public class FilterSelect
{
    public bool active { get; set; } = false;
    public string SelectedItem { get; set; } = "%";

    public string[] Options { get; set; }
}
