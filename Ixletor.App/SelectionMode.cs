/*
 * Flag values where each Multiple value includes its Single bit: SeniorMultiple is 3, so testing
 * the SeniorSingle bit matches both.
 */
namespace Ixletor.App;

[System.Flags]
public enum SelectionMode
{
    None = 0,
    
    SeniorSingle = 1,
    SeniorMultiple = 2 + SeniorSingle,
    
    PflegerSingle = 4,
    PflegerMultiple = 8 + PflegerSingle,
    
    AddressSingle = 16,
    AddressMultiple = 32 + AddressSingle,
    
}
