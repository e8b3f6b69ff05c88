/*
 * State for an id-choice filter over Entry options, starting inactive at id 0.
 */
namespace Ixletor.AppV.Helpers.Filters;

public class FilterSelectID
{
    public bool active { get; set; } = false;
    public int SelectedID { get; set; } = 0;

    public Entry[] Options { get; set; }
}
