/*
 * Groups three required, init-only members, so all three must be set when the context is created.
 */
namespace Ixletor.AppV;

public class DbEditContext
{
    public required IsMyDbEntity IsMyDbEntity { get; init; }
    public required MapEditModel2DbEntity MapEditModel2DbEntity { get; init; }
    public required GetValueHash GetValueHash { get; init; }
}
