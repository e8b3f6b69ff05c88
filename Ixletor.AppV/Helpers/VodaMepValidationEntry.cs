/*
 * One displayable validation failure: location info, message and the attempted value.
 */
namespace Ixletor.AppV.Helpers;

public class VodaMepValidationEntry
{
    public string Info { get; set; }
    public string Message { get; set; }

    public string Value { get; set; }
}
