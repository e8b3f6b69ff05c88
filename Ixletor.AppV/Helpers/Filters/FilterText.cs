/*
 * State for a free-text filter, starting inactive with its value set to "%".
 */
namespace Ixletor.AppV.Helpers.Filters;

public class FilterText
{
    public bool active { get; set; } = false;
    public string value { get; set; } = "%";
}
