/*
 * Holds claim type names as string constants, such as Db.
 */
namespace Ixletor.AppV;

public static class TdClaimTypes
{
    public const string Db = "db";
}
