/*
 * Holds an id and two text fields, both text fields null until set.
 */
namespace Ixletor.AppV.Helpers.Filters;

public class Entry
{
    public int Id { get; set; } = 0;

    public string Name { get; set; } = null;

    public string Spalte2 { get; set; } = null;
}
