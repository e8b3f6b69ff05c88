/*
 * Holds optional key strings, one per content area plus a format key.
 */
namespace Ixletor.AppV;

public class SaveState
{
    public string? FormatKey { get; set; }
    public string? ContentKeyKlient { get; set; }
    public string? ContentKeyPfleger { get; set; }
    public string? ContentKeyPerson { get; set; }
    public string? ContentKeyDatenmeldung { get; set; }
    public string? ContentKeyDrucken { get; set; }
}
