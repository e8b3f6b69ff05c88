/*
 * Groups three optional members, each settable only during object initialization; any may remain
 * null.
 */
using System.Diagnostics.CodeAnalysis;
using Ixletor.App.Legacy;
using Ixletor.Db.Models;

namespace Ixletor.App;

public class DbEditContext
{
    public MapEditModel2DbEntity? MapEditModel2DbEntity { get; init; }
    public IsMyDbEntity? IsMyDbEntity { get; init; }
    public GetValueHash? GetValueHash { get; init; }
}
