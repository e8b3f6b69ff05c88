/*
 * Lists the use cases with fixed numeric values, where None is 0.
 */
namespace Ixletor.AppV;

public enum TdUseCases
{
    None = 0,
    
    DruckenStat = 201,
    DatenmeldungSenden = 202,
    
}
