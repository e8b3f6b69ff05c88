/*
 * Plain filter models for a select by string option, a select by integer ID from Entry options,
 * and a free-text filter. Each carries an active flag, and the string-based filters start as "%".
 */
namespace Ixletor.App.Helpers.Filters;

public class FilterSelect
{
    public bool active { get; set; }
    public string[] Options { get; set; }
    public string SelectedItem { get; set; } = "%";
}

public class FilterSelectID
{
    public bool active { get; set; }
    public int SelectedID { get; set; }
    public Entry[] Options { get; set; }
}

public class FilterText
{
    public bool active { get; set; }
    public string value { get; set; } = "%";
}

public class Entry
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Spalte2 { get; set; }
}
