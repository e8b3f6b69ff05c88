/*
 * Carries a FormatKey and five optional ContentKey strings, all publicly settable with no
 * validation.
 */
namespace Ixletor.App;

public class SaveState
{
	public string FormatKey { get; set; }
	public string? ContentKeyKlient { get; set; }
	public string? ContentKeyPfleger { get; set; }
	public string? ContentKeyPerson { get; set; }
	public string? ContentKeyDatenmeldung { get; set; }
	public string? ContentKeyDrucken { get; set; }

}
